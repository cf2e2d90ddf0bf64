/*
 * Lets the user pick either an instructor or an aircraft resource as the party for the weekly
 * schedule. The constructor sets the labels from App-wide descriptions, then starts an
 * asynchronous fetch of the party lists. When the fetch finishes, both pickers are bound and their
 * selection handlers are attached. Picking an item copies its ID, party type and description into
 * the App weekly fields. If the default toggle is on, the choice is also stored as the default
 * party. The handler then flags a refresh and pops this page.
 */
using DalneRia.Controllers;
using DalneRia.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResourceSelect : ContentPage {
        public Models.Pilot pilot;
        public Models.Resource resource;
        public bool IsLoaded;
        public bool isRoot;

        public ResourceSelect() {
            InitializeComponent();
            BindingContext = this;
            IsBusy = true;
            // LoadData is async void, so the constructor returns before the fetch completes; the
            // selection handlers are attached only after it finishes.
            LoadForm();
            LoadData();
        }

        private void LoadForm() {
            // The aircraft label and grid are hidden only for a resource-type app user whose
            // resource description is empty; otherwise the label shows that description.
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eResource && App.ResourceDesc == "")
            {
                lblAircraft.IsVisible = false;
                grdAircraft.IsVisible = false;

            } else {
                lblAircraft.Text = App.ResourceDesc;
            }

            lblInstructor.Text = App.InstructorDesc;
        }

        public async void LoadData() {
            try {
                // Multi-location users fetch the parties for their location. The pickers are then
                // bound from App.pilotList and App.resourceList, not from the response, which is
                // only checked for null.
                var myResponse = App.webUser.MultiLocation ? await Controllers.Schedule.GetPartysByLocationID(App.webUser.LocationID.ToString(), App.webUser.PartyID.ToString(), App.webUser.ID) : await Controllers.Schedule.GetPartys(App.webUser.PartyID.ToString(), App.webUser.ID);
                if (myResponse != null) {
                    if (App.IsPartysLoaded) {
                        listInstructors.ItemsSource = App.pilotList.pilots;
                        listResources.ItemsSource = App.resourceList.resources;
                    }
                    IsBusy = false;
                    IsLoaded = true;
                }

                // If the fetch throws, execution jumps to the catch, and neither handler is ever
                // attached.
                listResources.SelectedIndexChanged += listResources_SelectedIndexChanged;
                listInstructors.SelectedIndexChanged += listInstructors_SelectedIndexChanged;
            } catch (Exception ex) {
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Saves the chosen default party in Application.Current.Properties under the keys partyId,
        /// partyTypeId and desc.
        /// </summary>
        private void SetDefaultPartyID(int partyId, int partyTypeId, string desc) {
            App.Current.Properties["partyId"] = partyId;
            App.Current.Properties["partyTypeId"] = partyTypeId;
            App.Current.Properties["desc"] = desc;
        }

        void listResources_SelectedIndexChanged(object sender, EventArgs e) {
            try {
                Models.Resource r = (Models.Resource)listResources.SelectedItem;

                if (r == null)
                    return;

                // With the toggle on, the chosen aircraft is also stored as the default party,
                // using its tail number as the description.
                if (defaultPartyId.IsToggled) {
                    SetDefaultPartyID(Convert.ToInt32(r.ID), (int)Classes.EnumPartyType.ePlane, r.TailNumber);
                }

                App.WeeklyPartyID = Convert.ToInt32(r.ID);
                App.WeeklyPartyTypeID = (int)Classes.EnumPartyType.ePlane;//Aircraft Type
                App.WeeklyPartyDesc = r.TailNumber;

                var navigationPage = (NavigationPage)Parent;
                App.RefreshSelf = true;

                Navigation.PopAsync();
            } catch (Exception ex) {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        void listInstructors_SelectedIndexChanged(object sender, EventArgs e) {
            Models.Pilot p = (Models.Pilot)listInstructors.SelectedItem;

            if (p == null)
                return;

            if (defaultPartyId.IsToggled) {
                // The instructor's description is built as "LastName, FirstName", the same text
                // that is written to WeeklyPartyDesc below.
                SetDefaultPartyID(Convert.ToInt32(p.ID), (int)Classes.EnumPartyType.ePilot, p.LastName + ", " + p.FirstName);
            }

            App.WeeklyPartyID = Convert.ToInt32(p.ID);
            App.WeeklyPartyTypeID = (int)Classes.EnumPartyType.ePilot; // Instructor Type
            App.WeeklyPartyDesc = p.LastName + ", " + p.FirstName;

            App.RefreshSelf = true;

            Navigation.PopAsync();
        }
    }
}
