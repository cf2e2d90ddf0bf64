/*
 * Lists one pilot's logbook entries by fetching a JSON reply from the logbook controller, reading
 * its "Table" array and reshaping each row for display. Front-desk users and above first pick a
 * pilot through a search box that queries the pilot controller once three or more characters are
 * typed; other users are tied to their own PilotID and load at once. The PilotID field is shared
 * by selection, add, tap-to-open and delete. IsBusy keeps loads from overlapping: callers set it
 * before a load, and the async loaders clear it when they finish or fail.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalneRia.Models;
using DalneRia.Controllers;
using Newtonsoft.Json;


namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogbookList : ContentPage
    {
        /// <summary>
        /// Matches the reply shape whose "Table" array holds the logbook rows.
        /// </summary>
        public class RootObject
        {
            [Newtonsoft.Json.JsonProperty("Table")]
            public List<Models.Logbook> logbook { get; set; }
        }

        /// <summary>
        /// Same wrapper shape as RootObject, for pilot search replies.
        /// </summary>
        public class PilotRootObject
        {
            [Newtonsoft.Json.JsonProperty("Table")]
            public List<Models.Pilot> pilots { get; set; }
        }

        /// <summary>
        /// Zero means no pilot is chosen yet; the constructor and Add_Clicked only act when it is
        /// above zero.
        /// </summary>
        int PilotID;


        public LogbookList()
        {
            InitializeComponent();

            BindingContext = this;

            // Stays true on the own-pilot path until GetLogbooks ends; the front-desk path clears
            // it below because nothing loads until a pilot is picked.
            IsBusy = true;

            if (App.webUser.IsFrontDeskOrAbove())
            {
                //autocomplete control
                PilotID = 0;

                GridPilot.IsVisible = true;
                listLogbook.IsVisible = false;
                IsBusy = false;

                txtSearch.TextChanged += txtSearch_TextChanged;
                listPilots.ItemSelected += listPilots_ItemSelected;
            }
            else
            {
                PilotID = (int)App.webUser.PilotID;
            }

            listLogbook.ItemTapped += ListView_ItemSelected;

            // GetLogbooks is async void, so RefreshLogbook returns before the data arrives and the
            // spinner is cleared straight away.
            listLogbook.RefreshCommand =
                new Command(() =>
                {
                RefreshLogbook();
                    listLogbook.IsRefreshing = false;
                });

            if (PilotID > 0)
            {
                this.GetLogbooks();
            }

        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Emptying the box hides the logbook, which is what lets the next typed text start
                // a new search.
                if (txtSearch.Text.Length == 0 && listLogbook.IsVisible)
                {
                    listLogbook.IsVisible = false;
                }

                //min characters, load list and not busy already
                if (txtSearch.Text.Length > 2 && !listLogbook.IsVisible && !IsBusy)
                {
                    IsBusy = true;

                    GetPilotsBySearchString();
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK", "Cancel");
            }
        }

        public async void GetPilotsBySearchString()
        {
            try
            {
                // The text may have been cleared before this runs; returning here still releases
                // IsBusy.
                if (txtSearch.Text.Length == 0)
                {
                    IsBusy = false;
                    return;
                }                  


                dynamic json = await Controllers.Pilot.GetPilotsBySearchString(txtSearch.Text, App.webUser.ID);

                if (json != null)
                {

                    // The dynamic reply is treated as a JSON string whose "Table" array fills the
                    // pilot list.
                    PilotRootObject jsonOut = JsonConvert.DeserializeObject<PilotRootObject>(json);

                    listPilots.IsVisible = true;
                    listPilots.ItemsSource = jsonOut.pilots;


                }
                IsBusy = false;
            }
            catch (Exception err)
            {
                IsBusy = false;
                await DisplayAlert("Error", err.Message, "OK");
            }
        }

        private void listPilots_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = e.SelectedItem as Models.Pilot;
                if (item == null)
                    return;

                IsBusy = true;

                listPilots.IsVisible = false;
                // The logbook is made visible before the text is set, so the TextChanged fired by
                // the next line fails the !listLogbook.IsVisible test and starts no new search.
                listLogbook.IsVisible = true;

                txtSearch.Text = item.LastName + ", " + item.FirstName;
                PilotID = Convert.ToInt32( item.ID);

                GetLogbooks();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public async void GetLogbooks()
        {
            try
            {
                dynamic json = await Controllers.Logbook.GetLogbookAll(PilotID, App.webUser.ID);
                // A fresh list replaces the old source each load, so rows never accumulate across
                // reloads.
                var modelList = new List<Models.Logbook>();

                if (json != null)
                {
                    RootObject jsonOut = JsonConvert.DeserializeObject<RootObject>(json);

                    if (jsonOut.logbook.Count > 0)
                    {
                        foreach (var item in jsonOut.logbook)
                        {
                            var route = new Models.Logbook();

                            route.ID = Convert.ToInt32(item.ID);
                            // DepartureFrom carries the whole "From - To" route, which the tap
                            // handler reuses as the edit page title.
                            route.DepartureFrom = item.DepartureFrom + " - " + item.DepartureTo;
                            route.LogDate = item.LogDate ;
                            route.AircraftMakeModel = item.AircraftMakeModel +  " " + item.AircraftIdentifier; 
                            if (route.AircraftMakeModel != "")
                            {
                                route.ListIconAircraft = "aircraft.png";
                            }
                            
                            route.InstructorName = item.InstructorName;
                            if (route.InstructorName != "")
                            {
                                route.ListIconInstructor = "profile.png";
                            }
                            route.TotalTime = item.TotalTime;

                            modelList.Add(route);

                        }
                    }
                    else
                    {
                        // An empty table still yields one row, so the list shows "No Records"
                        // instead of going blank.
                        var route = new Models.Logbook();

                        route.DepartureFrom = "No Records";
                        modelList.Add(route);
                    }

                    // A null reply skips this, leaving the previous rows on screen.
                    listLogbook.ItemsSource = modelList; 

                }
                IsBusy = false;
            }
            catch (Exception err)
            {
                IsBusy = false;
                await DisplayAlert("Error", err.Message, "OK");
            }
        }


        public void RefreshLogbook()
        {
            // Pull-to-refresh is ignored while a load is running; GetLogbooks clears IsBusy when
            // it ends, whatever the reply.
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            GetLogbooks();
        }




        async void Add_Clicked(object sender, EventArgs args)
        {
            if (PilotID > 0)
            {
                // -1 is passed where a tap passes the row's ID, together with the chosen PilotID.
                Logbook logbookPage = new Logbook(-1, PilotID);
                logbookPage.Title = "Add New";
                Navigation.PushAsync(logbookPage);
            }
            else
            {
                await DisplayAlert("Stop", "Please select a Pilot first", "OK");
            }

        }

        void ListView_ItemSelected(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as Models.Logbook;
            if (item == null)
                return;

            // The page title is the route text built in GetLogbooks.
            Logbook logbookPage = new Logbook(Convert.ToInt32(item.ID), PilotID);
            logbookPage.Title = item.DepartureFrom;
            Navigation.PushAsync(logbookPage);
        }


        public async void ListView_Delete(
      object sender,
      EventArgs e)
        {
            if (await DisplayAlert("Confirm", "Delete Record", "OK", "Cancel"))
            {
                // The sender is the row's context MenuItem, whose CommandParameter is that row's
                // Logbook; .Value throws if its ID has no value.
                await Controllers.Logbook.DeleteLogbook(((Models.Logbook)((MenuItem)sender).CommandParameter).ID.Value, App.webUser.ID);

                // GetLogbooks is not awaited and IsBusy is not set here, so the success alert can
                // appear before the list reloads.
                GetLogbooks();

                await DisplayAlert("Success", "Deleted Record", "OK");
            }
        }

        protected override void OnAppearing()
        {
            // A true App.RefreshSelf reloads the list when the page shows again, and is reset so
            // one setting causes one reload.
            if (App.RefreshSelf)
            {
                IsBusy = true;
                GetLogbooks();
                App.RefreshSelf = false;
            }
            base.OnAppearing();

        }
    }
}
