/*
 * Handles the booking page's events: deleting a booking on the server, writing a saved booking to
 * the device calendar, keeping two pairs of start and end time pickers in step, showing marker
 * images once a list entry is picked, and reloading the page when it reappears. The handlers share
 * the page's schedule model, its cached lists and the static App.RefreshSelf flag. A successful
 * delete sets that flag before leaving the page, and OnAppearing clears it after rebuilding the
 * binding context. Time pickers work by index, and a default end index is the start index plus
 * DefaultScheduleDuration divided by ScheduleInterval.
 */
namespace DalneRia.Pages
{
    using DalneRia.Classes;
    using DalneRia.Controllers;
    using DalneRia.Models;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class Schedule : ContentPage
    {
        /// <summary>
        /// Deletes the booking on the server after confirmation. Only a positive numeric reply
        /// counts as success; zero or a negative code restores the lists and buttons and is shown
        /// through DisplayResult, and a failed call or a reply that is not a number restores the
        /// buttons and is shown as an error. postData never answers null.
        /// </summary>
        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            // offBlock stays false unless the condition below matches. cancellationId stays 0 when
            // no cancellation reason is selected.
            bool action, offBlock = false;
            long cancellationId = 0;
            int returnValueInt;
            string returnValueString;

            try
            {
                action = await DisplayAlert("Confirm", "Delete Record", "OK", "Cancel");
                if (action)
                {
                    if (IsValidDelete())
                    {
                        // The buttons are disabled before the server call so a second tap cannot
                        // start another delete while it runs. The non-positive and exception paths
                        // turn them back on; on success the page is popped instead.
                        btnSave.IsEnabled = false;
                        btnDispatch.IsEnabled = false;
                        btnDelete.IsEnabled = false;
                        schedule.IsBusy = true;

                        if (schedule.SelectedCancellation != null)
                        {
                            cancellationId = schedule.SelectedCancellation.ID;
                        }

                        // A type 5 booking whose scheduler and scheduled party are the same is
                        // sent as off-block. For example, ScheduleTypeID 5 with both party IDs 12
                        // gives offBlock true; party IDs 12 and 7 give false.
                        if (schedule.ScheduleTypeID == 5 &&
                            schedule.SchedulerPartyID == schedule.ScheduledPartyID)
                        {
                            offBlock = true;
                        }

                        // ScheduleID.Value throws InvalidOperationException when the model has no
                        // ID, and the catch below turns that into an error alert.
                        returnValueString = await Controllers.Schedule.DeleteSchedule2(
                            schedule.ScheduleID.Value,
                            offBlock,
                            cancellationId,
                            schedule.Notes,
                            schedule.WebUserID);

                        if (returnValueString != null)
                        {
                            // A reply outside the Int32 range throws OverflowException, which also
                            // ends in the catch.
                            returnValueInt = Convert.ToInt32(returnValueString);
                            if (returnValueInt > 0)
                            {

                                // The calendar event is removed only if the "synccalender"
                                // property exists, its text is exactly "true" (case-sensitive) and
                                // calendar access is granted. The event is found by ScheduleID
                                // cast to int.
                                if (Application.Current.Properties.ContainsKey("synccalender") &&
                                    Application.Current.Properties["synccalender"].ToString() == "true" &&
                                    DependencyService.Get<ISyncCalendar>().AccessGranted())
                                {
                                    DependencyService.Get<ISyncCalendar>().DeleteEvent((int)schedule.ScheduleID.Value);
                                }

                                schedule.IsBusy = false;
                                // OnAppearing reads this static flag, so a page that checks it
                                // reloads its data the next time it appears.
                                App.RefreshSelf = true;

                                // PopAsync is not awaited, so the success alert is raised while
                                // the navigation is still under way.
                                _ = Navigation.PopAsync();

                                await DisplayAlert("Success", "Deleted Record", "OK");
                            }
                            else
                            {
                                // Puts the page's cached lists back on the model before the
                                // buttons come back for another try.
                                schedule.ResourceList = resourceList;
                                schedule.PilotList = pilotList;
                                schedule.ScheduleFunctionList = scheduleFunctionList;
                                schedule.CancellationList = cancellationList;

                                btnSave.IsEnabled = true;
                                btnDispatch.IsEnabled = true;
                                btnDelete.IsEnabled = true;

                                // Only zero or negative codes reach here; DisplayResult turns the
                                // code into what the user sees.
                                DisplayResult(returnValueInt);

                                schedule.IsBusy = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                btnSave.IsEnabled = true;
                btnDispatch.IsEnabled = true;
                btnDelete.IsEnabled = true;
                schedule.IsBusy = false;
                // The alert is not awaited, so the handler returns while it is still on screen.
                _ = DisplayAlert("Error", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Builds an Activity from the model and the signed-in user's settings, then replaces the
        /// device calendar event keyed by schedule.ID cast to int.
        /// </summary>
        private void UpdateCalendar()
        {
            Activity activity = new Activity();

            activity.ID = schedule.ID;

            // Falls back to ID when ScheduleID is null or -1. For example, ScheduleID -1 with ID
            // 40 gives OriginalScheduleID 40; ScheduleID 25 gives 25.
            if (!schedule.ScheduleID.HasValue || schedule.ScheduleID == -1)
            {
                activity.OriginalScheduleID = schedule.ID;
            }
            else
            {
                activity.OriginalScheduleID = schedule.ScheduleID;
            }

            activity.GMTAdjustment = App.webUser.GMTAdjustment;
            activity.IsInstructor = App.webUser.Instructor;
            activity.ClientDescriptor = App.webUser.ClientDescriptor;
            activity.ResourceDescriptor = App.webUser.ResourceDescriptor;
            activity.InstructorDescriptor = App.webUser.InstructorDescriptor;
            activity.PilotName = schedule.SchedulerDescriptor;
            // A null StartDateTime switches both times to the second pair, so EndDateTime2 is used
            // even if EndDateTime has a value.
            if (schedule.StartDateTime == null)
            {
                activity.StartDateTime = schedule.StartDateTime2;
                activity.EndDateTime = schedule.EndDateTime2;
            }
            else
            {
                activity.StartDateTime = schedule.StartDateTime;
                activity.EndDateTime = schedule.EndDateTime;
            }

            // The aircraft, instructor and function fields stay unset on the activity when nothing
            // is selected in that list.
            if (schedule.SelectedResource != null)
            {
                activity.Make = schedule.SelectedResource.Make;
                activity.Model = schedule.SelectedResource.Model;
                activity.TailNumber = schedule.SelectedResource.TailNumber;
            }

            if (schedule.SelectedInstructor != null)
            {
                activity.InstructorName = schedule.SelectedInstructor.InstructorName;
            }

            if (schedule.SelectedScheduledFunction != null)
            {
                activity.ScheduleFunctionDescription = schedule.SelectedScheduledFunction.Description;
            }

            activity.Notes = schedule.Notes;
            // An edited booking's earlier event is replaced.
            DependencyService.Get<ISyncCalendar>().DeleteEvent((int)schedule.ID);
            DependencyService.Get<ISyncCalendar>().AddEvent(activity);
        }

        private void dpStartDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Each new start date overwrites the end date with the same day, including an end date
            // the user chose earlier.
            dpEndDate.Date = dpStartDate.Date;
        }

        private void ddlStartTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the start index into the second start picker only when an instructor is
            // selected and that picker is still empty. The assignment raises
            // ddlStartTime2_SelectedIndexChanged, which can then fill ddlEndTime2.
            if (schedule != null && ddlStartTime2.SelectedIndex == -1 && schedule.SelectedInstructor != null)
            {
                ddlStartTime2.SelectedIndex = ddlStartTime.SelectedIndex;
            }
            // Only an empty end picker is filled, so an end time the user already chose is not
            // moved when the start changes.
            if (ddlEndTime.SelectedIndex == -1)
            {
                // Uses integer division: a duration of 60 and an interval of 15 give 4, so start
                // index 8 sets end index 12. A duration of 50 gives 3. An interval of 0 throws
                // DivideByZeroException.
                int time = App.webUser.DefaultScheduleDuration / App.webUser.ScheduleInterval;
                ddlEndTime.SelectedIndex = ddlStartTime.SelectedIndex + time;
            }
        }

        private void ddlStartTime2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlEndTime2.SelectedIndex == -1)
            {
                int time = App.webUser.DefaultScheduleDuration / App.webUser.ScheduleInterval;
                ddlEndTime2.SelectedIndex = ddlStartTime2.SelectedIndex + time;
            }
        }

        private void ddlEndTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the end index into the second end picker only when an instructor is selected
            // and that picker is still empty.
            if (schedule != null && ddlEndTime2.SelectedIndex == -1 && schedule.SelectedInstructor != null)
            {
                ddlEndTime2.SelectedIndex = ddlEndTime.SelectedIndex;
            }
        }

        private void lstAircraft_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means the selection was cleared; the image is left as it was, not
            // hidden.
            if (lstAircraft.SelectedIndex == -1)
            {
                return;
            }

            imgAircraft.IsVisible = true;

            // If the first time pair is empty, it takes the second pair's indexes; if those are
            // also -1, both stay empty.
            if (ddlStartTime.SelectedIndex == -1)
            {
                ddlStartTime.SelectedIndex = ddlStartTime2.SelectedIndex;
                ddlEndTime.SelectedIndex = ddlEndTime2.SelectedIndex;
            }
        }

        private void lstInstructors_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstInstructors.SelectedIndex == -1)
            {
                return;
            }

            imgInstructor.IsVisible = true;

            // Fills the second time pair from the first pair when it is empty, the mirror of the
            // aircraft handler.
            if (ddlStartTime2.SelectedIndex == -1)
            {
                ddlStartTime2.SelectedIndex = ddlStartTime.SelectedIndex;
                ddlEndTime2.SelectedIndex = ddlEndTime.SelectedIndex;
            }
        }

        private void ddlScheduleType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlScheduleType.SelectedIndex == -1)
            {
                return;
            }

            imgScheduleType.IsVisible = true;
        }

        private void ddlCancellationReason_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlCancellationReason.SelectedIndex == -1)
            {
                return;
            }

            imgCancellationReason.IsVisible = true;
        }

        protected override void OnAppearing()
        {
            // Rebuilds the page only when the flag is set. A fresh model with IsBusy true replaces
            // the binding context, then LoadData is called for this page's id. The flag is cleared
            // afterward, so later appearances keep the current data until something sets it again.
            if (App.RefreshSelf)
            {
                BindingContext = new Models.Schedule
                {
                    IsBusy = true,
                };

                LoadData(id);

                App.RefreshSelf = false;
            }

            base.OnAppearing();
        }

    }
}
