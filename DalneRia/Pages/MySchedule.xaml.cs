/*
 * Shows one party's schedule entries in a list, with a pilot search for staff. Users at front-desk
 * level or with the schedule permission start with PartyID 0 and a search box: typing more than
 * two characters fetches matching pilots, and choosing one sets PartyID and loads that pilot's
 * schedule. Other users get their own PartyID, and their schedule loads at once. LoadData turns
 * the server's JSON rows into Activity items, folding rows that share a start and end time into
 * one entry. IsBusy is the shared guard: it is raised before each load and cleared afterwards, and
 * search and refresh both hold off while it is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalneRia.Controllers;
using DalneRia.Models;
using DalneRia.Classes;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MySchedule : ContentPage
    {
        /// <summary>
        /// Party whose schedule is loaded. 0 means no pilot has been chosen yet, and the
        /// constructor skips loading while it stays 0. It is also handed to the add pages as
        /// SchedulerPartyID.
        /// </summary>
        public int PartyID;
		public string PilotName;

        public MySchedule ()
		{
			try
			{
				InitializeComponent ();

                BindingContext = this;

                // Raised at once. The staff branch clears it again because nothing loads until a
                // pilot is picked. For other users it stays set until LoadData finishes.
                IsBusy = true;

                if (App.webUser.AppTypeID == (int)enumAppTypeID.eResource)
                {
                    lblPilot.Text = App.ClientDesc;
                }

                // The search and pilot-selection handlers are wired only in this branch, so other
                // users never see or use the search.
                if (App.webUser.IsFrontDeskOrAbove() || App.webUser.CheckPermission((int)enumPermissions.eSchedule))
                {
                    PartyID = 0;
                    GridPilot.IsVisible = true;
                    listActivitys.IsVisible = false;
                    IsBusy = false;
                    txtSearch.TextChanged += txtSearch_TextChanged;
                    this.listPilots.ItemSelected += listPilots_ItemSelected;
                }
                else
                {
                    PartyID = (int)App.webUser.PartyID;
                }

                // ItemTapped fires on every tap, even on a row that is already selected, so
                // tapping the same entry again reopens its editor.
                this.listActivitys.ItemTapped += listActivitys_ItemSelected;
                // LoadData is async void and is not awaited, so IsRefreshing is dropped straight
                // away. IsBusy carries the loading state from here on.
                this.listActivitys.RefreshCommand = new Command(() =>
                {
                    this.RefreshActivitys();
                    this.listActivitys.IsRefreshing = false;
                });
                if (PartyID > 0)
                {
                    LoadData();
                }
			}
			catch (Exception ex)
			{
				DisplayAlert ("Error", ex.Message, "OK");
			}
		}

        /// <summary>
        /// An empty box hides the schedule list. A search runs only when the text is longer than
        /// two characters, the schedule list is hidden and no load is in progress. For example,
        /// typing "Smi" (3 characters) searches. Once a pilot is picked, the schedule list is
        /// visible, so further edits do not search until the box is cleared.
        /// </summary>
        void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (this.txtSearch.Text.Length == 0)
            {
                if (this.listActivitys.IsVisible)
                {
                    this.listActivitys.IsVisible = false;
                }
            }
            if (this.txtSearch.Text.Length > 2)
            {
                if (!this.listActivitys.IsVisible)
                {
                    if (!IsBusy)
                    {
                        IsBusy = true;
                        GetPilotsBySearchString();
                    }
                }
            }
        }

        /// <summary>
        /// Hits the server only once the box holds more than two characters and nothing else is
        /// loading; IsBusy is cleared whatever the reply, so later keystrokes search again.
        /// </summary>
        public async void GetPilotsBySearchString()
        {
            try
            {
                // The box may have been emptied between the keystroke and this call running.
                // IsBusy must still be cleared here, or later searches would be blocked.
                if (this.txtSearch.Text.Length == 0)
                {
                    IsBusy = false;
                    return;
                }
                // The reply is treated as a JSON string whose "Table" array holds the matching
                // pilots.
                dynamic items = await Controllers.Pilot.GetPilotsBySearchString(this.txtSearch.Text, App.webUser.ID);
                if (items != null)
                {
                    RootObject root = JsonConvert.DeserializeObject<RootObject>(items);

                    this.listPilots.ItemsSource = root.pilots;
                    this.listPilots.IsVisible = true;
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                DisplayAlert ("Error", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Maps the reply's "Table" array onto a list of pilots.
        /// </summary>
        public class RootObject
        {
            [JsonProperty("Table")] public List<Models.Pilot> pilots { get; set; }
        }

		/// <summary>
		/// Fetches the rows for PartyID and builds one Activity per kept row. Rows whose Deleted is
		/// non-zero are skipped. Each kept row can absorb up to two following rows that have the
		/// same start and end and are not deleted. For example, with row A (type 1, 9:00–10:00,
		/// plane), row B (9:00–10:00, instructor) and row C (11:00–12:00), A takes B's instructor
		/// and becomes one entry, and the loop carries on at C.
		/// </summary>
		private async void LoadData()
		{
			try
			{
				dynamic items = await Controllers.Schedule.GetSchedules(PartyID.ToString(), App.webUser.ID);
				var activityList = new List<Activity> ();
				// On a null reply the list is left as it was and only IsBusy is cleared.
				if (items != null)
				{
					ActivityRootObject root = JsonConvert.DeserializeObject<ActivityRootObject>(items);

					// An empty reply shows a single placeholder row with only Make set to "No
					// Records"; its ID stays unset.
					if (root.activitys.Count > 0)
					{
						for (int i = 0; i < root.activitys.Count; i++)
						{
                            if (root.activitys[i].Deleted == 0)
                            {
                                Activity activity = new Activity();
                                activity.ID = root.activitys[i].ScheduleID;
                                activity.StartDateTime = root.activitys[i].StartDateTime;
                                activity.EndDateTime = root.activitys[i].EndDateTime;
                                activity.Make = root.activitys[i].Make;
                                activity.Model = root.activitys[i].Model;
                                activity.TailNumber = root.activitys[i].TailNumber;
                                activity.ScheduleTypeID = root.activitys[i].ScheduleTypeID;
                                // Charter users see the row's DisplayName in the instructor
                                // column; everyone else sees InstructorName.
                                if (App.webUser.AppTypeID == (int)enumAppTypeID.eCharter)
                                {
                                    activity.InstructorName = root.activitys[i].DisplayName;
                                }
                                else
                                {
                                    activity.InstructorName = root.activitys[i].InstructorName;
                                }

                                activity.ScheduleFunctionDescription = root.activitys[i].ScheduleFunctionDescription;
                                activity.Duration = root.activitys[i].Duration;

                                // For these type IDs the absorbed rows supply the instructor; for
                                // any other type they supply the aircraft. The start row's own
                                // values are overwritten by each absorbed row.
                                if (root.activitys[i].ScheduleTypeID == 1 || root.activitys[i].ScheduleTypeID == 3 || root.activitys[i].ScheduleTypeID == 8 || root.activitys[i].ScheduleTypeID == 13 || root.activitys[i].ScheduleTypeID == 14 || root.activitys[i].ScheduleTypeID == 4)
                                {
                                    // Bounds check before peeking at the next row.
                                    if ((i + 1) < root.activitys.Count)
                                    {
                                        if (activity.StartDateTime == root.activitys[(i + 1)].StartDateTime && activity.EndDateTime == root.activitys[(i + 1)].EndDateTime && root.activitys[(i + 1)].Deleted == 0)
                                        {
                                            // Moving i inside the for loop means the loop's own
                                            // i++ then steps past the absorbed row, so it is never
                                            // listed on its own.
                                            i = i + 1;
                                            activity.InstructorID = root.activitys[i].InstructorID;
                                            activity.InstructorName = root.activitys[i].InstructorName;
                                            // The partner's description is used only when the
                                            // first one is exactly an empty string; a null
                                            // description is kept.
                                            if (activity.ScheduleFunctionDescription == "")
                                            {
                                                activity.ScheduleFunctionDescription = root.activitys[i].ScheduleFunctionDescription;
                                            }
                                        }
                                        // This test runs after any advance above, so the row
                                        // right after the absorbed partner is the second one.
                                        if ((i + 1) < root.activitys.Count)
                                        {
                                            if (activity.StartDateTime == root.activitys[(i + 1)].StartDateTime && activity.EndDateTime == root.activitys[(i + 1)].EndDateTime && root.activitys[(i + 1)].Deleted == 0)
                                            {
                                                i = i + 1;
                                                activity.InstructorID = root.activitys[i].InstructorID;
                                                activity.InstructorName = root.activitys[i].InstructorName;
                                                if (activity.ScheduleFunctionDescription == "")
                                                {
                                                    activity.ScheduleFunctionDescription = root.activitys[i].ScheduleFunctionDescription;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Same two-step absorb as above, but the partner rows supply
                                    // plane ID, make, model and tail number.
                                    if ((i + 1) < root.activitys.Count)
                                    {
                                        if (activity.StartDateTime == root.activitys[(i + 1)].StartDateTime && activity.EndDateTime == root.activitys[(i + 1)].EndDateTime && root.activitys[(i + 1)].Deleted == 0)
                                        {
                                            i = i + 1;
                                            activity.PlaneID = root.activitys[i].PlaneID;
                                            activity.Make = root.activitys[i].Make;
                                            activity.Model = root.activitys[i].Model;
                                            activity.TailNumber = root.activitys[i].TailNumber;
                                            if (activity.ScheduleFunctionDescription == "")
                                            {
                                                activity.ScheduleFunctionDescription = root.activitys[i].ScheduleFunctionDescription;
                                            }
                                        }
                                        // Runs after any advance above, so this compares against
                                        // the row after the first absorbed partner.
                                        if ((i + 1) < root.activitys.Count)
                                        {
                                            if (activity.StartDateTime == root.activitys[(i + 1)].StartDateTime && activity.EndDateTime == root.activitys[(i + 1)].EndDateTime && root.activitys[(i + 1)].Deleted == 0)
                                            {
                                                i = i + 1;
                                                activity.PlaneID = root.activitys[i].PlaneID;
                                                activity.Make = root.activitys[i].Make;
                                                activity.Model = root.activitys[i].Model;
                                                activity.TailNumber = root.activitys[i].TailNumber;
                                                if (activity.ScheduleFunctionDescription == "")
                                                {
                                                    activity.ScheduleFunctionDescription = root.activitys[i].ScheduleFunctionDescription;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The icon is blanked only for a null tail number or a single
                                // space; any other value gets the aircraft icon.
                                if (activity.TailNumber == " " || activity.TailNumber == null)
                                {
                                    activity.ListIconAircraft = " ";
                                }
                                else
                                {
                                    activity.ListIconAircraft = "aircraft.png";
                                }

                                // The instructor icon follows the same rule: blank only for null
                                // or a single space.
                                if (activity.InstructorName == " " || activity.InstructorName == null)
                                {
                                    activity.ListIconInstructor = " ";
                                }
                                else
                                {
                                    activity.ListIconInstructor = "profile.png";
                                }

                                activityList.Add(activity);
                            }
                        }
					}
					else
					{
						Activity a = new Activity();
						a.Make = "No Records";
						activityList.Add(a);
					}

					// Each load replaces ItemsSource with a fresh list rather than updating the
					// old one.
					this.listActivitys.ItemsSource = activityList;
				}
				// IsBusy is cleared whatever the reply, so the spinner stops and a refresh can
				// load again.
				IsBusy = false;
			}
			catch (Exception ex) 
			{
				IsBusy = false;
				// Awaited here so the alert shows before the method returns, unlike the unawaited
				// alerts elsewhere on this page.
				await DisplayAlert ("Error", ex.Message, "OK");
			}
		}

		/// <summary>
		/// Charter users get ScheduleCharter and everyone else gets Schedule. Both are created with
		/// -1 where the edit path passes the tapped row's ID. After a pilot pick the search box
		/// holds "Last, First", and that text becomes SchedulerDescriptor.
		/// </summary>
		void addSchedule_Clicked(object sender, EventArgs args)
		{
			if (App.webUser.AppTypeID == (int)enumAppTypeID.eCharter)
			{
				var scheduleCharter = new ScheduleCharter (-1);
				scheduleCharter.Title = "Add Schedule";
				scheduleCharter.SchedulerPartyID = PartyID;
				// SurpressEvent is raised only around the descriptor assignment and lowered right
				// after, so it brackets that one setter.
				scheduleCharter.SurpressEvent = true;
				scheduleCharter.SchedulerDescriptor = this.txtSearch.Text;
				scheduleCharter.SurpressEvent = false;

				Navigation.PushAsync(scheduleCharter);				
			}
			else
			{
				var schedule = new Schedule(-1);
				schedule.Title = "Add Schedule";
				schedule.SchedulerPartyID = PartyID;
				schedule.SurpressEvent = true;
				schedule.SchedulerDescriptor = this.txtSearch.Text;
				schedule.SurpressEvent = false;

				Navigation.PushAsync(schedule);
			}
		}

        /// <summary>
        /// The order matters here. The schedule list is made visible before txtSearch.Text is set,
        /// so the TextChanged that assignment fires sees a visible list and does not start another
        /// search.
        /// </summary>
        private void listPilots_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = e.SelectedItem as Models.Pilot;
                if (item == null)
                    return;

                IsBusy = true;
                this.listPilots.IsVisible = false;
                this.listActivitys.IsVisible = true;

                txtSearch.Text = item.LastName + ", " + item.FirstName;

                // LoadData reads this field, so it must be set before the call.
                PartyID = Convert.ToInt32(item.PartyID);

                LoadData();
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

		/// <summary>
		/// Charter users can open any row. Others cannot open rows with ScheduleTypeID 7; a tap on
		/// one does nothing. Convert.ToInt32 turns a null ID, as on the "No Records" row, into 0.
		/// </summary>
		private void listActivitys_ItemSelected(object sender, ItemTappedEventArgs e)
		{
			var item = e.Item as Activity;
			if (item == null)
				return;

			if (App.webUser.AppTypeID == (int)enumAppTypeID.eCharter)
			{
				var scheduleCharter = new ScheduleCharter(Convert.ToInt32(item.ID));
				scheduleCharter.Title = "Edit Schedule";
				Navigation.PushAsync(scheduleCharter);				
			}
			else
			{
                if (item.ScheduleTypeID != 7)
                {
                    var schedule = new Schedule(Convert.ToInt32(item.ID));
                    schedule.Title = "Edit Schedule";
                    Navigation.PushAsync(schedule);
                }
			}
		}

        public void ListView_Dispatch(object sender, System.EventArgs e)
        {
        }

		/// <summary>
		/// Deleting from the list is allowed only when RequireCancelReason is 0; otherwise the user
		/// is sent to the detail page. A positive server result means success and is reused as the
		/// calendar event key. Zero or a negative code is shown through DisplayResult.
		/// </summary>
		public async void ListView_Delete(object sender, System.EventArgs e)
		{
		    if (App.webUser.RequireCancelReason == 0)
            {
                if (await DisplayAlert("Confirm", "Delete Record", "OK", "Cancel"))
                {
                    IsBusy = true;
                    try
                    {
                        // The context menu item's CommandParameter carries the row's Activity,
                        // whose nullable ID is read with .Value.
                        var activity = (Activity)((MenuItem)sender).CommandParameter;
                        var strResult = await Controllers.Schedule.DeleteSchedule(activity.ID.Value, false, App.webUser.ID);

                        if (strResult != null)
                        {
                            int intResult = Convert.ToInt32(strResult);
                            if (intResult > 0)
                            {
                                // Not awaited, so the calendar step and the success alert run
                                // while the reload is still in flight. LoadData clears IsBusy when
                                // it finishes.
                                LoadData();

                                // The device calendar entry is removed only when the platform
                                // service reports access granted.
                                if (DependencyService.Get<ISyncCalendar>().AccessGranted())
                                {
                                    DependencyService.Get<ISyncCalendar>().DeleteEvent(intResult);
                                }
                                await DisplayAlert("Success", "Deleted Record", "OK");
                            }
                            else
                            {
                                // DisplayResult is async void and is not awaited, so IsBusy drops
                                // before the alert is dismissed.
                                DisplayResult(intResult);
                                IsBusy = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The "No Records" row has no ID, and a failed call throws too.
                        IsBusy = false;
                        await DisplayAlert("Error", ex.Message, "OK");
                    }
                }
            }
            else
            {
                await DisplayAlert("Stop", "You need to select a Cancellation Reason from the detail page.", "OK");
            }
		}

		/// <summary>
		/// Turns a non-positive server result into a "Stop" alert. Codes without a case, such as 0,
		/// give an alert with empty text. -701 and -702 share one message, and so do -1000, -1100
		/// and -1200.
		/// </summary>
		private async void DisplayResult(int resultCode)
		{
			string desc = "";
			switch (resultCode)
			{
				case -200:
					desc = "You have exceeded the Max Number of Days in Advance to Schedule, please check and try again...";
					break;

				case -300:
					desc = "You are currently locked out from Scheduling.";
					break;

				case -301:
					desc = "This schedule is read only!.";
					break;

				case -400:
					desc = "You are past the Mimimum Cancellation Point.";
					break;

				case -500:
					desc = "Password in incorrect for this user, please check and try again...";
					break;

				case -600:
					desc = "This record has changed, you need to refresh your screen...";
					break;

                case -701:
                case -702:
                    desc = "You can not Delete this Instructor Reservation because it is linked to an Aircraft Reservation in which you are not checked out in the Aircraft.";
                    break;

				case -800:
					// For the resource app type, the message uses the user's own
					// InstructorDescriptor instead of the word Instructor.
					if (App.webUser.AppTypeID == (int)enumAppTypeID.eResource)
					{
					    desc = "You cannot schedule a(n) " + App.webUser.InstructorDescriptor + " this close to the actual start time, please check and try again...";
					}
					else
					{
						desc = "You cannot schedule an Instructor this close to the actual start time, please check and try again...";
					}
					break;

				case -900:
					// For the resource app type, the message uses the user's ResourceDescriptor
					// instead of the word aircraft.
					if (App.webUser.AppTypeID == (int)enumAppTypeID.eResource)
					{
					    desc = "You have exceeded the maximum number of hours this " + App.webUser.ResourceDescriptor + " can be scheduled, please check and try again...";
					}
					else
					{
						desc = "You have exceeded the maximum number of hours this aircraft can be scheduled, please check and try again...";
					}
					break;

				case -1000:
					desc = "The schedule has been locked down for the time you're scheduling, please check and try again...";
					break;

				case -1100:
					desc = "The schedule has been locked down for the time you're scheduling, please check and try again...";
					break;

				case -1200:
					desc = "The schedule has been locked down for the time you're scheduling, please check and try again...";
					break;

				case -1300:
					desc = "Your are not permitted to schedule your time off...";
					break;

				case -1400:
					desc = "You have exceeded the maximum number of reservations allowed...";
					break;

				case -1500:
                    // Staff get wording about the pilot; other users get wording addressed to
                    // themselves.
                    if (App.webUser.IsFrontDeskOrAbove())
                    {
                        desc = "Neither the Pilot nor Instructor is current or will be current in this Aircraft for the requested Schedule Time.";
                    }
                    else
                    {
                        desc = "You or the Instructor are NOT or WILL NOT be Current in this Aircraft for the time you are trying to schedule.";
                    }
					break;

				case -1600:
					desc = "You do not have proper access to schedule one or more of the selected resources.";
					break;
                    
                case -1700:
                    desc = "This pilot's status has been set to NO FLY.";
                    break;

                case -100:
                    desc = "There has been a scheduling conflict, please check and try again...";
                    break;

                default:
                    break;
			}

            await DisplayAlert("Stop", desc, "OK");
		}

		/// <summary>
		/// Skips the reload while another load or search holds IsBusy, so repeated pulls do not
		/// stack requests.
		/// </summary>
		private void RefreshActivitys()
		{
            if (IsBusy)
			{
				return;
			}

            IsBusy = true;
			LoadData ();
		}

        /// <summary>
        /// The page reloads on appearing only when the shared App.RefreshSelf flag is set. Clearing
        /// the flag afterwards means the next appearance does not reload unless the flag is set
        /// again. PartyID is used as it stands, even if it is still 0.
        /// </summary>
        protected override void OnAppearing()
        {
            if (App.RefreshSelf)
            {
                IsBusy = true;
                LoadData();
                App.RefreshSelf = false;
            }
            base.OnAppearing();
        }
    }
}
