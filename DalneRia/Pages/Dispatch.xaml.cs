/*
 * Code-behind for a page that edits one dispatch record: it shows Hobbs, tach and instructor
 * times, checks them, and saves or deletes through Controllers.Dispatch. The constructor binds a
 * placeholder model holding the current dates, then starts an async load, either from a schedule
 * entry for a new record or from an existing dispatch, and ShowData replaces the placeholder with
 * the loaded record. Edits to the Hobbs and tach entries run TimesChanged, which copies the
 * model's totals into the total fields, the instructor flight time and the Closed switch. Save
 * runs IsValid, stamps the model with the user and the time, calls the controller, sets
 * App.RefreshSelf and pops the page.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalneRia.Models;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dispatch : ContentPage
    {
        // Variables
        public DispatchRootObject dispatchList;
        /// <summary>
        /// Stays null until the async load finishes and ShowData assigns it; TimesChanged, IsValid
        /// and the save handler all read it, so they need that load to have completed.
        /// </summary>
        public DalneRia.Models.Dispatch dispatch;
        /// <summary>
        /// Holds -1 for a new record and the dispatch id otherwise; save copies it into dispatch.ID
        /// and delete sends it to the controller.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// What id names depends on addNew: a schedule entry when true, an existing dispatch when
        /// false.
        /// </summary>
        public Dispatch(int id, bool addNew)
        {
            InitializeComponent();

            try
            {
                // This placeholder model keeps the bindings filled while the load runs; its IsBusy
                // is the model's own flag, not the page's.
                BindingContext = new Models.Dispatch
                {
                    DispatchDate = DateTime.Now.ToString(),
                    DateOut = DateTime.Now.ToString(),
                    DateIn = DateTime.Now.ToString(),
                    IsBusy = true,
                };

                if (addNew)
                {
                    // -1 marks the record as new, and the save handler writes it into dispatch.ID.
                    this.Id = -1;

                    // Load Data From Schedule
                    LoadDataFromSchedule(id);

                    // Hide Delete Button
                    btnDelete.IsVisible = false;

                } else
                {
                    // An existing record keeps its id, so the delete button stays visible and can
                    // use it.
                    this.Id = id;

                    // Load Data
                    LoadData(id);
                }

                // Populate Picker
                lstInstructors.ItemsSource = App.pilotList.pilots;
                // The clear icon starts hidden; ShowData shows it only when the loaded instructor
                // matches a pilot.
                imgInstructor.IsVisible = false;

                // Each clear icon gets its own recognizer, and the lambda passes a field name that
                // ClearHours or ClearDropDown must match exactly.
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) => ClearDropDown("Instructor");
                imgInstructor.GestureRecognizers.Add(tapGestureRecognizer);

                tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) => ClearHours("BeginHobbs");
                imgBeginHobbs.GestureRecognizers.Add(tapGestureRecognizer);

                tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) => ClearHours("EndHobbs");
                imgEndHobbs.GestureRecognizers.Add(tapGestureRecognizer);

                tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) => ClearHours("BeginTach");
                imgBeginTach.GestureRecognizers.Add(tapGestureRecognizer);

                tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) => ClearHours("EndTach");
                imgEndTach.GestureRecognizers.Add(tapGestureRecognizer);

                tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) => ClearHours("InstructorFlightTime");
                imgInstructorFlightTime.GestureRecognizers.Add(tapGestureRecognizer);

                tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) => ClearHours("InstructorGroundTime");
                imgInstructorGroundTime.GestureRecognizers.Add(tapGestureRecognizer);

                // Change Event Handlers
                BeginHobbs.TextChanged += TimesChanged;
                // The Focused handlers select the whole entry, so the first keystroke replaces the
                // old value.
                BeginHobbs.Focused += BeginHobbs_Focused;
                EndHobbs.TextChanged += TimesChanged;
                EndHobbs.Focused += EndHobbs_Focused;
                TotalHobbs.Focused += TotalHobbs_Focused;

                BeginTach.TextChanged += TimesChanged;
                BeginTach.Focused += BeginTach_Focused;
                EndTach.TextChanged += TimesChanged;
                EndTach.Focused += EndTach_Focused;
                TotalTach.Focused += TotalTach_Focused;

                InstructorFlightTime.Focused += InstructorFlightTime_Focused;
                InstructorGroundTime.Focused += InstructorGroundTime_Focused;

                // Click Events
                btnSave.Clicked += btnSave_Clicked;
                btnDelete.Clicked += btnDelete_Clicked;

                // The load methods are async void and are not awaited, so this runs when the first
                // await yields, usually before ShowData has bound the real record.
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // A constructor cannot await, so the alert is started without waiting for the user
                // to close it.
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        // Set Cursor To The Beginning of Text 
        void BeginHobbs_Focused(object sender, FocusEventArgs e)
        {
            // Putting the cursor at 0 and the selection length at the text length selects
            // everything; for "1234.5" the six characters are selected.
            BeginHobbs.CursorPosition = 0;
            BeginHobbs.SelectionLength = BeginHobbs.Text.Length;
        }
        void EndHobbs_Focused(object sender, FocusEventArgs e)
        {
            EndHobbs.CursorPosition = 0;
            EndHobbs.SelectionLength = EndHobbs.Text.Length;
        }
        void TotalHobbs_Focused(object sender, FocusEventArgs e)
        {
            TotalHobbs.CursorPosition = 0;
            TotalHobbs.SelectionLength = TotalHobbs.Text.Length;
        }

        void BeginTach_Focused(object sender, FocusEventArgs e)
        {
            BeginTach.CursorPosition = 0;
            BeginTach.SelectionLength = BeginTach.Text.Length;
        }
        void EndTach_Focused(object sender, FocusEventArgs e)
        {
            EndTach.CursorPosition = 0;
            EndTach.SelectionLength = EndTach.Text.Length;
        }
        void TotalTach_Focused(object sender, FocusEventArgs e)
        {
            TotalTach.CursorPosition = 0;
            TotalTach.SelectionLength = TotalTach.Text.Length;
        }
        void InstructorFlightTime_Focused(object sender, FocusEventArgs e)
        {
            InstructorFlightTime.CursorPosition = 0;
            InstructorFlightTime.SelectionLength = InstructorFlightTime.Text.Length;
        }
        void InstructorGroundTime_Focused(object sender, FocusEventArgs e)
        {
            InstructorGroundTime.CursorPosition = 0;
            InstructorGroundTime.SelectionLength = InstructorGroundTime.Text.Length;
        }

        // Clear Dropdown
        public void ClearDropDown(string ddl)
        {
            // Only "Instructor" is handled; any other name does nothing.
            if (ddl == "Instructor")
            {
                imgInstructor.IsVisible = false;
                lstInstructors.SelectedIndex = -1;
            }
        }

        // Clear Text Field
        private void ClearHours(string txt)
        {
            // Each branch compares the exact name, so an unknown name clears nothing; clearing a
            // Hobbs or tach entry also fires its TextChanged handler and recalculates the totals.
            if (txt == "BeginHobbs")
            {
                BeginHobbs.Text = "";
            }
            if (txt == "EndHobbs")
            {
                EndHobbs.Text = "";
            }
            if (txt == "BeginTach")
            {
                BeginTach.Text = "";
            }
            if (txt == "EndTach")
            {
                EndTach.Text = "";
            }
            if (txt == "InstructorFlightTime")
            {
                InstructorFlightTime.Text = "";
            }
            if (txt == "InstructorGroundTime")
            {
                InstructorGroundTime.Text = "";
            }
        }

        // Validation
        public Boolean IsValid()
        {
            // Return Value
            Boolean result = true;

            // Every check runs even after one fails, so all errors are listed together, each as
            // its own Label under the heading.
            try
            {
                // Clear List For Each Reloading
                lblMessage.Children.Clear();

                // Heading
                lblMessage.Children.Add(new Label
                {
                    Text = "Please Correct the Following Errors:",
                    Style = (Style)Application.Current.Resources["labelError"],
                });

                // Check For Null Hobbs and Tach Times
                if (BeginHobbs.Text == "" || EndHobbs.Text == "" || BeginTach.Text == "" || EndTach.Text == "")
                {
                    // Hobbs Or Tach Time Is Empty
                    lblMessage.Children.Add(new Label
                    {
                        Text = "Hobbs and Tach Times must be numeric or zero.",
                        Style = (Style)Application.Current.Resources["labelError"],
                    });
                    // An empty entry fails this check, so a field cleared with its icon must have
                    // "0" typed in before saving.
                    result = false;
                }

                // Check For Hobbs Begin Time
                if (dispatch.EndHobbs > 0 && dispatch.EndHobbs < dispatch.BeginHobbs)
                {
                    // Start Time Is Greater Than End Time
                    lblMessage.Children.Add(new Label
                    {
                        Text = "Ending Hobbs time must be greater than beginning hobbs time.",
                        Style = (Style)Application.Current.Resources["labelError"],
                    });
                    // This only applies once an end value exists: with begin 1200.5, an end of 0
                    // passes and an end of 1199 fails.
                    result = false;
                }

                // Check For Tach Begin Time
                if (dispatch.EndTach1 > 0 && dispatch.EndTach1 < dispatch.BeginTach1)
                {
                    // Start Time Is Greater Than End Time
                    lblMessage.Children.Add(new Label
                    {
                        Text = "Ending Tach must be greater than beginning tach.",
                        Style = (Style)Application.Current.Resources["labelError"],
                    });
                    // Same rule for the tach: an end of 0 is taken as not yet entered.
                    result = false;
                }

                // Check For Instructor
                if (dispatch.SelectedInstructor == null && (dispatch.InstructorTime > 0 || dispatch.InstructorGroundTime > 0))
                {
                    // Instructor Selection Is Required
                    lblMessage.Children.Add(new Label
                    {
                        Text = "You must select an Instructor if you enter an Instructors flight or ground time.",
                        Style = (Style)Application.Current.Resources["labelError"],
                    });
                    // Instructor flight or ground time above zero needs an instructor chosen in
                    // the picker.
                    result = false;
                }

                // Check For Instructor Flight Time
                if (Closed.IsToggled && lstInstructors.SelectedItem != null)
                {
                    // Only these three spellings of zero are caught; "0.000" or an empty text
                    // passes this check.
                    if (InstructorFlightTime.Text == "0" || InstructorFlightTime.Text == "0.0" || InstructorFlightTime.Text == "0.00")
                    {
                        // Instructor Time Is Required
                        lblMessage.Children.Add(new Label
                        {
                            Text = "You have not entered in the Instructors Flight Time.",
                            Style = (Style)Application.Current.Resources["labelError"],
                        });
                        result = false;
                    }
                }

                // Show Label For Errors
                if (!result)
                {
                    // The panel is shown only on failure; the heading label is added on every call
                    // whatever the result.
                    lblMessage.IsVisible = true;
                }

                return result;
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
                // An exception counts as invalid, so the save handler does not go on.
                return false;
            }
        }

        // Recalculate Times Entered
        private void TimesChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Recalculate Times
                TotalHobbs.Text = dispatch.TotalHobbs.ToString();
                // The totals come from the model's TotalHobbs and TotalTach1, so this depends on
                // the binding having already pushed the entry text into the model.
                TotalTach.Text = dispatch.TotalTach1.ToString();

                // If An Instructor Is Selected, Then Populate Instructor Flight Time
                if (dispatch.SelectedInstructor != null)
                {
                    // On every Hobbs or tach change with an instructor selected, the instructor
                    // flight time is overwritten with the Hobbs total, replacing any value typed
                    // by hand.
                    InstructorFlightTime.Text = dispatch.TotalHobbs.ToString();
                }

                // If Hobbs Time Has Been Populated, Then Toggle Closed Switch
                if (dispatch.TotalHobbs > 0 || dispatch.TotalTach1 > 0)
                {
                    // The switch is only turned on here; a later total of zero does not turn it
                    // off.
                    Closed.IsToggled = true;
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        // Load Data From Schedule
        public async void LoadDataFromSchedule(int id)
        {
            try
            {
                // Exceptions must be caught here because an async void method cannot pass them
                // back to the constructor; the reply is passed as object and cast to string in
                // ShowData.
                ShowData(await Controllers.Dispatch.GetDispatchFromSchedule(id.ToString(), App.webUser.ID));
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        // Load Data
        public async void LoadData(int id)
        {
            try
            {
                ShowData(await Controllers.Dispatch.GetDispatch(id.ToString(), App.webUser.ID));
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        // Bind the first dispatch of the reply; dispatch is assigned before the binding fills the
        // entries, whose TextChanged handlers read it.
        private void ShowData(object json)
        {
            if (json != null)
            {
                // Only the first dispatch in the reply is used; a reply with no dispatches makes
                // the indexer throw, and the caller's catch shows the alert.
                dispatchList = JsonConvert.DeserializeObject<DispatchRootObject>((string)json);
                dispatch = dispatchList.dispatches[0];
                // Pilot IDs are strings, so InstructorID is converted to a string to compare; with
                // no match SelectedInstructor stays null and the clear icon is hidden.
                dispatch.SelectedInstructor = App.pilotList.pilots.Find(p => p.ID == dispatch.InstructorID.ToString());
                imgInstructor.IsVisible = dispatch.SelectedInstructor != null;
                BindingContext = dispatch;
            }
        }

        // Save
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (IsValid())
                {
                    // Both buttons are disabled while the save is awaited, so a second tap cannot
                    // send the record again or delete it.
                    btnSave.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    IsBusy = true;
                    dispatch.ID = Id;
                    // No instructor is stored as 0; otherwise the pilot's string ID is converted
                    // back to an int.
                    dispatch.InstructorID = dispatch.SelectedInstructor == null ? 0 : Convert.ToInt32(dispatch.SelectedInstructor.ID);
                    dispatch.UpdateDateTime = DateTime.Now.ToString();
                    dispatch.UpdatePartyID = (int)App.webUser.PartyID;
                    dispatch.WebUserID = App.webUser.ID;
                    await Controllers.Dispatch.Save(dispatch);
                    // The flag is set only after the controller's save returns, before the success
                    // alert and the pop.
                    App.RefreshSelf = true;
                    IsBusy = false;
                    await DisplayAlert("Success", "Saved Record", "OK");
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // After a failure the buttons and busy flag are restored so the user can try
                // again.
                btnSave.IsEnabled = true;
                btnDelete.IsEnabled = true;
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        // Delete
        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The two-button alert returns true only when OK is tapped; Cancel leaves the
                // record and the page as they are.
                if (await DisplayAlert("Confirm", "Delete Record", "OK", "Cancel"))
                {
                    IsBusy = true;
                    // Delete sends the page's Id; for a new record the button is hidden, so -1 is
                    // not sent from here.
                    await Controllers.Dispatch.DeleteDispatch(Id, App.webUser.CompanyID, App.webUser.ID);
                    App.RefreshSelf = true;
                    IsBusy = false;
                    await DisplayAlert("Success", "Deleted Record", "OK");
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // The buttons were not disabled for delete, so only the busy flag needs to be
                // reset.
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

    }
}
