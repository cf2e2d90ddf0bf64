/*
 * Loads one schedule record into the charter booking page and keeps its date, time and selection
 * pickers consistent as the user edits. LoadData fetches a JSON payload for the given Id and reads
 * schedules, dispatches and customers out of that same text. It then fills the first schedule with
 * defaults or passed-in values, filters the selectable functions by the user's rights, maps each
 * returned row onto a resource or instructor slot, and binds the result to the page. The picker
 * handlers copy times between the aircraft range and the instructor range and default an end slot,
 * so a partial choice in one range seeds the other.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalneRia.Models;
using DalneRia.Controllers;
#pragma warning disable IDE1006

namespace DalneRia.Pages
{
    public partial class ScheduleCharter : ContentPage
    {
        /// <summary>
        /// Id above zero means an existing booking and clears blnAddNew; for zero or less blnAddNew
        /// keeps whatever value it already had. Every page field it fills or filters (schedule,
        /// dispatch, scheduleFunctionList and the pickers) stays shared with the handlers below.
        /// </summary>
        private async void LoadData(int Id)
        {
            dynamic dynResult;
            bool blnEvent = false;
            try
            {
                // For a new booking both date pickers start at today's date before any passed-in
                // time can override them.
                if (Id > 0)
                    blnAddNew = false;
                else
                {
                    dpStartDate.Date = DateTime.Now;
                    dpEndDate.Date = DateTime.Now;
                }
                // The Id travels as a string together with the current web user's ID; a null
                // result leaves the page untouched.
                dynResult = await Controllers.Schedule.GetSchedule(Id.ToString(), App.webUser.ID);
                if (dynResult != null)
                {
                    // The same JSON text is deserialized three times, once per root type, so one
                    // response carries schedules, dispatches and customers side by side.
                    scheduleList = Newtonsoft.Json.JsonConvert.DeserializeObject<ScheduleRootObject>(dynResult);
                    dispatchList = Newtonsoft.Json.JsonConvert.DeserializeObject<DispatchRootObject>(dynResult);
                    customerList = Newtonsoft.Json.JsonConvert.DeserializeObject<CustomerRootObject>(dynResult);
                    if (scheduleList != null)
                    {
                        // The first schedule row becomes the record being edited; indexing [0]
                        // needs at least one row in the response. The remaining rows are only read
                        // later to fill resource and instructor slots.
                        schedule = scheduleList.schedules[0];
                        if (blnAddNew)
                        {
                            if (passedInTime != null)
                            {
                                // A passedInTime of ten characters or fewer is handled as a date
                                // only and just moves both date pickers. Anything longer is taken
                                // as a date and time: it becomes the start, and the end is start
                                // plus DefaultScheduleDuration minutes, so 60 turns a 9:00 start
                                // into a 10:00 end.
                                if (passedInTime.Length <= 10)
                                {
                                    dpStartDate.Date = Convert.ToDateTime(passedInTime);
                                    dpEndDate.Date = Convert.ToDateTime(passedInTime);
                                }
                                else
                                {
                                    schedule.StartDateTime = passedInTime;
                                    schedule.EndDateTime = Convert.ToDateTime(schedule.StartDateTime).AddMinutes(App.webUser.DefaultScheduleDuration).ToString();
                                }
                            }

                            // A passed-in party picks the row type: a pilot party gives type 9 and
                            // any other party gives type 8. The mapping loop below reads type 9 as
                            // an instructor row and type 8 as a resource row.
                            if (passedInPartyID != null)
                            {
                                schedule.ScheduledPartyID = passedInPartyID;
                                if (passedInPartyTypeID == (int)Classes.EnumPartyType.ePilot)
                                    schedule.ScheduleTypeID = 9;
                                else
                                    schedule.ScheduleTypeID = 8;
                            }
                        }
                        else
                        {
                            // When editing, the first dispatch is attached, and a customer is
                            // attached only when the customers list is present.
                            dispatch = dispatchList.dispatches[0];
                            schedule.Dispatch = dispatch;
                            if (customerList.customers != null)
                            {
                                schedule.Customer = customerList.customers[0];
                                // SurpressEvent is true only while the search text is set from
                                // code, and it is reset right afterwards.
                                SurpressEvent = true;
                                txtSearch.Text = schedule.Customer.DisplayName;
                                SurpressEvent = false;
                            }
                        }

                        // The current web user is stamped on the record on every load, whether it
                        // is new or existing.
                        schedule.WebUserID = App.webUser.ID;
                        if  (schedule.ScheduleTypeID == 7)
                            blnEvent = true;
                        // New bookings take the scheduler passed in by the opening page (0 if none)
                        // and start with zeroed duration, function, confirmation and status.
                        if (blnAddNew)
                        {
                            schedule.SchedulerPartyID = SchedulerPartyID;
                            schedule.EstDuration = 0;
                            schedule.ScheduleFunctionID = 0;
                            schedule.Confirmed = 0;
                            schedule.Status = 0;
                        }
                        // The shared lookup lists are hung on the schedule so bindings can reach
                        // them through BindingContext.
                        schedule.ResourceList = resourceList;
                        schedule.PilotList = pilotList;
                        // Types 4 and 6 force the function to -2 and -1 respectively, and both
                        // lock the function picker and customer search. Any other type keeps its
                        // stored function. An instructor cannot change a function whose
                        // InstructorsCanSchedule is 0.
                        if (schedule.ScheduleTypeID == 4)
                        {
                            schedule.ScheduleFunctionID = -2;
                            schedule.SelectedScheduledFunction = scheduleFunctionList.Find(x => x.ID == schedule.ScheduleFunctionID);
                            ddlScheduleType.IsEnabled = false;
                            txtSearch.IsEnabled = false;
                        }
                        else if (schedule.ScheduleTypeID == 6)
                        {
                            schedule.ScheduleFunctionID = -1;
                            schedule.SelectedScheduledFunction = scheduleFunctionList.Find(x => x.ID == schedule.ScheduleFunctionID);
                            ddlScheduleType.IsEnabled = false;
                            txtSearch.IsEnabled = false;
                        }
                        else
                        {
                            schedule.SelectedScheduledFunction = scheduleFunctionList.Find(x => x.ID == schedule.ScheduleFunctionID);
                            if (blnIsInstructor)
                            {
                                if (schedule.SelectedScheduledFunction != null && schedule.SelectedScheduledFunction.InstructorsCanSchedule == 0)
                                    ddlScheduleType.IsEnabled = false;
                            }
                        }
                        // The filter runs only when the picker is still enabled and the list is
                        // non-empty, because the do-while reads index 0 before it tests the count.
                        // Front desk users or above keep every entry, instructors keep entries
                        // with InstructorsCanSchedule set, and other users keep entries with
                        // UsersCanSchedule set. i advances only when an entry is kept, because
                        // RemoveAt shifts the next entry into slot i. For a non-instructor, [A:0,
                        // B:1, C:0] drops A, keeps B at i=0, then drops C and stops at count 1.
                        // The removal changes the page's own scheduleFunctionList.
                        if ((ddlScheduleType.IsEnabled) && (scheduleFunctionList.Count > 0))
                        {
                            int i = 0;
                            do
                            {
                                if (App.webUser.IsFrontDeskOrAbove())
                                    i++;
                                else
                                {
                                    if (blnIsInstructor)
                                    {
                                        if (scheduleFunctionList[i].InstructorsCanSchedule == 0)
                                            scheduleFunctionList.RemoveAt(i);
                                        else
                                            i++;

                                    }
                                    else
                                    {
                                        if (scheduleFunctionList[i].UsersCanSchedule == 0)
                                            scheduleFunctionList.RemoveAt(i);
                                        else
                                            i++;
                                    }
                                }
                            } while (i < scheduleFunctionList.Count);
                        }
                        schedule.ScheduleFunctionList = scheduleFunctionList;
                        schedule.CancellationList = cancellationList;
                        // Each row's ScheduleTypeID decides which slot gets its party. Types 1, 3,
                        // 4 and 8 fill SelectedResource. Types 2, 5 and 9 fill SelectedInstructor
                        // and copy that row's times into the second range, and type 10 fills
                        // SelectedInstructor2 the same way. Type 6 fills the instructor but takes
                        // the times from the main schedule. Null or unknown types try both lists.
                        // A later row of the same kind overwrites an earlier one, and a PartyID
                        // without a match leaves the slot null.
                        foreach (var row in scheduleList.schedules)
                        {
                            if (row.ScheduleTypeID != null)
                            {
                                switch (row.ScheduleTypeID)
                                {
                                    case 1:
                                        schedule.SelectedResource = schedule.ResourceList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                        break;
                                    case 8:
                                        schedule.SelectedResource = schedule.ResourceList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                        break;
                                    case 3:
                                        schedule.SelectedResource = schedule.ResourceList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                        break;
                                    case 4:
                                        schedule.SelectedResource = schedule.ResourceList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                        break;
                                    case 2:
                                        schedule.SelectedInstructor = schedule.PilotList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                        schedule.StartDateTime2 = row.StartDateTime;
                                        schedule.EndDateTime2 = row.EndDateTime;
                                        break;
                                    case 9:
                                        schedule.SelectedInstructor = schedule.PilotList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                        schedule.StartDateTime2 = row.StartDateTime;
                                        schedule.EndDateTime2 = row.EndDateTime;
                                        break;
                                    case 10:
                                        schedule.SelectedInstructor2 = schedule.PilotList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                        schedule.StartDateTime2 = row.StartDateTime;
                                        schedule.EndDateTime2 = row.EndDateTime;
                                        break;
                                    case 5:
                                        schedule.SelectedInstructor = schedule.PilotList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                        schedule.StartDateTime2 = row.StartDateTime;
                                        schedule.EndDateTime2 = row.EndDateTime;
                                        break;
                                    case 6:
                                        schedule.SelectedInstructor = schedule.PilotList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                        schedule.StartDateTime2 = schedule.StartDateTime;
                                        schedule.EndDateTime2 = schedule.EndDateTime;
                                        break;
                                    default:
                                        schedule.SelectedResource = schedule.ResourceList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                        schedule.SelectedInstructor = schedule.PilotList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                        break;
                                }
                            }
                            else
                            {
                                schedule.SelectedResource = schedule.ResourceList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                schedule.SelectedInstructor = schedule.PilotList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                            }
                        }
                        // The cancellation is matched by ID, and no match leaves
                        // SelectedCancellation null.
                        schedule.SelectedCancellation = schedule.CancellationList.Find(x => x.ID == schedule.CancellationID);
                        if (schedule.ScheduleTypeID == 7)
                        {
                            blnEvent = true;
                        }
                        // Type 7 was already flagged above; an event booking relabels the
                        // scheduler descriptor.
                        if (blnEvent)
                            schedule.SchedulerDescriptor = "Class/Event";
                        // One pilot list feeds both pilot pickers, so both offer the same people.
                        lstAircraft.ItemsSource = resourceList;
                        lstPilot1.ItemsSource = pilotList;
                        lstPilot2.ItemsSource = pilotList;
                        ddlScheduleType.ItemsSource = scheduleFunctionList;
                        ddlCancellationReason.ItemsSource = cancellationList;

                        // Aircraft times are set only when a resource was found; otherwise both
                        // time pickers are cleared to -1 and the check image is hidden. The
                        // instructor range below follows the same rule.
                        if (schedule.SelectedResource != null)
                        {
                            ddlStartTime.SelectedItem = schedule.StartTime;
                            ddlEndTime.SelectedItem = schedule.EndTime;
                            imgAircraft.IsVisible = true;
                        }
                        else
                        {
                            ddlStartTime.SelectedIndex = -1;
                            ddlEndTime.SelectedIndex = -1;
                            imgAircraft.IsVisible = false;
                        }
                        if (schedule.SelectedInstructor != null)
                        {
                            ddlStartTime2.SelectedItem = schedule.StartTime2;
                            ddlEndTime2.SelectedItem = schedule.EndTime2;
                            imgPilot1.IsVisible = true;
                        }
                        else
                        {
                            ddlStartTime2.SelectedIndex = -1;
                            ddlEndTime2.SelectedIndex = -1;
                            imgPilot1.IsVisible = false;
                        }

                        // Each check image shows only when its matching selection exists.
                        if (schedule.SelectedInstructor2 != null)
                            imgPilot2.IsVisible = true;
                        else
                            imgPilot2.IsVisible = false;

                        if (schedule.SelectedScheduledFunction != null)
                            imgScheduleType.IsVisible = true;
                        else
                            imgScheduleType.IsVisible = false;

                        if (schedule.SelectedCancellation != null)
                            imgCancellationReason.IsVisible = true;
                        else
                            imgCancellationReason.IsVisible = false;

                        // SecureForm runs before IsBusy is cleared, and BindingContext is assigned
                        // last so bindings see the fully populated schedule.
                        SecureForm();
                        schedule.IsBusy = false;
                        BindingContext = schedule;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the load, including an empty schedules list, is shown as an
                // alert with its message.
                DisplayAlert("Error", ex.Message, "OK");
        }
        }

        /// <summary>
        /// This keeps the end date on or after the start date by pulling the end forward to match
        /// the start.
        /// </summary>
        private void dpStartDate_DateSelected(object sender, EventArgs e)
        {
            if (dpEndDate.Date < dpStartDate.Date)
            {
                dpEndDate.Date = dpStartDate.Date;
            }
        }

        /// <summary>
        /// Picking an aircraft start copies it to the instructor start when an instructor is
        /// selected and no instructor start is set yet. An unset end is placed
        /// DefaultScheduleDuration / ScheduleInterval slots later: 90 / 30 = 3, so start index 4
        /// gives end index 7. Integer division rounds down, so 45 / 30 gives 1, and a
        /// ScheduleInterval of 0 throws.
        /// </summary>
        private void ddlStartTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlStartTime2.SelectedIndex == -1)
            {
                if (schedule.SelectedInstructor != null)
                    ddlStartTime2.SelectedIndex = ddlStartTime.SelectedIndex;
            }

            if (ddlEndTime.SelectedIndex == -1)
            {
                int EndIdx = App.webUser.DefaultScheduleDuration / App.webUser.ScheduleInterval;
                ddlEndTime.SelectedIndex = ddlStartTime.SelectedIndex + EndIdx;
            }
        }
        /// <summary>
        /// This applies the same default end offset to the instructor range; here nothing is copied
        /// back to the aircraft range.
        /// </summary>
        private void ddlStartTime2_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (ddlEndTime2.SelectedIndex == -1)
            {
                int EndIdx = App.webUser.DefaultScheduleDuration / App.webUser.ScheduleInterval;
                ddlEndTime2.SelectedIndex = ddlStartTime2.SelectedIndex + EndIdx;
            }
        }

        /// <summary>
        /// Picking an aircraft end copies it to the instructor end only when an instructor is
        /// selected and no instructor end is set yet.
        /// </summary>
        private void ddlEndTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlEndTime2.SelectedIndex == -1)
            {
                if (schedule.SelectedInstructor != null)
                    ddlEndTime2.SelectedIndex = ddlEndTime.SelectedIndex;
            }
        }

        /// <summary>
        /// A cleared selection (index -1) returns at once. Otherwise the check image is shown, and
        /// an aircraft with no times yet takes both times from the instructor range.
        /// </summary>
        private void lstAircraft_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstAircraft.SelectedIndex == -1)
                return;
            imgAircraft.IsVisible = true;
            if (ddlStartTime.SelectedIndex == -1)
            {
                ddlStartTime.SelectedIndex = ddlStartTime2.SelectedIndex;
                ddlEndTime.SelectedIndex = ddlEndTime2.SelectedIndex;
            }
        }

        /// <summary>
        /// The first pilot mirrors the aircraft handler: with no instructor start set, it takes
        /// both times from the aircraft range.
        /// </summary>
        private void lstPilot1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstPilot1.SelectedIndex == -1)
                return;
            imgPilot1.IsVisible = true;
            if (ddlStartTime2.SelectedIndex == -1)
            {
                ddlStartTime2.SelectedIndex = ddlStartTime.SelectedIndex;
                ddlEndTime2.SelectedIndex = ddlEndTime.SelectedIndex;
            }
        }

        /// <summary>
        /// The second pilot shares the instructor range with the first, so it seeds the same two
        /// pickers.
        /// </summary>
        private void lstPilot2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstPilot2.SelectedIndex == -1)
                return;
            imgPilot2.IsVisible = true;
            if (ddlStartTime2.SelectedIndex == -1)
            {
                ddlStartTime2.SelectedIndex = ddlStartTime.SelectedIndex;
                ddlEndTime2.SelectedIndex = ddlEndTime.SelectedIndex;
            }
        }

        /// <summary>
        /// Only a real selection shows the check image; clearing the picker leaves the image as it
        /// was.
        /// </summary>
        private void ddlScheduleType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlScheduleType.SelectedIndex == -1)
                return;
            imgScheduleType.IsVisible = true;
        }

        /// <summary>
        /// As with the function picker, the image is shown only when a cancellation reason is
        /// chosen and is not hidden again here.
        /// </summary>
        private void ddlCancellationReason_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlCancellationReason.SelectedIndex == -1)
                return;
            imgCancellationReason.IsVisible = true;
        }
}
}
