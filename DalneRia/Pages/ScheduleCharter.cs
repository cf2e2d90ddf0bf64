/*
 * Drives a Xamarin.Forms page that creates or edits a charter schedule entry. Both constructors
 * build the XAML, then InitializeForm, which picks add or edit mode from the id and calls
 * LoadForm, SecureForm and LoadData in that order before it subscribes the control handlers and
 * clear-image taps. Typing three or more characters into txtSearch fetches matching customers, and
 * picking one sets SchedulerPartyID on both the page and the schedule field. The schedule field
 * holds the current aircraft, instructors, schedule function and cancellation reason, which the
 * clear images reset, and IsValidDelete checks the cancellation reason before a delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalneRia.Models;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleCharter : ContentPage
    {
        public ScheduleRootObject scheduleList;
        public CustomerRootObject customerList;
        public DispatchRootObject dispatchList;
        public List<Models.Resource> resourceList;
        public List<Models.Pilot> pilotList;
        public List<ScheduleFunction> scheduleFunctionList;
        public List<Cancellation> cancellationList;
        public Models.Schedule schedule;
        public Models.Dispatch dispatch;

        public int SchedulerPartyID { get; set; }
        /// <summary>
        /// Has no storage of its own: reading or writing it goes straight to the search box text.
        /// </summary>
        public string SchedulerDescriptor { get { return txtSearch.Text; } set { txtSearch.Text = value; } }
        /// <summary>
        /// Set while the page writes txtSearch.Text itself, so txtSearch_TextChanged ignores that
        /// change instead of starting a search.
        /// </summary>
        public bool SurpressEvent { get; set; }

        public List<string> listTimes = new List<string>();

        /// <summary>
        /// Stays true unless InitializeForm receives an id above zero.
        /// </summary>
        private bool blnAddNew = true;
        private bool blnIsInstructor;
        private string passedInTime;
        private int? passedInPartyID;
        private int? passedInPartyTypeID;

        public ScheduleCharter(int Id)
        {
            try
            {
                InitializeComponent();
                InitializeForm(Id);
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Takes either a numeric id or a pipe-delimited string, for example "x|5|2", which opens a
        /// new entry and stores passedInTime "x", passedInPartyID 5 and passedInPartyTypeID 2.
        /// </summary>
        public ScheduleCharter(string val)
        {
            try
            {
                InitializeComponent();
                int num = 0;
                // A numeric string such as "0" takes this branch, and since 0 is not above zero
                // the form still opens in add mode.
                if (Int32.TryParse(val, out num))
                {
                    InitializeForm(Convert.ToInt32(val));
                }
                else
                {
                    string[] vals = val.Split('|');

                    // The passed-in values are assigned only after InitializeForm(-1) returns, so
                    // they are still unset while it runs.
                    InitializeForm(-1);
                    passedInTime = vals[0];
                    // Extra segments are optional; with no pipe at all only passedInTime is set,
                    // to the whole string.
                    if (vals.Count() > 1) { passedInPartyID = Convert.ToInt32(vals[1]); }
                    if (vals.Count() > 2) { passedInPartyTypeID = Convert.ToInt32(vals[2]); }
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
        private void InitializeForm(int Id)
        {
            SchedulerPartyID = 0;
            GridCustomer.IsVisible = true;
            // Gives the bindings a Schedule with IsBusy set before the load calls run.
            this.BindingContext = new Models.Schedule { IsBusy = true };
            // Any id of zero or below counts as a new entry, so the cancellation, dispatch and
            // delete controls are hidden.
            if (Id > 0) { blnAddNew = false; }
            else
            {
                lblCancellationReason.IsVisible = false;
                ddlCancellationReason.IsVisible = false;
                imgCancellationReason.IsVisible = false;
                btnDispatch.IsVisible = false;
                btnDelete.IsVisible = false;
            }

            //load/set the form by login permissions
            LoadForm();

            //Secure the form based on logged in perms
            SecureForm();

            //Load schedule data - as needed
            LoadData(Id);

            dpStartDate.DateSelected += dpStartDate_DateSelected;
            ddlStartTime.SelectedIndexChanged += ddlStartTime_SelectedIndexChanged;
            ddlEndTime.SelectedIndexChanged += ddlEndTime_SelectedIndexChanged;
            ddlStartTime2.SelectedIndexChanged += ddlStartTime2_SelectedIndexChanged;

            lstAircraft.SelectedIndexChanged += lstAircraft_SelectedIndexChanged;
            lstPilot1.SelectedIndexChanged += lstPilot1_SelectedIndexChanged;
            lstPilot2.SelectedIndexChanged += lstPilot2_SelectedIndexChanged;
            ddlScheduleType.SelectedIndexChanged += ddlScheduleType_SelectedIndexChanged;
            ddlCancellationReason.SelectedIndexChanged += ddlCancellationReason_SelectedIndexChanged;

            txtSearch.TextChanged += txtSearch_TextChanged;
            listCustomers.ItemSelected += listCustomers_ItemSelected;
            btnSave.Clicked += btnSave_Clicked;
            btnDispatch.Clicked += BtnDispatch_Clicked;
            btnDelete.Clicked += btnDelete_Clicked;

            // Each clear image gets its own recognizer; the variable is reused, but each lambda
            // passes a fixed key that ClearDropDown switches on.
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // handle the tap
                ClearDropDown("Aircraft");
            };
            imgAircraft.GestureRecognizers.Add(tapGestureRecognizer);

            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // handle the tap
                ClearDropDown("Pilot1");
            };
            imgPilot1.GestureRecognizers.Add(tapGestureRecognizer);
            
            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // handle the tap
                ClearDropDown("Pilot2");
            };
            imgPilot2.GestureRecognizers.Add(tapGestureRecognizer);

            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // handle the tap
                ClearDropDown("ScheduleType");
            };
            imgScheduleType.GestureRecognizers.Add(tapGestureRecognizer);

            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // handle the tap
                ClearDropDown("CancellationReason");
            };
            imgCancellationReason.GestureRecognizers.Add(tapGestureRecognizer);
        }
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (SurpressEvent) { return; }
                // Text equal to the schedule's stored descriptor starts no search.
                if (txtSearch.Text == schedule.SchedulerDescriptor) { return; }
                if (!listCustomers.IsVisible) { listCustomers.IsVisible = true; }
                if (txtSearch.Text.Length == 0) { listCustomers.IsVisible = true; }
                // Needs at least three characters, so "ab" does nothing and "abc" searches;
                // schedule.IsBusy stops a second request while one is pending.
                if (txtSearch.Text.Length > 2 && !schedule.IsBusy)
                {
                    schedule.IsBusy = true;
                    GetCustomersBySearchString();
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Runs as async void and catches its own exceptions, because the caller does not await it.
        /// </summary>
        public async void GetCustomersBySearchString()
        {
            try
            {
                if (txtSearch.Text.Length == 0)
                {
                    IsBusy = false;
                    return;
                }

                // Sends the search text and the logged-in user's ID to the controller, then
                // deserializes the returned JSON into RootObject and binds its customers to the
                // list.
                dynamic data = await Controllers.Customer.GetCustomersBySearchString(txtSearch.Text, App.webUser.ID);
                // schedule.IsBusy is cleared whatever comes back, so a later search can run.
                if (data != null)
                {
                    var root = JsonConvert.DeserializeObject<RootObject>(data);
                    listCustomers.ItemsSource = root.customers;
                }
                // Cleared whether or not data came back, so the next keystroke can search again.
                schedule.IsBusy = false;
            }
            catch (Exception ex)
            {
                schedule.IsBusy = false;
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Resets one picker group by key: it hides the clear image, nulls the matching schedule
        /// property and sets SelectedIndex to -1. "Aircraft" also clears the first start and end
        /// times, "Pilot1" also clears the second pair, and an unknown key does nothing.
        /// </summary>
        public void ClearDropDown(string ddl)
        {
            switch (ddl)
            {
                case "Aircraft":
                    imgAircraft.IsVisible = false;
                    schedule.SelectedResource = null;
                    lstAircraft.SelectedIndex = -1;
                    ddlStartTime.SelectedIndex = -1;
                    ddlEndTime.SelectedIndex = -1;
                    break;
                case "Pilot1":
                    imgPilot1.IsVisible = false;
                    schedule.SelectedInstructor = null;
                    lstPilot1.SelectedIndex = -1;
                    ddlStartTime2.SelectedIndex = -1;
                    ddlEndTime2.SelectedIndex = -1;
                    break;
                case "Pilot2":
                    imgPilot2.IsVisible = false;
                    schedule.SelectedInstructor2 = null;
                    lstPilot2.SelectedIndex = -1;
                    break;
                case "ScheduleType":
                    imgScheduleType.IsVisible = false;
                    schedule.SelectedScheduledFunction = null;
                    ddlScheduleType.SelectedIndex = -1;
                    break;
                case "CancellationReason":
                    imgCancellationReason.IsVisible = false;
                    schedule.SelectedCancellation = null;
                    ddlCancellationReason.SelectedIndex = -1;
                    break;
                default:
                    break;
            }
        }
        void listCustomers_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = e.SelectedItem as Models.Customer;
                // A null selection, such as after the list is cleared, is ignored.
                if (item == null)
                    return;
                // Wraps the text write in SurpressEvent so setting the chosen name does not start
                // a new search.
                SurpressEvent = true;
                listCustomers.IsVisible = false; //Reset/hide the list IMMEDIATELY (we're done with it)
                txtSearch.Text = item.DisplayName;
                // The party id goes to the page property and to the schedule so both stay in step.
                SchedulerPartyID = Convert.ToInt32(item.PartyID);
                schedule.SchedulerPartyID = SchedulerPartyID;
                SurpressEvent = false;
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Rebuilds lblMessage on every call with a header label and returns false on any
        /// exception.
        /// </summary>
        private bool IsValidDelete()
        {
            bool blnValid = true;
            try
            {
                //Reset/clear errors
                lblMessage.Children.Clear();
                // The header is always added, but the panel is only made visible when a check
                // fails.
                lblMessage.Children.Add(new Label() { Text = "Please Correct the Following Errors:", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });

                //Cancellation
                if (App.webUser.RequireCancelReason == 1)
                {
                    // A reason with ID 0 counts the same as none selected.
                    if (schedule.SelectedCancellation == null || schedule.SelectedCancellation.ID == 0)
                    {
                        lblMessage.Children.Add(new Label() { Text = "You must select a Cancellation Reason", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                        blnValid = false;
                        ddlCancellationReason.Focus();
                    }
                }
                if (!blnValid) { lblMessage.IsVisible = true; }
                return blnValid;
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
                return false;
            }
        }
    }
}
