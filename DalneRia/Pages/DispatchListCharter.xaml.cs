/*
 * Shows the current web user's charter dispatches in a list with pull-to-refresh, add, tap-to-open
 * and delete. LoadData fetches JSON for App.webUser, deserializes it, sets icon file names on the
 * headers, and binds them to listDispatch. Both the add button and a tapped item push a
 * DispatchCharter page: -1 for a new record, otherwise the header's ID. The shared App.RefreshSelf
 * flag decides whether the list reloads when the page appears again.
 */
namespace DalneRia.Pages
{
    using Newtonsoft.Json;
    using DalneRia;
    using DalneRia.Controllers;
    using DalneRia.Models;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchListCharter : ContentPage
    {
        public DispatchListCharter()
        {
            try
            {
                this.InitializeComponent();
                BindingContext = this;
                IsBusy = true;
                // LoadData is async void and is not awaited here, so IsRefreshing is cleared as
                // soon as the fetch starts, not when the new data arrives.
                this.listDispatch.RefreshCommand = new Command(() => {
                    this.LoadData();
                    this.listDispatch.IsRefreshing = false;
                });
                this.listDispatch.ItemTapped += this.ListView_ItemSelected;
                this.LoadData();
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Callers cannot await this method, so errors are caught here and shown as an alert.
        /// IsBusy is cleared only on a non-null response or an exception, so a null response leaves
        /// the busy indicator on.
        /// </summary>
        public async void LoadData()
        {
            try
            {
                dynamic json = await Controllers.DispatchHeader.GetDispatches(App.webUser.ID);
                if (json != null)
                {
                    DispatchHeaderRootObjectList list = JsonConvert.DeserializeObject<DispatchHeaderRootObjectList>(json);
                    for (int i = 0; i < list.dispatchHeaders.Count; i++)
                    {
                        // The test is against exactly one space, so a null or empty field still
                        // gets an icon; only a value of " " leaves it unset.
                        if (list.dispatchHeaders[i].PlaneDescription != " ")
                        {
                            list.dispatchHeaders[i].ListIconAircraft = "aircraft.png";
                        }
                        if (list.dispatchHeaders[i].PICName != " ")
                        {
                            list.dispatchHeaders[i].ListIconPIC = "profile.png";
                        }
                        if (list.dispatchHeaders[i].SICName != " ")
                        {
                            list.dispatchHeaders[i].ListIconSIC = "profile.png";
                        }
                    }
                    this.listDispatch.ItemsSource = list.dispatchHeaders;
                    IsBusy = false;
                }
            }
            catch (Exception exception)
            {
                IsBusy = false;
                await DisplayAlert("Error", exception.Message, "OK");
            }
        }

        private void addDispatch_Clicked(object sender, EventArgs args)
        {
            // Users of any other app type can click this button but nothing happens.
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eCharter)
            {
                DispatchCharter page = new DispatchCharter(-1) {
                    Title = "Add Dispatch"
                };
                Navigation.PushAsync(page);
            }
        }

        private async void ListView_Delete(object sender, EventArgs e)
        {
            if (await DisplayAlert("Confirm", "Delete Record", "OK", "Cancel"))
            {
                IsBusy = true;
                // The menu item's CommandParameter must be a Models.DispatchHeader with a non-null
                // ID, or this cast or .Value throws. The success alert appears once the reload
                // starts, not once it finishes.
                await Controllers.DispatchHeader.DeleteDispatch(((Models.DispatchHeader) ((MenuItem) sender).CommandParameter).ID.Value, App.webUser.CompanyID, App.webUser.ID);
                this.LoadData();
                await DisplayAlert("Success", "Deleted Record", "OK");
            }
        }

        private void ListView_ItemSelected(object sender, ItemTappedEventArgs e)
        {
            Models.DispatchHeader header = e.Item as Models.DispatchHeader;
            if (header != null)
            {
                DispatchCharter page = new DispatchCharter((int) header.ID.Value) {
                    Title = "Dispatch"
                };
                Navigation.PushAsync(page);
            }
        }

        protected override void OnAppearing()
        {
            // The reload runs only when the flag is set, and clearing it keeps later appearances
            // from reloading again.
            if (App.RefreshSelf)
            {
                IsBusy = true;
                this.LoadData();
                App.RefreshSelf = false;
            }
            base.OnAppearing();
        }
    }
}
