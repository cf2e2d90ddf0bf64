/*
 * Lets a signed-in web user choose a company or location from a list and then opens the main
 * shell. The constructor sets the busy flag and, depending on App.webUser.MultiLocation, fills the
 * list from either the locations call or the companies-by-user call. Both loaders deserialize the
 * "Table" array of the returned JSON through RootObject. Choosing a row either records it as the
 * location or signs on again for that company, then loads parties and replaces the application's
 * MainPage.
 */
namespace DalneRia
{
    using DalneRia.Controllers;
    using DalneRia.Models;
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Newtonsoft.Json;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiUserSignOn : ContentPage
    {
        public MultiUserSignOn()
        {
            try
            {
                InitializeComponent();
                
                // Bindings in the page's markup resolve against the page itself, including IsBusy.
                BindingContext = this;

                // IsBusy is cleared by whichever loader runs, once its JSON is deserialized or an
                // error is caught.
                IsBusy = true;

                if (App.webUser.MultiLocation)
                {
                    // Fire-and-forget async call: the constructor returns before the data arrives,
                    // and a failure inside is shown as an alert rather than thrown here.
                    LoadLocations();
                }
                else
                {
                    LoadData();
                }
                listCompanys.ItemSelected += ListView_ItemSelected;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async void LoadLocations()
        {
            try
            {

                // The locations are looked up by the web user's ID, and nothing is parsed when the
                // call returns null.
                dynamic json = await Controllers.Company.GetLocations(App.webUser.ID);

                if (json != null)
                {
                    RootObject result = JsonConvert.DeserializeObject<RootObject>(json);
                    // With exactly one location the list is skipped and that location is taken
                    // directly; none or several are listed.
                    if (result.companys.Count != 1)
                    {
                        listCompanys.ItemsSource = result.companys;
                    }
                    else
                    {
                        App.webUser.LocationID = result.companys[0].ID;
                        // LocationID is set first so that loading parties and the new shell see
                        // the chosen location; replacing MainPage drops this page.
                        DalneRia.Classes.Utility.LoadPartys();


                        Xamarin.Forms.Application.Current.MainPage = new MasterDetailPage1();

                    }

                    IsBusy = false;

                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
        public async void LoadData()
        {
            try
            {

                // Companies are looked up by both AppUserID and ID of the current web user.
                dynamic json = await Controllers.Company.GetByUserID(App.webUser.AppUserID, App.webUser.ID);

                if (json != null)
                {
                    RootObject result = JsonConvert.DeserializeObject<RootObject>(json);

                    listCompanys.ItemsSource = result.companys;
                    IsBusy = false;

                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        public class RootObject
        {
            /// <summary>
            /// Maps the JSON key "Table" onto companys, so a payload shaped like {"Table":[...]}
            /// fills the list.
            /// </summary>
            [JsonProperty("Table")]
            public List<Models.Company> companys { get; set; }
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var company = e.SelectedItem as Models.Company;

            // Setting SelectedItem to null raises this event again with no item, and this guard
            // ends that call.
            if (company == null)
                return;
            int companyId = company.ID;

            try
            {
                // In location mode the row is a location, so only LocationID changes and the
                // current session is kept.
                if (App.webUser.MultiLocation)
                {
                    App.webUser.LocationID = companyId;
                }
                else
                {
                    dynamic signOnResult = await Controllers.WebUser.SignOnMultiUser(App.webUser.AppUserID, companyId);

                    if (signOnResult != null)
                    {
                        // The whole session object is replaced, with only SignOnDateTime and State
                        // taken from this sign-on.
                        App.webUser = new Models.WebUser();
                        App.webUser.SignOnDateTime = DateTime.Now;
                        App.webUser.State = signOnResult;
                    }
                    else
                    {
                        // No sign-on for the chosen company: the previous session must not open
                        // the shell, and the row can be chosen again.
                        listCompanys.SelectedItem = null;
                        await DisplayAlert("Error", "Invalid credentials, please try again...", "OK");
                        return;
                    }
                }



                // Both branches reach this point only after App.webUser holds its final values for
                // the chosen row.
                DalneRia.Classes.Utility.LoadPartys();


                Xamarin.Forms.Application.Current.MainPage = new MasterDetailPage1();
            }
            catch (Exception ex)
            {
                // Clearing the selection lets the same row be chosen again after the error.
                listCompanys.SelectedItem = null;
                await DisplayAlert("Error", ex.Message, "OK");
            }



        }
    }
}
