/*
 * Shows the current user's dispatch records in a pull-to-refresh list. Rows come from a controller
 * call as JSON and are copied into new display models, with icons chosen by whether an aircraft or
 * instructor is set. Tapping a row opens one of two dispatch pages depending on whether it has a
 * plane. A context action deletes a record after confirmation. LoadData runs from the constructor,
 * the refresh command, after a delete, and on appearing while the shared App.RefreshSelf flag is
 * set.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Collections.Generic;
using DalneRia.Models;
using System.Net.Http;
using System.Dynamic;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchList : ContentPage
    {
        public DispatchList()
        {
            try
            {
                InitializeComponent();
                BindingContext = this;
                IsBusy = true;

                // LoadData is not awaited here, so IsRefreshing is cleared as soon as the request
                // starts rather than when the list is filled.
                listDispatch.RefreshCommand = new Command(() =>
                {
                    LoadData();
                    listDispatch.IsRefreshing = false;
                });

                listDispatch.ItemTapped += ListView_ItemSelected;
                LoadData();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public async void LoadData()
        {
            try
            {

                // Rows are fetched by the logged-in user's ID; a null result leaves the list as it
                // was.
                dynamic json = await Controllers.Dispatch.GetDispatches(App.webUser.ID);
                List<Models.Dispatch> fullList = new List<Models.Dispatch>();

                if (json != null)
                {
                    // The JSON root must hold the rows under a "Table" key, which RootObject maps
                    // to its dispatches list.
                    RootObject rootObject = JsonConvert.DeserializeObject<RootObject>(json);

                    foreach (Models.Dispatch item in rootObject.dispatches)
                    {
                        Models.Dispatch disp = new Models.Dispatch();
                        disp.ID = item.ID;
                        disp.PlaneID = item.PlaneID;
                        disp.InstructorID = item.InstructorID;
                        disp.PilotName = item.PilotName;
                        disp.DateOut = item.DateOut;
                        disp.TailNumber = item.TailNumber;
                        // Make and model are joined with a space, e.g. Make "M" and Model "7" give
                        // "M 7".
                        disp.Make = item.Make + " " + item.Model;
                        // PlaneID is nullable, and both 0 and null count as no aircraft, so the
                        // row gets a single-space icon name instead of aircraft.png.
                        if (item.PlaneID == 0 || item.PlaneID == null)
                        {
                            disp.ListIconAircraft = " ";
                        }
                        else
                        {
                            disp.ListIconAircraft = "aircraft.png";
                        }
                        disp.InstructorName = item.InstructorName;
                        // The same 0-or-null rule decides between a blank and the profile.png
                        // instructor icon.
                        if (item.InstructorID == 0 || item.InstructorID == null)
                        {
                            disp.ListIconInstructor = " ";
                        }
                        else
                        {
                            disp.ListIconInstructor = "profile.png";
                        }
                        fullList.Add(disp);
                    }

                    listDispatch.ItemsSource = fullList;
                    IsBusy = false;
                }

            }
            catch (Exception e)
            {
                IsBusy = false;
                await DisplayAlert("Error", e.Message, "OK");
            }
        }

        public class RootObject
        {
            [JsonProperty("Table")]
            public List<Models.Dispatch> dispatches { get; set; }
        }

        void addDispatch_Clicked(object sender, EventArgs args)
        {
            var dispatchPage = new DispatchInstructor();
            dispatchPage.Title = "Add Dispatch";
            Navigation.PushAsync(dispatchPage);
        }

        /// <summary>
        /// Handles ItemTapped; a tapped item that is not a Dispatch is ignored.
        /// </summary>
        void ListView_ItemSelected(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as Models.Dispatch;
            if (item == null)
                return;

            // Rows without a plane open the instructor-only page, and all others open the aircraft
            // dispatch page.
            if (item.PlaneID == 0 || item.PlaneID == null)
            {
                var dispatchInstructorPage = new DispatchInstructor((int)item.ID, false);
                dispatchInstructorPage.Title = "Dispatch";
                Navigation.PushAsync(dispatchInstructorPage);
            }
            else
            {
                var dispatchPage = new Dispatch((int)item.ID, false);
                dispatchPage.Title = "Dispatch";
                Navigation.PushAsync(dispatchPage);
            }
        }

        async void ListView_Delete(object sender, EventArgs e)
        {
            var result = await DisplayAlert("Confirm", "Delete Record", "OK", "Cancel");
            if (result)
            {
                IsBusy = true;
                // The sender is the row's context MenuItem, whose CommandParameter carries that
                // row's Dispatch; its ID is sent with the user's company and user IDs.
                await Controllers.Dispatch.DeleteDispatch(((Models.Dispatch)((MenuItem)sender).CommandParameter).ID.Value, App.webUser.CompanyID, App.webUser.ID);
                // LoadData is not awaited, so the success alert may appear before the list
                // reloads.
                LoadData();
                await DisplayAlert("Success", "Deleted Record", "OK");
            }
        }

        protected override void OnAppearing()
        {
            if (App.RefreshSelf)
            {
                IsBusy = true;
                LoadData();
                // Clearing the flag means later appearances skip the reload until it is set again.
                App.RefreshSelf = false;
            }
            base.OnAppearing();
        }
    }
}
