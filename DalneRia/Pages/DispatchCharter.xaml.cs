/*
 * Edits one charter trip. The constructor starts a fetch by header id or by schedule id. LoadData
 * parses the single JSON reply twice, once as legs and once as a header list, then links the two
 * and binds the header. Tapping or adding a leg pushes DispatchCharterDetail on that Dispatch
 * object, and OnAppearing rebinds the leg list when the header is dirty. Save copies the picker
 * selections back into the header's ids, stamps the user and time, saves, and pops the page.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalneRia.Models;

namespace DalneRia.Pages
{
    /// <summary>
    /// A charter trip: its header and the list of legs, which DispatchCharterDetail edits in
    /// dispatchList and marks with dispatchHeader.IsDirty. Save sends the header with its legs.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchCharter : ContentPage
    {
        /// <summary>
        /// Both fields stay null until LoadData succeeds.
        /// </summary>
        public DispatchRootObject dispatchList;
        public Models.DispatchHeader dispatchHeader;

        // id -1 opens a new trip.
        public DispatchCharter(int id) : this(id, -1)
        {
        }

        // A scheduleId above 0 loads the trip of that schedule entry.
        public DispatchCharter(int headerId, int scheduleId)
        {
            InitializeComponent();
            // This placeholder is bound until LoadData binds the real header; a null reply leaves
            // it in place.
            BindingContext = new Models.DispatchHeader { IsBusy = true };
            // The pickers use App's cached aircraft and pilot lists, which must already be loaded.
            lstAircraft.ItemsSource = App.resourceList.resources;
            lstPIC.ItemsSource = App.pilotList.pilots;
            lstSIC.ItemsSource = App.pilotList.pilots;
            if (scheduleId > 0)
            {
                LoadData(Controllers.DispatchHeader.GetDispatchFromSchedule(scheduleId.ToString(), App.webUser.ID));
            }
            else
            {
                LoadData(Controllers.DispatchHeader.GetDispatch(headerId.ToString(), App.webUser.ID));
            }
        }

        /// <summary>
        /// The constructor starts the request and this method awaits it. Because the method is
        /// async void, any failure, including a bad parse, only reaches the catch and shows as an
        /// alert.
        /// </summary>
        private async void LoadData(Task<object> request)
        {
            try
            {
                dynamic json = await request;
                if (json != null)
                {
                    dispatchList = JsonConvert.DeserializeObject<DispatchRootObject>(json);
                    // The same JSON text is read a second time as a header list. Only its first
                    // header is used, so an empty list throws into the catch.
                    DispatchHeaderRootObject headerList = JsonConvert.DeserializeObject<DispatchHeaderRootObject>(json);
                    dispatchHeader = headerList.dispatchHeaders[0];
                    // The header's meter readings come from its legs, or from the aircraft before
                    // the first leg.
                    dispatchHeader.DispatchList = dispatchList;
                    // Picker items are matched by comparing their string IDs with the numeric ids
                    // as text. When nothing matches, the selection stays null; for example,
                    // PlaneID 0 finds nothing unless an aircraft has ID "0".
                    dispatchHeader.SelectedResource = App.resourceList.resources.Find(r => r.ID == dispatchHeader.PlaneID.ToString());
                    dispatchHeader.SelectedInstructor = App.pilotList.pilots.Find(p => p.ID == dispatchHeader.PICID.ToString());
                    dispatchHeader.SelectedInstructor2 = App.pilotList.pilots.Find(p => p.ID == dispatchHeader.SICID.ToString());
                    listLegs.ItemsSource = dispatchList.dispatches;
                    BindingContext = dispatchHeader;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        // Legs changed on DispatchCharterDetail are shown on return.
        protected override void OnAppearing()
        {
            if (dispatchHeader != null && dispatchHeader.IsDirty)
            {
                // Clearing first is needed because assigning the same collection instance again
                // raises no change, so the list would not redraw.
                listLegs.ItemsSource = null;
                listLegs.ItemsSource = dispatchList.dispatches;
            }
            base.OnAppearing();
        }

        private void OpenLeg(Models.Dispatch leg, string title)
        {
            // The parsed legs carry only instructor ids, so the picker selections are resolved
            // just before the leg opens.
            leg.SelectedInstructor = App.pilotList.pilots.Find(p => p.ID == leg.InstructorID.ToString());
            leg.SelectedInstructor2 = App.pilotList.pilots.Find(p => p.ID == leg.InstructorID2.ToString());
            Navigation.PushAsync(new DispatchCharterDetail(leg) { Title = title });
        }

        private void listLegs_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Models.Dispatch leg = e.Item as Models.Dispatch;
            if (leg == null)
                return;
            OpenLeg(leg, "Leg");
        }

        // A new leg starts at the readings where the trip ends so far; a negative ID marks it new.
        private void addLeg_Clicked(object sender, EventArgs e)
        {
            try
            {
                // IDs count down from -1: with 3 legs already listed, the new one gets -4. This
                // method does not add the leg to dispatchList.dispatches.
                OpenLeg(new Models.Dispatch
                {
                    ID = -1 - dispatchList.dispatches.Count,
                    DispatchHeaderID = dispatchHeader.ID,
                    DispatchDate = dispatchHeader.DispatchDate,
                    BeginHobbs = dispatchHeader.EndHobbs,
                    BeginTach1 = dispatchHeader.EndTach1,
                    BeginTach2 = dispatchHeader.EndTach2,
                }, "Add Leg");
            }
            catch (Exception ex)
            {
                // A click before the trip has loaded ends up here, because dispatchList is still
                // null. The alert is not awaited since the handler returns void.
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                btnSave.IsEnabled = false;
                IsBusy = true;
                // Selections are written back as numeric ids, with 0 for none. Convert.ToInt64
                // throws on a non-numeric ID, and the catch reports it.
                dispatchHeader.PlaneID = dispatchHeader.SelectedResource == null ? 0 : Convert.ToInt64(dispatchHeader.SelectedResource.ID);
                dispatchHeader.PICID = dispatchHeader.SelectedInstructor == null ? 0 : Convert.ToInt64(dispatchHeader.SelectedInstructor.ID);
                dispatchHeader.SICID = dispatchHeader.SelectedInstructor2 == null ? 0 : Convert.ToInt64(dispatchHeader.SelectedInstructor2.ID);
                dispatchHeader.UpdateDateTime = DateTime.Now.ToString();
                dispatchHeader.UpdatePartyID = (int)App.webUser.PartyID;
                dispatchHeader.WebUserID = App.webUser.ID;
                await Controllers.DispatchHeader.Save(dispatchHeader);
                App.RefreshSelf = true;
                IsBusy = false;
                await DisplayAlert("Success", "Saved Record", "OK");
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                // Only a failed save re-enables the button; the page stays open so the user can
                // retry.
                btnSave.IsEnabled = true;
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
