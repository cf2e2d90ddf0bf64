/*
 * Validates a booking on the Schedule page, saves it through Controllers.Schedule.SaveSchedule,
 * and opens a dispatch page for it. btnSave_Clicked runs IsValid first, which fills the lblMessage
 * panel with one label per broken rule. Only when every rule passes does it lock the buttons, copy
 * the pickers' dates and times and other inputs onto the shared schedule model, and send it. A
 * positive reply becomes the record's ID and closes the page, while zero or a negative code is
 * turned into a message by DisplayResult. SecureForm trims the page's resource, pilot and
 * schedule-function lists to what the user may book and hides the dispatch button from users
 * without dispatch rights; the save handler puts those page-level lists back on the model after a
 * refusal or an exception.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalneRia.Models;
using DalneRia.Controllers;
using DalneRia.Classes;

namespace DalneRia.Pages
{
    public partial class Schedule : ContentPage
    {
        #region Private Methods

        /// <summary>
        /// Checks the booking against the form's rules and returns false if any fails. It does not
        /// stop at the first failure: each failed rule adds its own error label under the header,
        /// so the user sees every problem at once. It reads the selections and times already held
        /// on the schedule model and the selected indexes of the four time pickers. Any exception
        /// shows an alert and counts as invalid.
        /// </summary>
        private bool IsValid()
        {
            // Starts true and only ever moves to false; this is the method's result.
            bool blnValid = true;
            bool blnFocus = false;
            // Default wording for the messages, replaced by the user's own descriptors for the
            // resource app type below.
            string strInstructorLabel = "Instructor";
            string strResourceLabel = "Aircraft";
            string strPilotLabel = "Pilot";
            // Stays "a(n)" in both cases, so messages read the same whatever descriptor is used.
            string strAorAn = "a(n)";
            try
            {
                // Cleared on every call so errors from an earlier attempt don't pile up. The
                // header is added each time, even when no error follows, but the panel is only
                // made visible further down when something failed.
                lblMessage.Children.Clear();
                lblMessage.Children.Add(new Label { Text = "Please Correct the Following Errors:", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                // For the resource app type the instructor, resource and pilot labels come from
                // the user's descriptors, so a later message reads "You must Schedule a(n) "
                // followed by the resource descriptor.
                if (App.webUser.AppTypeID == (int)enumAppTypeID.eResource) { strInstructorLabel = App.webUser.InstructorDescriptor; strResourceLabel = App.webUser.ResourceDescriptor; strPilotLabel = App.webUser.ClientDescriptor; strAorAn = "a(n)"; }
                // A scheduling party is required unless the function is maintenance (ID -2); with
                // no function selected at all, the party is still required.
                if (schedule.SchedulerPartyID == 0 && (schedule.SelectedScheduledFunction == null || schedule.SelectedScheduledFunction.ID != -2))
                {
                    lblMessage.Children.Add(new Label { Text = "You must Select the Scheduling " + strPilotLabel, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                    blnValid = false;
                    blnFocus = true;
                }
                // Rules that depend on the chosen schedule function; all of them are skipped when
                // none is selected.
                if (schedule.SelectedScheduledFunction != null)
                {
                    if (schedule.SchedulerPartyID != 0)
                    {
                        // Maintenance may carry a scheduling party only if it equals the scheduled
                        // party; a different non-zero scheduler is refused.
                        if (schedule.SchedulerPartyID != schedule.ScheduledPartyID && schedule.SelectedScheduledFunction.ID == -2)
                        {
                            lblMessage.Children.Add(new Label { Text = "You can not Schedule a " + strPilotLabel + " with Maintenance Scheduling.", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                            blnValid = false;
                            blnFocus = true;
                        }
                    }
                    // Maintenance also refuses any selected instructor.
                    if (schedule.SelectedInstructor != null && schedule.SelectedScheduledFunction.ID == -2)
                    {
                        lblMessage.Children.Add(new Label { Text = "You can not Schedule a " + strInstructorLabel + " with Maintenance Scheduling.", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                        blnValid = false;
                        blnFocus = true;
                    }
                    // Maintenance books the aircraft's own party, so it needs an aircraft.
                    if ((schedule.SelectedResource == null || schedule.SelectedResource.PartyID == "-1") && schedule.SelectedScheduledFunction.ID == -2)
                    {
                        lblMessage.Children.Add(new Label { Text = "You must Schedule " + strAorAn + " " + strResourceLabel + " with Maintenance Scheduling.", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                        blnValid = false;
                        blnFocus = true;
                    }
                    // Function ID -1 is refused outright from this app, whatever else is selected.
                    if (schedule.SelectedScheduledFunction.ID == -1)
                    {
                        lblMessage.Children.Add(new Label { Text = "You can not Schedule Staff Meetings with the Mobile App.", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                        blnValid = false;
                        blnFocus = true;
                    }
                }
               
                // Instructor times are checked only when an instructor is chosen. An index of -1
                // means the picker has no selection; requiring one here also lets the save handler
                // call SelectedItem.ToString() on these pickers later.
                if (schedule.SelectedInstructor != null)
                {
                    if (ddlStartTime2.SelectedIndex == -1 || ddlEndTime2.SelectedIndex == -1)
                    {
                        lblMessage.Children.Add(new Label { Text = "You must enter " + strInstructorLabel + " Start and End Times", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                        blnValid = false; if (!blnFocus) { blnFocus = true; }
                    }
                    else
                    {
                        // Parses the start and end text held on the model with Convert.ToDateTime;
                        // text that does not parse throws and ends in the catch, which reports it
                        // and returns false.
                        DateTime dtStartTime = Convert.ToDateTime(schedule.StartDateTime2);
                        DateTime dtEndTime = Convert.ToDateTime(schedule.EndDateTime2);
                        // Only a start strictly after the end fails; an equal start and end pass.
                        if (dtStartTime > dtEndTime)
                        {
                            lblMessage.Children.Add(new Label { Text = strInstructorLabel + " End Date Time must come after Start Date Time.", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                            blnValid = false; if (!blnFocus) { blnFocus = true; }
                        }
                    }
                }
                // Same checks as for the instructor, against the resource's own pickers and model
                // times.
                if (schedule.SelectedResource != null)
                {
                    if (ddlStartTime.SelectedIndex == -1 || ddlEndTime.SelectedIndex == -1)
                    {
                        lblMessage.Children.Add(new Label { Text = "You must enter " + strResourceLabel + " Start and End Times", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                        blnValid = false; if (!blnFocus) { blnFocus = true; }
                    }
                    else
                    {
                        DateTime dtStartTime = Convert.ToDateTime(schedule.StartDateTime);
                        DateTime dtEndTime = Convert.ToDateTime(schedule.EndDateTime);
                        if (dtStartTime > dtEndTime)
                        {
                            lblMessage.Children.Add(new Label { Text = strResourceLabel + " End Date Time must come after Start Date Time.", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                            blnValid = false; if (!blnFocus) { blnFocus = true; }
                        }
                    }
                    
                }

                // An instructor user needs at least a resource or an instructor; the pilot pairing
                // rules below are skipped for them.
                if(App.webUser.Instructor == 1)
                {
                    if(schedule.SelectedResource == null && schedule.SelectedInstructor == null)
                    {
                        lblMessage.Children.Add(new Label { Text = "You must Schedule " + strAorAn + " " + strResourceLabel + " or " + strAorAn + " " + strInstructorLabel, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                        blnValid = false;
                        if (!blnFocus) { blnFocus = true; }
                    }
                }
                else if (schedule.ResourceList.Count > 0 && schedule.PilotList.Count > 0)
                {
                    //Need to make sure they selected the Aircraft or Instructor Otherwise we need to know who is scheduling the other one.
                    if (schedule.SelectedResource != null && schedule.SchedulerPartyID == 0 && schedule.SelectedInstructor == null 
                        && (schedule.SelectedScheduledFunction == null || schedule.SelectedScheduledFunction.ID != -2))
                    {
                       
                        // First pairing case: a resource alone, with no scheduling party and no
                        // instructor, outside maintenance, is refused. Only one of these three
                        // else-if cases can add a message.
                        lblMessage.Children.Add(new Label { Text = "You must Schedule " + strAorAn + " " + strResourceLabel + " with either " + strAorAn + " " + strPilotLabel + " or " + strInstructorLabel, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                        blnValid = false;
                        if (!blnFocus) { blnFocus = true; }
                    }
                    else if (schedule.SelectedInstructor != null && schedule.SchedulerPartyID == 0 && schedule.SelectedResource == null && (schedule.SelectedScheduledFunction == null || schedule.SelectedScheduledFunction.ID != -1))
                    {
                        // Second case: an instructor alone with no party and no resource. Its
                        // exemption is function -1 rather than maintenance, so an instructor-only
                        // maintenance booking gets this message too.
                        lblMessage.Children.Add(new Label { Text = "You must Schedule " + strAorAn + " " + strInstructorLabel + " with either " + strAorAn + " " + strPilotLabel + " or " + strResourceLabel, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                        blnValid = false;
                        if (!blnFocus) { blnFocus = true; }
                    }
                    else if (schedule.SchedulerPartyID != 0 && schedule.SelectedInstructor == null && schedule.SelectedResource == null)
                    {
                        // Third case: a scheduling party chosen with neither an instructor nor a
                        // resource.
                        lblMessage.Children.Add(new Label { Text = "You must Schedule " + strAorAn + " " + strPilotLabel + " with either " + strAorAn + " " + strInstructorLabel + " or " + strResourceLabel, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                        blnValid = false;
                        if (!blnFocus) { blnFocus = true; }
                    }

                }
                else if (schedule.PilotList.Count > 0)
                {
                    // With pilots listed but no resources, a booking needs both an instructor and
                    // a scheduling party, except for maintenance. For example, an instructor
                    // chosen with SchedulerPartyID 0 fails.
                    if ((schedule.SelectedInstructor == null || schedule.SchedulerPartyID == 0) && (schedule.SelectedScheduledFunction == null || schedule.SelectedScheduledFunction.ID != -2))
                    {
                        lblMessage.Children.Add(new Label { Text = "You must Schedule " + strAorAn + " " + strInstructorLabel + " with " + strAorAn + " " + strPilotLabel, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                        blnValid = false;
                        if (!blnFocus) { blnFocus = true; }
                    }
                }
                else if ((schedule.SelectedResource == null || schedule.SchedulerPartyID == 0) && (schedule.SelectedScheduledFunction == null || schedule.SelectedScheduledFunction.ID != -2))
                {
                    // Reached when the pilot list is empty: a resource and a scheduling party are
                    // both needed, again except for maintenance.
                    lblMessage.Children.Add(new Label { Text = "You must Schedule " + strAorAn + " " + strResourceLabel + " with " + strAorAn + " " + strPilotLabel, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                    blnValid = false;
                    if (!blnFocus) { blnFocus = true; }
                }
                // Estimated hours are required only when the user's setting asks for them and the
                // schedule type is 1 or 3. The value checked is schedule.EstDuration as it stands
                // when validation runs.
                if (App.webUser.RequireEstHours == 1 && schedule.EstDuration == 0 && 
                    (schedule.ScheduleTypeID == 1 || schedule.ScheduleTypeID == 3))
                {
                    lblMessage.Children.Add(new Label { Text = "You must enter in Estimated Flight Hours", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                    blnValid = false;
                    if (!blnFocus) { blnFocus = true; }
                }
                // A selected schedule function is required only when the user's setting is 1.
                if(App.webUser.RequireScheduleFunctionID == 1 && schedule.SelectedScheduledFunction == null)
                {
                    lblMessage.Children.Add(new Label { Text = "You must enter Schedule Type", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                    blnValid = false;
                    if (!blnFocus) { blnFocus = true; }
                }
                // Only a failure makes the panel visible; this method does not hide it on success.
                if (!blnValid)
                {
                    lblMessage.IsVisible = true;
                }

                return blnValid;
            }
            catch (Exception ex)
            {
                // The alert is not awaited, so the method returns false straight away while it
                // shows.
                DisplayAlert("Error", ex.Message, "OK");
                return false;
            }
        }
        /// <summary>
        /// Restricts what the current user can pick and see. For a new booking made by a user below
        /// front desk, it drops resources and pilots whose access type is above the user's level
        /// and schedule functions the user's role may not book. It also hides the dispatch button
        /// from users without dispatch rights. It edits the page's resourceList, pilotList and
        /// scheduleFunctionList in place.
        /// </summary>
        private void SecureForm()
        {
            int j;
            enumScheduleAccessType eAccessLevel;
            // The user's level: front desk or above first, then instructor, then everyone else.
            // Its integer value is compared with each item's ScheduleAccessTypeID below.
            if (App.webUser.IsFrontDeskOrAbove())
            { eAccessLevel = enumScheduleAccessType.eAdminsOnly; }
            else if (App.webUser.Instructor == 1) { eAccessLevel = enumScheduleAccessType.eAdminsInsturctors; }
            else { eAccessLevel = enumScheduleAccessType.eAll; }
            // Convert.ToBoolean turns any non-zero Instructor value into true.
            blnIsInstructor = Convert.ToBoolean(App.webUser.Instructor);
            // Filtering runs only when adding a new booking and only for users below front desk;
            // existing bookings and front-desk users keep the full lists.
            if(blnAddNew && !App.webUser.IsFrontDeskOrAbove())
            {
                 // Lets remove all resources that the user cannot see from the list //
                 if(resourceList.Count > 0)  
                 {
                     j = 0;
                     // Index-based removal: after RemoveAt the next item slides into slot j, so j
                     // only advances when an item is kept. For [A kept, B removed, C kept]: j=0
                     // keeps A, j=1 removes B, C moves to slot 1 and is kept, and j=2 ends the
                     // loop.
                     while(j < resourceList.Count)
                     {
                         // An item stays when its ScheduleAccessTypeID is no greater than the
                         // user's level value.
                         if((int)eAccessLevel < resourceList[j].ScheduleAccessTypeID)
                         {
                             resourceList.RemoveAt(j);
                         }
                         else
                         {
                             j++;
                         }
                     }
                 }
                 // Lets remove all pilots that the user cannot see from the list //
                 if(pilotList.Count > 0)  
                 {
                     // Same loop and rule for pilots.
                     j = 0;
                     while(j < pilotList.Count)
                     {
                         if((int)eAccessLevel < pilotList[j].ScheduleAccessTypeID)
                         {
                             pilotList.RemoveAt(j);
                         }
                         else
                         {
                             j++;
                         }
                     }
                 }

                // Functions are filtered by role flag rather than by access level: instructors
                // keep those with InstructorsCanSchedule non-zero, and other users keep those with
                // UsersCanSchedule non-zero.
                if (scheduleFunctionList.Count > 0) {
                    j = 0;
                    while (j < scheduleFunctionList.Count) {
						if (blnIsInstructor) {
							if (scheduleFunctionList[j].InstructorsCanSchedule == 0) {
								scheduleFunctionList.RemoveAt (j);
							} else {
								j++;
							}
						} else {
							if (scheduleFunctionList[j].UsersCanSchedule == 0) {
								scheduleFunctionList.RemoveAt (j);
							} else {
								j++;
							}
						}
                    }
                }

            }

            // This method only hides the button. A Dispatch setting of 0 hides it for everyone;
            // otherwise users below front desk keep it only if UsersCanDispatch is 1 or they hold
            // the dispatch permission.
            if (App.webUser.Dispatch == 0) { btnDispatch.IsVisible = false; }
            else
            {   
               if (!App.webUser.IsFrontDeskOrAbove())
               {
                   if (App.webUser.UsersCanDispatch != 1 && !App.webUser.CheckPermission((int)enumPermissions.eDispatch))
                   {
                       btnDispatch.IsVisible = false;
                   }
               }
            }

               
        }
        /// <summary>
        /// Turns off saving and deleting; dispatch is left as it is.
        /// </summary>
        private void DisableControls()
        {
            btnSave.IsEnabled = false;
            btnDelete.IsEnabled = false;
        }
        /// <summary>
        /// Turns a zero or negative code from the save call into one message, replaces whatever the
        /// panel held, and shows it. Codes go in steps of a hundred, with a few variants such as
        /// -301 and -701. Any code not listed, including 0, gives an empty message label that is
        /// still shown.
        /// </summary>
        private void DisplayResult(int resultCode)
        {
            string strMessage = "";
            switch (resultCode)
            {
                case -100: strMessage = "There has been a scheduling conflict, please check and try again..."; break;
                case -200: strMessage = "You have exceeded the Max Number of Days in Advance to Schedule, please check and try again..."; break;
                case -300: strMessage = "You are currently locked out from Scheduling."; break;
                case -301: strMessage = "This schedule is read only!."; break;
                case -400: strMessage = "You are past the Mimimum Cancellation Point."; break;
                case -500: strMessage = "Password in incorrect for this user, please check and try again..."; break;
                case -600: strMessage = "This record has changed, you need to refresh your screen..."; break;
                case -700:
                    {
                        string strResourceLabel;
                        string strInstructorLabel;
                        string strClientLabel;
                        // The -700 wording follows the app type: the resource app type uses the
                        // user's descriptors, otherwise Aircraft, Instructor and Pilot.
                        if(App.webUser.AppTypeID == (int)enumAppTypeID.eResource) { strResourceLabel = App.webUser.ResourceDescriptor; strInstructorLabel = App.webUser.InstructorDescriptor; strClientLabel = App.webUser.ClientDescriptor; }
                        else { strResourceLabel = "Aircraft"; strInstructorLabel = "Instructor"; strClientLabel = "Pilot"; }
                        if(App.webUser.IsFrontDeskOrAbove())
                        {
                           // Front desk and above get third-person wording; when both a resource
                           // and an instructor are selected, the message names both parties.
                           if(schedule.SelectedResource != null && schedule.SelectedInstructor != null) { strMessage = "Neither the " + strClientLabel  + " nor the " + strInstructorLabel + " has been checked out in this " + strResourceLabel + "..."; }
                           else { strMessage = "This " + strClientLabel + " has not been checked out in this " + strResourceLabel + "..."; }
                        }
                        else
                        {
                           // Other users are addressed as "you", with the same two cases.
                           if(schedule.SelectedResource != null && schedule.SelectedInstructor != null) { strMessage = "Neither you nor the " + strInstructorLabel + " has been checked out in this " + strResourceLabel + "..."; }
                           else { strMessage = "You have not been checked out in this " + strResourceLabel + "..."; }
                        }

                    }
                    break;
                case -701: strMessage = "You can not Delete this Instructor Reservation because it is linked to an Aircraft Reservation in which you are not checked out in the Aircraft."; break;
                // -800 and -900 only swap in the descriptors for the resource app type.
                case -800: { if(App.webUser.AppTypeID == (int)enumAppTypeID.eResource) { strMessage = "You cannot schedule a(n) " + App.webUser.InstructorDescriptor + " this close to the actual start time, please check and try again..."; } else { strMessage = "You cannot schedule an Instructor this close to the actual start time, please check and try again..."; } } break;
                case -900: { if (App.webUser.AppTypeID == (int)enumAppTypeID.eResource) { strMessage = "You have exceeded the maximum number of hours this " + App.webUser.ResourceDescriptor + " can be scheduled, please check and try again..."; } else { strMessage = "You have exceeded the maximum number of hours this aircraft can be scheduled, please check and try again..."; } } break;
                // -1000, -1100 and -1200 share one message.
                case -1000: strMessage = "The schedule has been locked down for the time you're scheduling, please check and try again..."; break;
                case -1100: strMessage = "The schedule has been locked down for the time you're scheduling, please check and try again..."; break;
                case -1200: strMessage = "The schedule has been locked down for the time you're scheduling, please check and try again..."; break;
                case -1300: strMessage = "Your are not permitted to schedule your time off..."; break;
                case -1400: strMessage = "You have exceeded the maximum number of reservations allowed..."; break;
                // -1500 differs only in wording by role.
                case -1500: { if(App.webUser.IsFrontDeskOrAbove()) { strMessage = "Neither the Pilot nor Instructor is current or will be current in this Aircraft for the requested Schedule Time."; } else { strMessage = "You or the Instructor are NOT or WILL NOT be Current in this Aircraft for the time you are trying to schedule."; } } break;
                case -1600: strMessage = "You do not have proper access to schedule one or more of the selected resources."; break;
                case -1700: strMessage = "This pilot's status has been set to NO FLY."; break;
                default: strMessage = ""; break;


            }
            // Clearing first leaves exactly one label in the panel, removing any header or errors
            // left by IsValid.
            lblMessage.Children.Clear();
            lblMessage.Children.Add(new Label { Text = strMessage, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
            lblMessage.IsVisible = true;


        }
        #endregion
        #region Events
        /// <summary>
        /// Saves the booking. After IsValid passes, it locks the three buttons, marks the page and
        /// model busy, detaches the four pick lists from the model, copies form inputs onto it, and
        /// awaits SaveSchedule. A positive numeric reply closes the page. Zero, a negative code or
        /// any exception reattaches the page's lists, re-enables the buttons and clears busy so the
        /// user can correct the booking and retry.
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Nothing is changed or sent when validation fails; the errors are already in the
                // panel.
                if (IsValid())
                {
                    // Locked before the await so a second tap can't start another save while this
                    // one runs.
                    btnSave.IsEnabled = false;
                    btnDispatch.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    IsBusy = true;
                    schedule.IsBusy = true;
                    // The model's lists are nulled here and restored from the page's resourceList,
                    // pilotList, scheduleFunctionList and cancellationList on each path below that
                    // stays on the page.
                    schedule.PilotList = null;
                    schedule.ResourceList = null;
                    schedule.CancellationList = null;
                    schedule.ScheduleFunctionList = null;
                    // The search box text is saved as the scheduler's descriptor.
                    schedule.SchedulerDescriptor = txtSearch.Text;
                    if (schedule.SelectedResource != null)
                    {
                        // A PartyID of "-1" counts as no resource and is cleared, so no resource
                        // times are written.
                        if (schedule.SelectedResource.PartyID == "-1") { schedule.SelectedResource = null; }
                        else
                        {
                            // Date text from the shared start and end date pickers, a space, then
                            // the selected time item's text. IsValid has already required a
                            // selection in these pickers when a resource is chosen, so
                            // SelectedItem is set.
                            schedule.StartDateTime = dpStartDate.Date.ToShortDateString() + " " + ddlStartTime.SelectedItem.ToString();
                            schedule.EndDateTime = dpEndDate.Date.ToShortDateString() + " " + ddlEndTime.SelectedItem.ToString();
                        }
                    }
                    if (schedule.SelectedInstructor != null)
                    {
                        if (schedule.SelectedInstructor.PartyID == "-1") { schedule.SelectedInstructor = null; }
                        else
                        {
                            // Instructor times use the same date pickers as the resource, with
                            // their own time pickers.
                            schedule.StartDateTime2 = dpStartDate.Date.ToShortDateString() + " " + ddlStartTime2.SelectedItem.ToString();
                            schedule.EndDateTime2 = dpEndDate.Date.ToShortDateString() + " " + ddlEndTime2.SelectedItem.ToString();
                        }
                    }
                    // Convert.ToDecimal throws on text that is not a number. The catch below then
                    // shows the message and puts the lists and buttons back.
                    schedule.EstDuration = Convert.ToDecimal(EstDuration.Text);
                    // A missing note is sent as an empty string.
                    if (schedule.Notes == null) { schedule.Notes = ""; }
                    if (schedule.SelectedScheduledFunction != null)
                    {
                        // For maintenance, the resource becomes the scheduling party and the type
                        // is forced to 4. IsValid makes sure a resource is selected.
                        if (schedule.SelectedScheduledFunction.ID == -2) // Maintenance time.
                        {
                            // Also kept in the page's own SchedulerPartyID field. Convert.ToInt32
                            // throws on a PartyID that is not a number, and the catch handles
                            // that.
                            SchedulerPartyID = Convert.ToInt32(schedule.SelectedResource.PartyID);
                            schedule.SchedulerPartyID = SchedulerPartyID;
                            schedule.ScheduleTypeID = 4;
                        }
                        // The function ID is cast to int, and the cancellation ID below to short.
                        schedule.ScheduleFunctionID = (int)schedule.SelectedScheduledFunction.ID;
                    }
                    if (schedule.SelectedCancellation != null)
                    {
                        schedule.CancellationID = (short)schedule.SelectedCancellation.ID;
                    }

                    // The reply comes back as text: a positive number is the saved record's ID,
                    // and anything else is a code for DisplayResult.
                    string strResult =  await Controllers.Schedule.SaveSchedule(schedule);
                    if (strResult != null)
                    {
                        // Text that is not a whole number throws here and goes to the catch.
                        int intResult = Convert.ToInt32(strResult);
                        
                        // Example: "57" stores 57 as the ID and closes the page, while "-100"
                        // stays on the page and shows the scheduling conflict message.
                        if (intResult > 0)
                        {
                            schedule.ID = intResult; 

                            // The calendar is updated only when the "synccalender" property
                            // exists, reads "true", and the platform's ISyncCalendar service
                            // reports access.
                            if (Application.Current.Properties.ContainsKey("synccalender") && Application.Current.Properties["synccalender"].ToString() == "true" && DependencyService.Get<ISyncCalendar>().AccessGranted())
                            {
                                UpdateCalendar();
                            }

                            schedule.IsBusy = false;
                            App.RefreshSelf = true;
                            // PopAsync is not awaited, so the success alert is requested while the
                            // page is being removed.
                            Navigation.PopAsync();
                            await DisplayAlert("Success", "Saved Record", "OK");
                        }
                        else
                        {
                            // Refusal path: restores the lists cleared before sending, then shows
                            // the code's message and unlocks the form.
                            schedule.ResourceList = resourceList;
                            schedule.PilotList = pilotList;
                            schedule.ScheduleFunctionList = scheduleFunctionList;
                            schedule.CancellationList = cancellationList;
                            DisplayResult(intResult);
                            btnSave.IsEnabled = true;
                            btnDispatch.IsEnabled = true;
                            btnDelete.IsEnabled = true;
                            IsBusy = false;
                            schedule.IsBusy = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As after a refusal, the lists and buttons come back so the booking can be
                // corrected and saved again.
                schedule.ResourceList = resourceList;
                schedule.PilotList = pilotList;
                schedule.ScheduleFunctionList = scheduleFunctionList;
                schedule.CancellationList = cancellationList;
                btnSave.IsEnabled = true;
                btnDispatch.IsEnabled = true;
                btnDelete.IsEnabled = true;
                IsBusy = false;
                schedule.IsBusy = false;
                DisplayAlert("Error", ex.Message, "OK");
            }

        }
        /// <summary>
        /// Opens the dispatch page for this booking. A confirmed booking (Confirmed == 1) is loaded
        /// by its dispatch record's DispatchID with blnLoadByScheduleID false; any other booking is
        /// loaded by ScheduleID with the flag true.
        /// </summary>
        private void btnDispatch_Clicked(object sender, EventArgs e)
        {
            bool blnLoadByScheduleID = true;
            int intID = -1;
            try
            {
                if (schedule.Confirmed == 1)
                {
                    intID = (int)schedule.Dispatch.DispatchID;
                    blnLoadByScheduleID = false;
                }
                else
                {
                    intID = (int)schedule.ScheduleID;
                }
                // With no resource selected, DispatchInstructor opens; with a resource, the
                // Dispatch page opens. Both get the same title and the same two arguments.
                if (schedule.SelectedResource == null)
                {
                    DispatchInstructor dispatch = new DispatchInstructor(intID, blnLoadByScheduleID);
                    dispatch.Title = "Dispatch";
                    Navigation.PushAsync(dispatch);
                }
                else
                {
                    DalneRia.Pages.Dispatch dispatch = new Dispatch(intID, blnLoadByScheduleID);
                    dispatch.Title = "Dispatch";
                    Navigation.PushAsync(dispatch);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in the ID casts above, shows its message and leaves the
                // page as it is.
                DisplayAlert("Error", ex.Message, "OK");
            }

        }
        #endregion
    }
}
