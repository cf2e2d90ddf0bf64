/*
 * Creates or edits an instructor dispatch. The parameterless constructor shows a blank record
 * dated now. The other constructor fetches a record by dispatch id or by schedule id, and LoadData
 * takes the first parsed dispatch along with its pilot id and name. Save runs IsValid, fills the
 * record from the page fields and the chosen pilot, and saves it. Delete removes the record by Id
 * after the user confirms.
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
    /// Instructor-only dispatch (no aircraft): pilot, instructor and the instructor's times, saved
    /// through Controllers.Dispatch like the Dispatch page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchInstructor : ContentPage
    {
        // Set by PilotList when a pilot is picked for this dispatch.
        public int PilotID;
        public string PilotName;

        Models.Dispatch dispatch;
        /// <summary>
        /// Set only by the edit constructor. It stays -1 for a new dispatch and for one loaded by
        /// schedule.
        /// </summary>
        int Id = -1;

        // New dispatch
        public DispatchInstructor()
        {
            InitializeComponent();
            lstInstructors.ItemsSource = App.pilotList.pilots;
            btnDelete.IsVisible = false;
            // All three dates start as DateTime.Now, formatted as text in the current culture.
            ShowData(new Models.Dispatch { DispatchDate = DateTime.Now.ToString(), DateOut = DateTime.Now.ToString(), DateIn = DateTime.Now.ToString() });
        }

        // When loadByScheduleId is true, id is the schedule entry to dispatch; otherwise the dispatch itself.
        public DispatchInstructor(int id, bool loadByScheduleId)
        {
            InitializeComponent();
            BindingContext = new Models.Dispatch { IsBusy = true };
            lstInstructors.ItemsSource = App.pilotList.pilots;
            if (loadByScheduleId)
            {
                // Delete is left visible only when a dispatch id was given directly.
                btnDelete.IsVisible = false;
                LoadData(Controllers.Dispatch.GetDispatchFromSchedule(id.ToString(), App.webUser.ID));
            }
            else
            {
                Id = id;
                LoadData(Controllers.Dispatch.GetDispatch(id.ToString(), App.webUser.ID));
            }
        }

        private async void LoadData(Task<object> request)
        {
            try
            {
                dynamic json = await request;
                if (json != null)
                {
                    DispatchRootObject dispatchList = JsonConvert.DeserializeObject<DispatchRootObject>(json);
                    // A null PilotID becomes 0, which IsValid rejects until a pilot is picked.
                    PilotID = (int)dispatchList.dispatches[0].PilotID.GetValueOrDefault();
                    // PilotName is set before ShowData so that the button text shows it.
                    PilotName = dispatchList.dispatches[0].PilotName;
                    ShowData(dispatchList.dispatches[0]);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private void ShowData(Models.Dispatch obj)
        {
            dispatch = obj;
            // The instructor is matched by id as text. When nothing matches it stays null, and
            // IsValid then blocks Save.
            dispatch.SelectedInstructor = App.pilotList.pilots.Find(p => p.ID == dispatch.InstructorID.ToString());
            btnPilot.Text = PilotName ?? "Select";
            BindingContext = dispatch;
        }

        // The pilot picked on PilotList is shown on return.
        protected override void OnAppearing()
        {
            btnPilot.Text = PilotName ?? "Select";
            base.OnAppearing();
        }

        private void btnPilot_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new PilotList(true) { Title = "Pilot" });
        }

        private bool IsValid()
        {
            // Each call rebuilds the message panel: a header line, then one line per failed rule.
            // The panel is shown only when a rule fails; for example, no pilot and no instructor
            // gives three labels.
            bool result = true;
            lblMessage.Children.Clear();
            lblMessage.Children.Add(new Label { Text = "Please Correct the Following Errors:", Style = (Style)Application.Current.Resources["labelError"] });
            if (PilotID <= 0)
            {
                lblMessage.Children.Add(new Label { Text = "You must select a Pilot.", Style = (Style)Application.Current.Resources["labelError"] });
                result = false;
            }
            if (dispatch.SelectedInstructor == null)
            {
                lblMessage.Children.Add(new Label { Text = "You must select an Instructor.", Style = (Style)Application.Current.Resources["labelError"] });
                result = false;
            }
            lblMessage.IsVisible = !result;
            return result;
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (IsValid())
                {
                    btnSave.IsEnabled = false;
                    IsBusy = true;
                    // Id, not the loaded record's own ID, is what gets sent, so a schedule-loaded
                    // record is sent with -1.
                    dispatch.ID = Id;
                    dispatch.PilotID = PilotID;
                    dispatch.PilotName = PilotName;
                    // IsValid has already required SelectedInstructor. A non-numeric ID would
                    // throw into the catch.
                    dispatch.InstructorID = Convert.ToInt32(dispatch.SelectedInstructor.ID);
                    dispatch.UpdateDateTime = DateTime.Now.ToString();
                    dispatch.UpdatePartyID = (int)App.webUser.PartyID;
                    dispatch.WebUserID = App.webUser.ID;
                    await Controllers.Dispatch.Save(dispatch);
                    App.RefreshSelf = true;
                    IsBusy = false;
                    await DisplayAlert("Success", "Saved Record", "OK");
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // An invalid form never disabled the button, so only a failed save needs to
                // re-enable it.
                btnSave.IsEnabled = true;
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                // With two buttons, DisplayAlert returns true for the first one, OK.
                if (await DisplayAlert("Confirm", "Delete Record", "OK", "Cancel"))
                {
                    IsBusy = true;
                    // Id here is the one set by the edit constructor; for other entry points the
                    // button is hidden.
                    await Controllers.Dispatch.DeleteDispatch(Id, App.webUser.CompanyID, App.webUser.ID);
                    App.RefreshSelf = true;
                    IsBusy = false;
                    await DisplayAlert("Success", "Deleted Record", "OK");
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // On failure the page stays open with busy cleared.
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
