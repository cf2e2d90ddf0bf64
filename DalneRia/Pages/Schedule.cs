/*
 * A Xamarin.Forms page for booking or editing a schedule entry. It offers time slots, aircraft,
 * instructor, schedule type and cancellation pickers, plus a pilot search box. Both constructors
 * go through InitializeForm, which builds the time list and copies shared lists in LoadForm, then
 * calls SecureForm and LoadData, and only then attaches the event handlers. The handlers read and
 * write the schedule field, so it must be assigned before any of them fires. The pilot search is
 * guarded by IsBusy, and programmatic text changes are guarded by SurpressEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalneRia.Controllers;
using DalneRia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Schedule : ContentPage
    {
        private string schedulerDescriptor = "";
        public ScheduleRootObject scheduleList;
        public DispatchRootObject dispatchList;
        public List<string> listTimes = new List<string>();
        public Models.Schedule schedule;
        public Models.Dispatch dispatch;
        public List<Models.Resource> resourceList;
        public List<Models.Pilot> pilotList;
        public List<ScheduleFunction> scheduleFunctionList;
        public List<Cancellation> cancellationList;
        private int id = 0;
        public int SchedulerPartyID { get; set; }
        /// <summary>
        /// Setting this also writes txtSearch.Text, which raises TextChanged. txtSearch_TextChanged
        /// skips the search when SurpressEvent is set or when the text equals
        /// schedule.SchedulerDescriptor.
        /// </summary>
        public string SchedulerDescriptor
        {
            get { return schedulerDescriptor; }
            set
            {
                schedulerDescriptor = value;
                txtSearch.Text = value;
            }
        }
        private Boolean blnIsInstructor = false;
        private Boolean blnAddNew = true;
        public bool SurpressEvent { get; set; }//stop TextChanged from firing when txtSearch.Text is updated programatically
        /// <summary>
        /// The three passedIn fields are filled only by the string constructor, for a new entry;
        /// the Id constructor leaves them null.
        /// </summary>
        private string passedInTime = null;
        int? passedInPartyID = null;
        int? passedInPartyTypeID = null;
        public Schedule(int Id)
        {
            InitializeComponent();
            InitializeForm(Id);
        }

        /// <summary>
        /// A numeric string is treated as a schedule Id. Anything else is read as
        /// "time|partyID|partyTypeID", with the two ids optional. For example, "8:00AM|42|3" gives
        /// Id -1, passedInTime "8:00AM", passedInPartyID 42 and passedInPartyTypeID 3. A
        /// non-numeric id segment makes Convert.ToInt32 throw.
        /// </summary>
        public Schedule(string val)
        {
            InitializeComponent();
            if (int.TryParse(val, out int result))
            {
                InitializeForm(Convert.ToInt32(val));
            }
            else
            {
                string[] values = val.Split('|');
                // InitializeForm runs before the passed-in values are stored, so nothing it calls
                // can see them.
                InitializeForm(-1);
                passedInTime = values[0];
                if (values.Count() > 1)
                    passedInPartyID = Convert.ToInt32(values[1]);
                if (values.Count() > 2)
                    passedInPartyTypeID = Convert.ToInt32(values[2]);
            }
        }

        private void InitializeForm(int Id)
        {
            BindingContext = new Models.Schedule { IsBusy = true };
            id = Id;
            // Front desk users, holders of the schedule permission and instructors get the pilot
            // picker. Everyone else is fixed as the scheduler by their own PartyID.
            if (App.webUser.IsFrontDeskOrAbove() || App.webUser.CheckPermission((int)Classes.enumPermissions.eSchedule) || App.webUser.Instructor == 1)
            {
                GridPilot.IsVisible = true;
            }
            else
            {
                SchedulerPartyID = (int)App.webUser.PartyID;
            }
            BindingContext = new Models.Schedule { IsBusy = true };

            // A positive Id means an existing entry is being edited. Zero or a negative Id means a
            // new entry, so the cancellation, dispatch and delete controls are hidden.
            if (Id > 0)
            {
                blnAddNew = false;
            }
            else
            {
                lblCancellationReason.IsVisible = false;
                ddlCancellationReason.IsVisible = false;
                imgCancellationReason.IsVisible = false;
                btnDispatch.IsVisible = false;
                btnDelete.IsVisible = false;
            }
            // The time lists and lookup lists are built before LoadData runs. Handlers are
            // attached only afterwards, so selection changes made during loading do not reach
            // them.
            LoadForm();
            SecureForm();
            LoadData(Id);

            dpStartDate.DateSelected += dpStartDate_DateSelected;
            ddlStartTime.SelectedIndexChanged += ddlStartTime_SelectedIndexChanged;
            ddlEndTime.SelectedIndexChanged += ddlEndTime_SelectedIndexChanged;
            ddlStartTime2.SelectedIndexChanged += ddlStartTime2_SelectedIndexChanged;
            lstAircraft.SelectedIndexChanged += lstAircraft_SelectedIndexChanged;
            lstInstructors.SelectedIndexChanged += lstInstructors_SelectedIndexChanged;
            ddlScheduleType.SelectedIndexChanged += ddlScheduleType_SelectedIndexChanged;
            ddlCancellationReason.SelectedIndexChanged += ddlCancellationReason_SelectedIndexChanged;

            txtSearch.TextChanged += txtSearch_TextChanged;
            listPilots.ItemSelected += listPilots_ItemSelected;
            btnSave.Clicked += btnSave_Clicked;
            btnDispatch.Clicked += btnDispatch_Clicked;
            btnDelete.Clicked += btnDelete_Clicked;


            // Each clear icon resets its own picker group through ClearDropDown.
            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) =>
            {
                ClearDropDown("Aircraft");
            };
            imgAircraft.GestureRecognizers.Add(gestureRecognizer);

            gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) =>
            {
                ClearDropDown("Instructor");
            };
            imgInstructor.GestureRecognizers.Add(gestureRecognizer);


            gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) =>
            {
                ClearDropDown("ScheduleType");
            };
            imgScheduleType.GestureRecognizers.Add(gestureRecognizer);

            gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) =>
            {
                ClearDropDown("CancellationReason");
            };
            imgCancellationReason.GestureRecognizers.Add(gestureRecognizer);
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SurpressEvent || txtSearch.Text == schedule.SchedulerDescriptor)
                return;
            // Any user typing reopens the results list, even before a search has enough characters
            // to start.
            if (!listPilots.IsVisible)
                listPilots.IsVisible = true;
            if (txtSearch.Text.Length == 0)
                listPilots.IsVisible = true;
            // Searches start only at three characters, and IsBusy stops a second request while one
            // is still pending; each path in GetPilotsBySearchString clears IsBusy again.
            if (txtSearch.Text.Length > 2 && !IsBusy)
            {
                IsBusy = true;
                GetPilotsBySearchString();
            }
        }

        /// <summary>
        /// This is async void, so the catch below is the only place its exceptions are handled;
        /// without it they would escape to the caller's context.
        /// </summary>
        public async void GetPilotsBySearchString()
        {
            try
            {
                // The text can be emptied between the keystroke and this call. Clearing IsBusy
                // here lets the next search start.
                if (txtSearch.Text.Length == 0)
                {
                    IsBusy = false;
                    return;
                }
                // The call returns JSON text. A null response leaves the previous results in the
                // list.
                dynamic res = await Controllers.Pilot.GetPilotsBySearchString(txtSearch.Text, App.webUser.ID);

                if (res != null)
                {
                    RootObject root = Newtonsoft.Json.JsonConvert.DeserializeObject<RootObject>(res);
                    listPilots.ItemsSource = root.pilots;
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Choosing a pilot hides the list, shows the pilot as "Last, First" and stores the PartyID
        /// both on the page and on schedule. SurpressEvent stays true while the text is set so that
        /// TextChanged does not start a new search.
        /// </summary>
        private void listPilots_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var clickedItem = e.SelectedItem as Models.Pilot;
                // A deselection, or an item of another type, arrives as null and is ignored.
                if (clickedItem == null)
                    return;
                SurpressEvent = true;
                listPilots.IsVisible = false;
                txtSearch.Text = clickedItem.LastName + ", " + clickedItem.FirstName;
                SchedulerPartyID = Convert.ToInt32(clickedItem.PartyID);
                schedule.SchedulerPartyID = SchedulerPartyID;
                SurpressEvent = false;
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
                return;
            }
        }

        /// <summary>
        /// A name that matches no case does nothing. Clearing the aircraft also clears the first
        /// start and end time pair, and clearing the instructor clears the second pair.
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
                case "Instructor":
                    imgInstructor.IsVisible = false;
                    schedule.SelectedInstructor = null;
                    lstInstructors.SelectedIndex = -1;
                    ddlStartTime2.SelectedIndex = -1;
                    ddlEndTime2.SelectedIndex = -1;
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
            }
        }

        /// <summary>
        /// Builds the time-of-day strings offered by all four time pickers, then copies the lookup
        /// lists cached on App.
        /// </summary>
        private void LoadForm()
        {
            DateTime dt;
            int intType = App.webUser.PartyTypeID;
            int intInterval = App.webUser.ScheduleInterval;
            int intDuration = App.webUser.DefaultScheduleDuration;
            int intBegType = App.webUser.BeginScheduleType;
            int intGracePeriod;
            // When scheduling is on the half hour, every slot is shifted 30 minutes later.
            if (App.webUser.ScheduleOnHalfHour == 1) intGracePeriod = 30; else intGracePeriod = 0;
            try
            {
                switch (intBegType)
                {
                    case 0: // Midnight
                        dt = Convert.ToDateTime("1/1/2000 12:00 AM");
                        // With a 15-minute interval this gives 96 slots: "12:00AM", "12:15AM" and
                        // so on up to "11:45PM". With the half-hour offset they run from "12:30AM"
                        // to "12:15AM" of the next day. An interval of 0 throws
                        // DivideByZeroException, which the catch shows as an alert.
                        int intCount = 1440 / intInterval;//1440 minutes in a day
                        for (int i = 0; i <= intCount - 1; i++)
                        {
                            string strTime = dt.AddMinutes(intInterval * i + intGracePeriod).ToString("h:mmtt");
                            listTimes.Add(strTime);
                        }
                        break;

                    // Types 1 and 2 both produce 12 slots two hours apart, "12:00AM" through
                    // "10:00PM". Any other type leaves the list empty.
                    case 1:
                        dt = Convert.ToDateTime("1/1/2000 12:00 AM");
                        for (int i = 0; i <= 11; i++)
                        {
                            string strTime = dt.AddMinutes(120 * i + intGracePeriod).ToString("h:mmtt");
                            listTimes.Add(strTime);
                        }
                        break;

                    case 2:
                        dt = Convert.ToDateTime("1/1/2000 12:00 AM");
                        for (int i = 0; i <= 11; i++)
                        {
                            string strTime = dt.AddMinutes(120 * i + intGracePeriod).ToString("h:mmtt");
                            listTimes.Add(strTime);
                        }
                        break;
                }
                // All four pickers share the same listTimes instance, so they always offer
                // identical slots.
                ddlStartTime.ItemsSource = listTimes;
                ddlEndTime.ItemsSource = listTimes;
                ddlStartTime2.ItemsSource = listTimes;
                ddlEndTime2.ItemsSource = listTimes;
                // The resource, pilot and schedule function lists are copied, so adding or
                // removing items on this page leaves App's lists unchanged. The cancellation list
                // is the same instance as App's. If the parties are not loaded, all four lists
                // stay null.
                if (App.IsPartysLoaded)
                {
                    resourceList = new List<Models.Resource>(App.resourceList.resources);
                    pilotList = new List<Models.Pilot>(App.pilotList.pilots);
                    scheduleFunctionList = new List<ScheduleFunction>(App.scheduleFunctionList.scheduleFunctions);
                    cancellationList = App.cancellationList.cancellations;
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
                return;
            }
        }
    }
}
