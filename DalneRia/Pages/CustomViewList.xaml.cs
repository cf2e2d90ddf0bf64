/*
 * Loads the web user's custom views from Pilot, turns the JSON "Table" array into CustomView items
 * and shows them in a list. Picking an item stores its ID on App, sets RefreshSelf and pops this
 * page off the navigation stack.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using DalneRia.Models;
using DalneRia.Controllers;
using static DalneRia.Controllers.Pilot;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomViewList : ContentPage
    {
        /// <summary>
        /// Matches the response shape, where the rows sit under a "Table" key.
        /// </summary>
        public class RootObject
        {
            [JsonProperty("Table")]
            public List<CustomView> customViews { get; set; }
        }

        public CustomViewList()
        {
            InitializeComponent();

            BindingContext = this;

            this.IsBusy = true;

            // LoadData is not awaited, so the constructor returns and attaches the selection
            // handler while the request is still running.
            LoadData();
            this.listViews.ItemSelected += ListView_ItemSelected;


        }
        /// <summary>
        /// Runs as async void from the constructor, so a failure is shown here as an alert.
        /// </summary>
        public async void LoadData()
        {
            try
            {
                dynamic json = await Controllers.Pilot.GetCustomViews((int)App.webUser.PartyID, App.webUser.ID);
                List<CustomView> customView = new List<CustomView>();
                if (json != null)
                {
                    // A response without a "Table" key leaves customViews null, so the foreach
                    // throws and the catch shows the alert.
                    var cv = JsonConvert.DeserializeObject<RootObject>(json).customViews;
                    foreach (var c in cv)
                    {
                        CustomView view = new CustomView();
                        view.ID = Convert.ToInt32(c.ID);
                        view.Description = c.Description;
                        customView.Add(view);
                    }
                    listViews.ItemsSource = customView;
                    // IsBusy clears on success or an exception; a null response leaves the
                    // page busy.
                    this.IsBusy = false;
                }


            }
            catch (Exception ex)
            {

                this.IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }


        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var view = e.SelectedItem as CustomView;
            // A null selection, such as when the selection is cleared, is ignored.
            if (view == null)

                return;
            App.CustomViewID = Convert.ToInt32(view.ID);
            // The ID and flag are stored on App before the pop, so the page that resumes can read
            // them.
            App.RefreshSelf = true;
            Navigation.PopAsync();
        }
    }
}
