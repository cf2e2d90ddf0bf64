/*
 * Searches pilots on the server as the user types and lists the results; a tap either opens that
 * pilot's details or, in select-only mode, writes the chosen pilot into a page lower in the
 * navigation stack and pops back. Typing more than two characters sets IsBusy and starts an async
 * search, and the JSON reply's "Table" array becomes the list's items. The tap handler picks its
 * path from IsSelectOnly, then from the user's party type and contact-info flag.
 */
using Newtonsoft.Json;
using DalneRia.Controllers;
using DalneRia.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PilotList : ContentPage
    {
        /// <summary>
        /// When true, a tap hands the pilot back to the calling page and pops instead of opening a
        /// detail page.
        /// </summary>
        public bool IsSelectOnly { get; set; }

        public PilotList()
        {
            InitializeComponent();
            IsSelectOnly = false;

            // For resource apps the heading shows a client description; this constructor reads
            // App.ClientDesc, the other reads App.webUser.ClientDescriptor.
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eResource)
            {
                lblPilot.Text = App.ClientDesc;
            }

            this.BindingContext = this;
          
            txtSearch.TextChanged += txtSearch_TextChanged;
            listPilots.ItemTapped += ListView_ItemSelected;
        }

        public PilotList(bool isSelectOnly)
        {
            InitializeComponent();
            IsSelectOnly = isSelectOnly;

            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eResource)
            {
                lblPilot.Text = App.webUser.ClientDescriptor;
            }

            this.BindingContext = this;

            txtSearch.TextChanged += txtSearch_TextChanged;
            listPilots.ItemTapped += ListView_ItemSelected;
        }

        /// <summary>
        /// Being async void, callers cannot await it, so each qualifying keystroke starts its own
        /// search and whichever reply arrives last sets the list.
        /// </summary>
        public async void GetPilotsBySearchString()
        {
            try
            {
                dynamic responseBody = await Controllers.Pilot.GetPilotsBySearchString(txtSearch.Text, App.webUser.ID);

                // A null response leaves the list and IsBusy as they were.
                if (responseBody != null)
                {
                    // The reply is expected to be a JSON object whose "Table" array holds the
                    // pilot rows.
                    RootObject rootObject = JsonConvert.DeserializeObject<RootObject>(responseBody);

                    listPilots.ItemsSource = rootObject.pilots;

                    listPilots.IsVisible = true;

                    IsBusy = false;
                }
            }
            catch (Exception e)
            {
                IsBusy = false;
                await DisplayAlert("Error", e.Message, "OK");
            }

        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // For example, "ab" starts no search while "abc" does, and so does every later
            // keystroke.
            if (txtSearch.Text.Length > 2)
            {
                IsBusy = true;

                GetPilotsBySearchString();
            }
        }

        private void ListView_ItemSelected(object sender, ItemTappedEventArgs e)
        {
            try
            {
                Models.Pilot item = e.Item as Models.Pilot;

                if (item == null)
                    return;

                if (this.IsSelectOnly)
                {
                    // The cast requires this page to sit directly inside a NavigationPage.
                    var navPage = (NavigationPage)this.Parent;
                    // DispatchInstructor is pushed (from DispatchList or Schedule), so it sits
                    // just below this page.
                    var below = navPage.Navigation.NavigationStack[navPage.Navigation.NavigationStack.Count - 2];
                    // The type check is exact, so a subclass of DispatchInstructor would not match
                    // here.
                    if (below.GetType() == typeof(DispatchInstructor))
                    {
                        var dispatchInstructorPage = (DispatchInstructor)below;

                        // This target takes the pilot's ID, while MySchedule and Schedule below
                        // take PartyID.
                        dispatchInstructorPage.PilotID = Convert.ToInt32(item.ID);
                        dispatchInstructorPage.PilotName = item.LastName + ", " + item.FirstName;
                    }
                    else if (navPage.Navigation.NavigationStack[0].GetType() == typeof(MySchedule))
                    {
                        var mySchedulePage = (MySchedule)navPage.Navigation.NavigationStack[0];

                        mySchedulePage.PartyID = Convert.ToInt32(item.PartyID);
                        mySchedulePage.PilotName = item.LastName + ", " + item.FirstName;
                    }
                    else
                    {
                        // When the page below is not DispatchInstructor and the root is not
                        // MySchedule, the Schedule page is assumed to sit at index 1. If it is not
                        // there, this cast throws.
                        var schedulePage = (Schedule)navPage.Navigation.NavigationStack[1];

                        schedulePage.SchedulerPartyID = Convert.ToInt32(item.PartyID);
                        schedulePage.SchedulerDescriptor = item.LastName + ", " + item.FirstName;
                    }

                    // The pop is not awaited, so RefreshSelf is set while the pop is still in
                    // progress.
                    Navigation.PopAsync();

                    App.RefreshSelf = true;
                }

                else if (Convert.ToInt32(App.webUser.PartyTypeID) == Convert.ToInt32(EnumPartyType.ePilot)
                   && App.webUser.UsersCanViewContactInfo == 1)
                {
                    // Pilot users allowed to view contact info get the read-only page; every other
                    // user gets the editable Pilot page, titled "Last, First".
                    var pageToPush = new PilotReadOnly(Convert.ToInt32(item.ID));
                    pageToPush.Title = item.LastName + ", " + item.FirstName;
                    Navigation.PushAsync(pageToPush);
                }
                else
                {
                    var pageToPush = new Pages.Pilot(Convert.ToInt32(item.ID));
                    pageToPush.Title = item.LastName + ", " + item.FirstName;
                    Navigation.PushAsync(pageToPush);
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown to whatever raised the tap event.
                throw ex;
            }
        }

        public class RootObject
        {
            /// <summary>
            /// Maps the reply's "Table" key onto the pilots list.
            /// </summary>
            [JsonProperty("Table")]
            public List<Models.Pilot> pilots { get; set; }
    }

        /// <summary>
        /// Compared against the user's numeric PartyTypeID; only ePilot is used here.
        /// </summary>
        public enum EnumPartyType
        {
            ePilot = 1,
            ePlane = 2,
            eMechanic = 3,
            eSystemUser = 4,
            eKioskUser = 5,
            eFrontDeskUser = 6,
            eCustomer = 7,
            eSquadron = 8,
            eFrontDeskUserLimited = 9,
            eComponent = 10,
            eManager = 11,
            eOrganization = 12
        }
    }
}
