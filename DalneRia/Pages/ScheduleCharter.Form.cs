/*
 * Builds and checks the charter scheduling form on a partial page class. LoadForm fills one shared
 * list of time strings for the four time pickers and copies the app's cached resource, pilot and
 * schedule function lists into page fields. SecureForm then prunes those copies by the user's
 * access level when adding a new schedule, and hides the dispatch button for users who may not
 * dispatch. Because the lists are copies, that pruning leaves the app's cached lists untouched.
 * IsValid checks the schedule against role, function, time and settings rules, and adds one error
 * label to lblMessage for each failed rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalneRia.Models;
using DalneRia.Classes;

namespace DalneRia.Pages
{
    public partial class ScheduleCharter : ContentPage
    {
        /// <summary>
        /// Runs every rule rather than stopping at the first failure, so the user sees all errors
        /// at once. Returns true only if no rule failed; any exception is reported and counts as
        /// invalid.
        /// </summary>
        private bool IsValid()
        {
            // The default descriptors below fill the error messages unless the app type supplies
            // its own wording.
            bool bIsValid = true;
            bool bHasTimeErrors = false;
            string InstructorDescriptor = "Instructor";
            string ResourceDescriptor = "Aircraft";
            string ClientDescriptor = "Pilot";
            string AorAn = "a(n)";

            try
            {
                // Old messages are cleared before the heading is added, so repeated saves do not
                // pile up labels. The heading is added even when the form turns out valid, but
                // lblMessage is only made visible when something fails.
                lblMessage.Children.Clear();
                lblMessage.Children.Add(new Label { Text = "Please Correct the Following Errors:", Style = (Style)Application.Current.Resources["labelError"] });

                // Use different descriptors if a charter
                if (App.webUser.AppTypeID == (int)enumAppTypeID.eResource)
                {
                    // In the resource app type, the user's configured names replace the default
                    // words in every message built below.
                    InstructorDescriptor = App.webUser.InstructorDescriptor;
                    ResourceDescriptor = App.webUser.ResourceDescriptor;
                    ClientDescriptor = App.webUser.ClientDescriptor;
                    AorAn = "a(n)";
                }

                // If the logged in user has made this a blocked schedule for themselves, they must choose a type
                if (schedule.SchedulerPartyID == 0)
                {
                    // For the logged-in user's own blocked schedule, only a selected function with
                    // ID -2 passes. A null function or any other ID, for example -1, adds the
                    // error.
                    if (schedule.SelectedScheduledFunction == null || schedule.SelectedScheduledFunction.ID != -2)
                    {
                        lblMessage.Children.Add(new Label { Text = "You must Select the Scheduling " + ClientDescriptor, Style = (Style)Application.Current.Resources["labelError"] });
                        bIsValid = false;
                        bHasTimeErrors = true;
                    }
                }

                ///////////////////////////////////
                // Validation specific to Charter
                ///////////////////////////////////
                if (schedule.SelectedScheduledFunction != null)
                {
                    // Users Cannot Book Another Party on a Maintenance Period (Users with a SchedulerPartyID of 0 Already Handled)
                    if (schedule.SchedulerPartyID != 0)
                        if (schedule.SchedulerPartyID != schedule.ScheduledPartyID)
                            if (schedule.SelectedScheduledFunction.ID == -2)
                            {
                                // Reached only when the scheduler is a real party booking someone
                                // other than themselves. The -2 maintenance function is then
                                // rejected.
                                lblMessage.Children.Add(new Label { Text = "You can not Schedule a " + ClientDescriptor + " with Maintenance Scheduling.", Style = (Style)Application.Current.Resources["labelError"] });
                                bIsValid = false;
                                bHasTimeErrors = true;
                            }

                    // Users cannot put an instructor on a maintenance period.
                    if (schedule.SelectedInstructor != null)
                        if (schedule.SelectedScheduledFunction.ID == -2)
                        {
                            // An instructor on a -2 function is rejected whoever the scheduler is.
                            lblMessage.Children.Add(new Label { Text = "You can not Schedule a " + InstructorDescriptor + " with Maintenance Scheduling.", Style = (Style)Application.Current.Resources["labelError"] });
                            bIsValid = false;
                            bHasTimeErrors = true;
                        }

                    // Staff meetings cannot be scheduled from the mobile app
                    if (schedule.SelectedScheduledFunction.ID == -1)
                    {
                        // Function ID -1 is always rejected here, regardless of who is scheduling.
                        lblMessage.Children.Add(new Label { Text = "You can not Schedule Staff Meetings with the Mobile App.", Style = (Style)Application.Current.Resources["labelError"] });
                        bIsValid = false;
                        bHasTimeErrors = true;
                    }
                }

                if (schedule.SelectedInstructor != null)
                {
                    // SelectedIndex -1 means the picker has no choice, so the instructor times are
                    // checked only once both pickers have a value.
                    if (ddlStartTime2.SelectedIndex == -1 || ddlEndTime2.SelectedIndex == -1)
                    {
                        lblMessage.Children.Add(new Label { Text = "You must enter Instructor Start and End Times", Style = (Style)Application.Current.Resources["labelError"] });
                        bIsValid = false;
                        if (!bHasTimeErrors)
                            bHasTimeErrors = true;
                    }
                    else
                    {
                        // If the stored value cannot be converted, the exception goes to the catch
                        // block, which shows it and returns false.
                        DateTime StartDateTime = Convert.ToDateTime(schedule.StartDateTime2);
                        DateTime EndDateTime = Convert.ToDateTime(schedule.EndDateTime2);

                        // Only a start strictly after the end fails; equal start and end times,
                        // such as 9:00AM to 9:00AM, pass this check.
                        if (StartDateTime > EndDateTime)
                        {
                            lblMessage.Children.Add(new Label { Text = "Instructcor End Date Time must come after Start Date Time.", Style = (Style)Application.Current.Resources["labelError"] });
                            bIsValid = false;
                            if (!bHasTimeErrors)
                                bHasTimeErrors = true;                        
                        }
                    }
                }

                if (schedule.SelectedResource != null)
                {
                    // Same check as for the instructor, but against the resource pickers and the
                    // first pair of schedule times.
                    if (ddlStartTime.SelectedIndex == -1 || ddlEndTime.SelectedIndex == -1)
                    {
                        lblMessage.Children.Add(new Label { Text = "You must enter Aircraft Start and End Times", Style = (Style)Application.Current.Resources["labelError"] });
                        bIsValid = false;
                        if (!bHasTimeErrors)
                            bHasTimeErrors = true;
                    }
                    else
                    {
                        DateTime StartDateTime = Convert.ToDateTime(schedule.StartDateTime);
                        DateTime EndDateTime = Convert.ToDateTime(schedule.EndDateTime);

                        if (StartDateTime > EndDateTime)
                        {
                            lblMessage.Children.Add(new Label { Text = "Aircraft End Date Time must come after Start Date Time.", Style = (Style)Application.Current.Resources["labelError"] });
                            bIsValid = false;
                            if (!bHasTimeErrors)
                                bHasTimeErrors = true;
                        }
                    }
                }

                ///////////////////////////////////
                // Validation specific to Charter
                ///////////////////////////////////
                if (App.webUser.Instructor == 1)
                {
                    // An instructor user must pick at least one of a resource or an instructor.
                    // The pilot and resource list rules in the else branch do not apply to them.
                    if (schedule.SelectedResource == null && schedule.SelectedInstructor == null)
                    {
                        lblMessage.Children.Add(new Label { Text = "You must Schedule " + AorAn + " " + ResourceDescriptor + " or " + AorAn + " " + InstructorDescriptor, Style = (Style)Application.Current.Resources["labelError"] });
                        bIsValid = false;
                        if (!bHasTimeErrors)
                            bHasTimeErrors = true;
                    }
                }
                else
                {
                    // When both lists have entries, the branch is chosen by what is selected:
                    // first a resource, then an instructor, then neither.
                    if (schedule.ResourceList.Count > 0 && schedule.PilotList.Count > 0)
                    {
                        if (schedule.SelectedResource != null)
                        {
                            // A resource booked for the user's own slot (scheduler 0) without an
                            // instructor fails unless the function is -2.
                            if (schedule.SchedulerPartyID == 0 && schedule.SelectedInstructor == null && (schedule.SelectedScheduledFunction == null || schedule.SelectedScheduledFunction.ID != -2))
                            {
                                lblMessage.Children.Add(new Label { Text = "You must Schedule " + AorAn + " " + ResourceDescriptor + " with either " + AorAn + " " + ClientDescriptor + " or " + InstructorDescriptor, Style = (Style)Application.Current.Resources["labelError"] });
                                bIsValid = false;
                                if (!bHasTimeErrors)
                                    bHasTimeErrors = true;
                            }
                        }
                        else if (schedule.SelectedInstructor != null)
                        {
                            // An instructor booked for the user's own slot without a resource
                            // fails unless the function is -1.
                            if (schedule.SchedulerPartyID == 0 && schedule.SelectedResource == null && (schedule.SelectedScheduledFunction == null || schedule.SelectedScheduledFunction.ID != -1))
                            {
                                lblMessage.Children.Add(new Label { Text = "You must Schedule " + AorAn + " " + InstructorDescriptor + " with either " + AorAn + " " + ClientDescriptor + " or " + ResourceDescriptor, Style = (Style)Application.Current.Resources["labelError"] });
                                bIsValid = false;
                                if (!bHasTimeErrors)
                                    bHasTimeErrors = true;
                            }
                        }
                        else
                        {
                            // With neither a resource nor an instructor selected, only a real
                            // scheduler party (non-zero) fails here. A scheduler of 0 already
                            // failed the function check above unless the function was -2.
                            if (schedule.SchedulerPartyID != 0 && schedule.SelectedInstructor == null && schedule.SelectedResource == null)
                            {
                                lblMessage.Children.Add(new Label { Text = "You must Schedule " + AorAn + " " + ClientDescriptor + " with either " + AorAn + " " + InstructorDescriptor + " or " + ResourceDescriptor, Style = (Style)Application.Current.Resources["labelError"] });
                                bIsValid = false;
                                if (!bHasTimeErrors)
                                    bHasTimeErrors = true;
                            }
                        }
                    }
                    else if (schedule.PilotList.Count > 0)
                    {
                        // Reached when there are no resources but there are pilots. A missing
                        // instructor, or a scheduler of 0, fails unless ScheduleTypeID is -2.
                        if (schedule.SelectedInstructor == null || schedule.SchedulerPartyID == 0)
                        {
                            if (schedule.ScheduleTypeID != -2)
                            {
                                lblMessage.Children.Add(new Label { Text = "You must Schedule " + AorAn + " " + InstructorDescriptor + " with " + AorAn + " " + ClientDescriptor, Style = (Style)Application.Current.Resources["labelError"] });
                                bIsValid = false;
                                if (!bHasTimeErrors)
                                    bHasTimeErrors = true;
                            }
                        }
                    }
                    else
                    {
                        // Reached whenever the pilot list is empty. A missing resource, or a
                        // scheduler of 0, fails unless ScheduleTypeID is 4.
                        if (schedule.SelectedResource == null || schedule.SchedulerPartyID == 0)
                        {
                            if (schedule.ScheduleTypeID != 4)
                            {
                                lblMessage.Children.Add(new Label { Text = "You must Schedule " + AorAn + " " + ResourceDescriptor + " with " + AorAn + " " + ClientDescriptor, Style = (Style)Application.Current.Resources["labelError"] });
                                bIsValid = false;
                                if (!bHasTimeErrors)
                                    bHasTimeErrors = true;
                            }
                        }
                    }
                }


                // Estimated hours are required only for schedule types -2, 1 and 3. For example,
                // type 2 with EstDuration 0 still passes.
                if (App.webUser.RequireEstHours == 1)
                {
                    if (schedule.EstDuration == 0)
                        if (schedule.ScheduleTypeID == -2 || schedule.ScheduleTypeID == 1 || schedule.ScheduleTypeID == 3)
                        {
                            lblMessage.Children.Add(new Label { Text = "You must enter in Estimated Flight Hours", Style = (Style)Application.Current.Resources["labelError"] });
                            bIsValid = false;
                            if (!bHasTimeErrors)
                                bHasTimeErrors = true;
                        }
                }

                // When the user's settings require it, a schedule function must be selected. Which
                // function it is does not matter here.
                if (App.webUser.RequireScheduleFunctionID == 1)
                {
                    if (schedule.SelectedScheduledFunction == null)
                    {
                        lblMessage.Children.Add(new Label { Text = "You must enter Schedule Type", Style = (Style)Application.Current.Resources["labelError"] });
                        bIsValid = false;
                        if (!bHasTimeErrors)
                            bHasTimeErrors = true;
                    }
                }

                // lblMessage is only shown here and never hidden in this method, so hiding it is
                // left to the caller.
                if (!bIsValid)
                    lblMessage.IsVisible = true;

                return bIsValid;
            }
            catch (Exception ex)
            {
                // DisplayAlert returns a task that is not awaited, so the method returns false
                // while the alert is still showing.
                DisplayAlert("Error", ex.Message, "OK");
                return false;
            }
        }

        /// <summary>
        /// Called after the lists are loaded. When adding a new schedule, it trims the resource,
        /// pilot and function lists to what this user may book, then decides whether the dispatch
        /// button stays visible.
        /// </summary>
        private void SecureForm()
        {
            // The user's rank becomes an access level: front desk or above first, then
            // instructors, then everyone else.
            enumScheduleAccessType scheduleAccessType;

            if (App.webUser.IsFrontDeskOrAbove())
                scheduleAccessType = enumScheduleAccessType.eAdminsOnly;
            else if (App.webUser.Instructor == 1)
                scheduleAccessType = enumScheduleAccessType.eAdminsInsturctors;
            else
                scheduleAccessType = enumScheduleAccessType.eAll;

            // Convert.ToBoolean on a number gives true for any non-zero value.
            blnIsInstructor = Convert.ToBoolean(App.webUser.Instructor);

            // Only new schedules are filtered; an existing schedule keeps its full lists so its
            // current selections can still be shown.
            if (blnAddNew)
            {
                if (!App.webUser.IsFrontDeskOrAbove())
                {
                    int I = 0;
                    if (resourceList.Count > 0)
                    {
                        do
                        {
                            // An item is removed when its ScheduleAccessTypeID is greater than the
                            // number of the user's access level.
                            if ((int)scheduleAccessType < resourceList[I].ScheduleAccessTypeID)
                                resourceList.RemoveAt(I);
                            else
                                I = I + 1;
                        } while (I < resourceList.Count);
                    }

                    // Each do-while sits inside a Count check because its body runs once before
                    // the condition is tested, and indexing an empty list would throw.
                    if (pilotList.Count > 0)
                    {
                        I = 0;
                        do
                        {
                            if ((int)scheduleAccessType < pilotList[I].ScheduleAccessTypeID)
                                pilotList.RemoveAt(I);
                            else
                                I = I + 1;
                        } while (I < pilotList.Count);
                    }

                    if (scheduleFunctionList.Count > 0)
                    {
                        I = 0;
                        do
                        {
                            // Instructors keep functions marked InstructorsCanSchedule, and other
                            // users keep functions marked UsersCanSchedule. A flag of 0 removes
                            // the function.
                            if (blnIsInstructor)
                            {
                                if (scheduleFunctionList[I].InstructorsCanSchedule == 0)
                                    scheduleFunctionList.RemoveAt(I);
                                else
                                    I = I + 1;
                            }
                            else
                            {
                                if (scheduleFunctionList[I].UsersCanSchedule == 0)
                                    scheduleFunctionList.RemoveAt(I);
                                else
                                    I = I + 1;
                            }
                        } while (I < scheduleFunctionList.Count);
                    }

                }
            }

            // With Dispatch set to 0 the button is always hidden. Otherwise it is hidden only for
            // a user below front desk, without UsersCanDispatch set to 1 and without the eDispatch
            // permission. This method never sets the button back to visible.
            if (App.webUser.Dispatch == 0)
                btnDispatch.IsVisible = false;
            else
            {
                if (!App.webUser.IsFrontDeskOrAbove() && App.webUser.UsersCanDispatch != 1)
                    if (!App.webUser.CheckPermission((int)enumPermissions.eDispatch))
                    {
                        btnDispatch.IsVisible = false;
                    }
            }
        }

        /// <summary>
        /// Turns off saving and deleting together, so the form can be shown without being changed.
        /// </summary>
        private void DisableControls()
        {
            btnSave.IsEnabled = false;
            btnDelete.IsEnabled = false;
        }

        /// <summary>
        /// Builds the time choices from the user's schedule settings, then copies the cached party
        /// lists. Errors are shown in an alert and leave the form partly loaded.
        /// </summary>
        private void LoadForm()
        {
            int PartyTypeID = App.webUser.PartyTypeID;
            int ScheduleInterval = App.webUser.ScheduleInterval;
            int DefaultScheduleDuration = App.webUser.DefaultScheduleDuration;
            int BeginScheduleType = App.webUser.BeginScheduleType;
            int Minutes;

            DateTime BeginTime;
            int NumEntries;
            string Time;

            // When the user schedules on the half hour, every generated time is shifted by 30
            // minutes.
            if (App.webUser.ScheduleOnHalfHour == 1)
                Minutes = 30;
            else
                Minutes = 0;

            try
            {
                switch (BeginScheduleType)
                {
                    // Full
                    case 0: BeginTime = Convert.ToDateTime("1/1/2000 12:00 AM");
                        // Integer division sets the entry count. An interval of 15 gives 96 times,
                        // 12:00AM through 11:45PM, or 12:30AM through 12:15AM with the half-hour
                        // shift. An interval of 0 throws DivideByZeroException, which the catch
                        // reports.
                        NumEntries = 1440 / ScheduleInterval;
                        for (int I = 0; I <= NumEntries - 1; I++)
                        {
                            // Only the time of day is formatted, as in "1:30PM", so the fixed date
                            // and any wrap past midnight do not show.
                            Time = BeginTime.AddMinutes(ScheduleInterval * I + Minutes).ToString("h:mmtt");
                            listTimes.Add(Time);
                        }
                        break;
                    // Night Start
                    case 1: BeginTime = Convert.ToDateTime("1/1/2000 12:00 AM");
                        // Gives 12 entries two hours apart, 12:00AM through 10:00PM, plus the
                        // half-hour shift if it is set.
                        for (int I = 0; I <= 11; I++)
                        {
                            Time = BeginTime.AddMinutes(120 * I + Minutes).ToString("h:mmtt");
                            listTimes.Add(Time);
                        }
                        break;
                    // Day Start
                    case 2: BeginTime = Convert.ToDateTime("1/1/2000 12:00 AM");
                        // Produces the same 12 two-hourly times as case 1. Any other
                        // BeginScheduleType adds no times at all.
                        for (int I = 0; I <= 11; I++)
                        {
                            Time = BeginTime.AddMinutes(120 * I + Minutes).ToString("h:mmtt");
                            listTimes.Add(Time);
                        }
                        break;
                }

                // All four pickers share the same list instance, so a change to listTimes affects
                // every picker.
                ddlStartTime.ItemsSource = listTimes;
                ddlEndTime.ItemsSource = listTimes;
                ddlStartTime2.ItemsSource = listTimes;
                ddlEndTime2.ItemsSource = listTimes;

                // The lists are copied only when the app has finished loading parties; otherwise
                // the fields keep whatever values they had.
                if (App.IsPartysLoaded)
                {
                    resourceList = new List<Models.Resource>(App.resourceList.resources);
                    pilotList = new List<Models.Pilot>(App.pilotList.pilots);
                    scheduleFunctionList = new List<ScheduleFunction>(App.scheduleFunctionList.scheduleFunctions);
                    // Unlike the three lists above, the cancellation list is assigned by
                    // reference, so it stays the app's own list rather than a copy.
                    cancellationList = App.cancellationList.cancellations;
                }
            }
            catch (Exception ex)
            {
                // The alert is not awaited, so the method returns at once with listTimes filled
                // only up to the point of failure.
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
