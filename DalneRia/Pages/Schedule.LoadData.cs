/*
 * Loads one schedule record into the schedule page and checks whether a delete may go ahead.
 * LoadData fetches the JSON for the given Id and reads it twice, once as schedules and once as
 * dispatches. It builds the page's schedule object from the first schedule and seeds new records
 * from the passed-in time and party. It then trims the function list to what the user may book,
 * resolves the selected aircraft, instructor, function and cancellation reason from the page's
 * lists, and binds the object to the page. IsValidDelete applies the cancellation-reason rule and
 * writes any errors into lblMessage.
 */
using System;
using Xamarin.Forms;
using Newtonsoft.Json;

using DalneRia.Models;
using DalneRia.Controllers;

namespace DalneRia.Pages
{
    public partial class Schedule : ContentPage
    {
        /// <summary>
        /// An Id above 0 opens an existing record. Any other Id is treated as a new one. The page
        /// fields resourceList, pilotList, scheduleFunctionList, cancellationList and the passed-in
        /// values are used as they stand when this runs. Any exception along the way, including a
        /// schedules array with no entries, ends in an error alert rather than a partly bound page.
        /// </summary>
        private async void LoadData(int Id)
        {
            // Set when the record is a type 7 schedule. It makes the scheduler descriptor read
            // "Class/Event" once loading finishes.
            bool blnEvent = false;

            try
            {
                // Resource-type apps show the app-wide client, aircraft and instructor names. When
                // there is no aircraft name, the aircraft row is hidden entirely instead of being
                // shown blank.
                if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eResource)
                {
                    lblPilot.Text = App.ClientDesc;
                    if (App.ResourceDesc == "")
                    {
                        lblAircraft.IsVisible = false;
                        grdAircraft.IsVisible = false;
                    }
                    else
                    {
                        lblAircraftSelect.Text = App.ResourceDesc;
                        lblAircraft.Text = App.ResourceDesc;
                    }

                    lblInstructor.Text = App.InstructorDesc;
                    lblInstructorSelect.Text = App.InstructorDesc;

                    lblEstFlightHours.Text = "Est Hours";
                }

                // blnAddNew is only ever cleared here. For Id 0 or below it keeps its existing
                // value, and the date pickers start at today.
                if (Id > 0)
                {
                    blnAddNew = false;
                }
                else
                {
                    dpStartDate.Date = DateTime.Now;                    
                    dpEndDate.Date = DateTime.Now;
                }

                // The same response text is deserialized into both root objects, so one payload
                // carries both the schedules and the dispatches arrays. When the response is null,
                // nothing past this point runs and the controls keep whatever was set above.
                dynamic content = await DalneRia.Controllers.Schedule.GetSchedule(Id.ToString(), App.webUser.ID);

                if (content != null)
                {
                    scheduleList = JsonConvert.DeserializeObject<ScheduleRootObject>(content);
                    dispatchList = JsonConvert.DeserializeObject<DispatchRootObject>(content);

                    if (scheduleList != null)
                    {
                    // Only the first schedule becomes the edited record. Every row is still
                    // visited later, in the loop that resolves the selected aircraft and
                    // instructor.
                    schedule = scheduleList.schedules[0];

                    if (blnAddNew)
                    {
                        if (passedInTime != null)
                        {
                            // A passed-in time of 10 characters or fewer is taken as a date only
                            // and moves both date pickers. A longer value is taken as a start
                            // date-time, and the end is the start plus the user's default
                            // duration. For example, a 09:00 start with a duration of 60 gives a
                            // 10:00 end.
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

                        if (passedInPartyID != null)
                        {
                            // A party type of 0 means unknown. A party found in resourceList is
                            // taken as a plane, and any other party as a pilot.
                            if (passedInPartyTypeID == 0)
                            {
                                if(resourceList.Find(x => x.PartyID == passedInPartyID.ToString()) == null) {
                                    passedInPartyTypeID = (int)Classes.EnumPartyType.ePilot;
                                }
                                else
                                {
                                    passedInPartyTypeID = (int)Classes.EnumPartyType.ePlane;
                                }
                            }

                            schedule.ScheduledPartyID = passedInPartyID;

                            // A pilot party makes the new record type 2, which the switch below
                            // treats as a flight session. A plane party makes it type 1, a
                            // reservation.
                            if(passedInPartyTypeID == (int)Classes.EnumPartyType.ePilot)
                            {
                                schedule.ScheduleTypeID = 2;
                            }
                            else
                            {
                                schedule.ScheduleTypeID = 1;
                            }
                        }
                    }
                    else
                    {
                        // Existing records take the first dispatch and attach it to the schedule.
                        dispatch = dispatchList.dispatches[0];
                        schedule.Dispatch = dispatch;
                    }


                    if(!blnAddNew) {
                        txtSearch.Text = schedule.SchedulerDescriptor;
                    }
                    else
                    {
                        // New records start with the page's SchedulerPartyID. Users without the
                        // schedule permission have this replaced further down by their own
                        // PartyID, so this line has to come first.
                        schedule.SchedulerPartyID = SchedulerPartyID;
                    }

                    schedule.WebUserID = App.webUser.ID;
                    
                    if(schedule.ScheduleTypeID == 7)
                    {
                        blnEvent = true;
                    }
                    
                            
                    if (blnAddNew)
                    {
                        if(!App.webUser.CheckPermission((int)Classes.enumPermissions.eSchedule))
                        {
                            schedule.SchedulerPartyID = (int)App.webUser.PartyID;
                        }

                        // New records start with no duration, no function, and unconfirmed status
                        // 0. Types 4 and 6 then replace the function ID just below.
                        schedule.EstDuration = 0;
                        schedule.ScheduleFunctionID = 0;                        
                        schedule.Confirmed = 0;
                        schedule.Status = 0;
                    }
                    
                    // The lists are attached before the row loop, because the loop searches
                    // schedule.ResourceList and schedule.PilotList.
                    schedule.ResourceList = resourceList;
                    schedule.PilotList = pilotList;

                    // Block-out and class/event records get fixed function IDs, -2 and -1. The
                    // function picker and the search box are locked for them.
                    if (schedule.ScheduleTypeID == 4) //Block Out
                    {
                        schedule.ScheduleFunctionID = -2;
                        schedule.SelectedScheduledFunction = scheduleFunctionList.Find(x => x.ID == schedule.ScheduleFunctionID);
                        ddlScheduleType.IsEnabled = false;
                        txtSearch.IsEnabled = false;
                    }
                    else if (schedule.ScheduleTypeID == 6) //Class/Event
                    {
                        schedule.ScheduleFunctionID = -1;
                        schedule.SelectedScheduledFunction = scheduleFunctionList.Find(x => x.ID == schedule.ScheduleFunctionID);
                        ddlScheduleType.IsEnabled = false;
                        txtSearch.IsEnabled = false;
                    }
                    else
                    {
                        schedule.SelectedScheduledFunction = scheduleFunctionList.Find(x => x.ID == schedule.ScheduleFunctionID);

                        // Instructors are held to the instructors' flag, other users below the
                        // front desk to the users' flag.
                        if (schedule.SelectedScheduledFunction != null)
                            if(blnIsInstructor && schedule.SelectedScheduledFunction.InstructorsCanSchedule == 0)
                            {
                                ddlScheduleType.IsEnabled = false;
                            }
                            else if(!blnIsInstructor && !App.webUser.IsFrontDeskOrAbove() && schedule.SelectedScheduledFunction.UsersCanSchedule == 0) {
                                ddlScheduleType.IsEnabled = false;
                            }
                    }

                    // Functions the user may not schedule are removed from the page's copy of the
                    // list, so the shared App list keeps them. The i-- after
                    // RemoveAt keeps the next item from being skipped. Front desk users and above
                    // keep every entry.
                    if (ddlScheduleType.IsEnabled && scheduleFunctionList.Count > 0)
                    {
                        // IsFrontDeskOrAbove is checked on every pass, so those users pass over
                        // every entry without removing any.
                        for (int i = 0; i < scheduleFunctionList.Count; i++)
                        {
                            if (App.webUser.IsFrontDeskOrAbove())
                            {
                                continue;
                            }
                            else if (blnIsInstructor)
                            {
                                if (scheduleFunctionList[i].InstructorsCanSchedule == 0)
                                {
                                    scheduleFunctionList.RemoveAt(i);
                                    i--;
                                }
                            }
                            else
                            {
                                if (scheduleFunctionList[i].UsersCanSchedule == 0)
                                {
                                    scheduleFunctionList.RemoveAt(i);
                                    i--;
                                }
                            }
                        }
                    }

                    // The trimmed list is shared by the schedule object and, further down, by the
                    // function picker.
                    schedule.ScheduleFunctionList = scheduleFunctionList;
                    schedule.CancellationList = cancellationList;
                   

                    // Each row sets the selected aircraft or instructor according to its type. A
                    // later row overwrites what an earlier row set, so with several rows the last
                    // matching row decides.
                    foreach (var row in scheduleList.schedules)
                    { 
                        
                        if (row.ScheduleTypeID != null)
                        {
                            // Types 1, 3 and 4 pick an aircraft. Types 2 and 5 pick an instructor
                            // and copy that row's times into the second time pair. Type 6 copies
                            // the schedule's own times instead of the row's. Any other type, or a
                            // null type, tries both lists with the same party ID.
                            switch (row.ScheduleTypeID)
                            {
                                case 1://Reservation
                                    schedule.SelectedResource = schedule.ResourceList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                    break;
                                case 3: //Maintenance
                                    schedule.SelectedResource = schedule.ResourceList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                    break;
                                case 4: //Block Out
                                    schedule.SelectedResource = schedule.ResourceList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                    break;
                                case 2: //Flight Session
                                    schedule.SelectedInstructor = schedule.PilotList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                    schedule.StartDateTime2 = row.StartDateTime;
                                    schedule.EndDateTime2 = row.EndDateTime;
                                    break;
                                case 5: //Ground Session
                                    schedule.SelectedInstructor = schedule.PilotList.Find(x => x.PartyID == row.ScheduledPartyID.ToString());
                                    schedule.StartDateTime2 = row.StartDateTime;
                                    schedule.EndDateTime2 = row.EndDateTime;
                                    break;
                                case 6: //Class/Event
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

                    // No match, including a CancellationID that appears in no entry, leaves
                    // SelectedCancellation null, which hides the reason icon below.
                    schedule.SelectedCancellation = schedule.CancellationList.Find(x => x.ID == schedule.CancellationID);

                    if (schedule.ScheduleTypeID == 7) //Currency Check needs to Default to Class/Event
                    {
                        blnEvent = true;
                    }

                    if (blnEvent)
                    {
                        schedule.SchedulerDescriptor = "Class/Event";
                    }

                    // Each picker and list gets its source before the schedule becomes the binding
                    // context.
                    lstAircraft.ItemsSource = resourceList;
                    lstInstructors.ItemsSource = pilotList;
                    ddlScheduleType.ItemsSource = scheduleFunctionList;
                    ddlCancellationReason.ItemsSource = cancellationList;

                    schedule.IsBusy = false;
                    this.BindingContext = schedule;

                    // With an aircraft selected, the first time pickers show the schedule's times.
                    // Otherwise existing records have those pickers cleared to no selection, while
                    // new records keep their current values.
                    if (schedule.SelectedResource != null)
                    {
                        ddlStartTime.SelectedItem = schedule.StartTime;
                        ddlEndTime.SelectedItem = schedule.EndTime;
                        imgAircraft.IsVisible = true;
                    }
                    else
                    {
                        if (Id > 0)
                        {
                            ddlStartTime.SelectedIndex = -1;
                            ddlEndTime.SelectedIndex = -1;
                        }
                        imgAircraft.IsVisible = false;
                    }


                    // The second time pickers are filled only for an existing record that has an
                    // instructor. Existing records without one have them cleared, and new records
                    // leave them untouched.
                    if (schedule.SelectedInstructor != null && Id > 0)
                    {
                        ddlStartTime2.SelectedItem = schedule.StartTime2;
                        ddlEndTime2.SelectedItem = schedule.EndTime2;
                        imgInstructor.IsVisible = true;
                    }
                    else
                    {
                        if(Id > 0)
                        {
                            ddlStartTime2.SelectedIndex = -1;
                            ddlEndTime2.SelectedIndex = -1;
                        }
                        imgInstructor.IsVisible = false;
                    }


                    if (schedule.SelectedScheduledFunction != null)
                    {
                        imgScheduleType.IsVisible = true;
                    }
                    else
                    {
                        imgScheduleType.IsVisible = false;
                    }

                    if (schedule.SelectedCancellation != null)
                    {
                        imgCancellationReason.IsVisible = true;
                    }
                    else
                    {
                        imgCancellationReason.IsVisible = false;
                    }

                    // Runs last, after the binding context and picker states are in place.
                    SecureForm();
                    }
                }
            }
            catch (Exception ex)
            {
                this.DisplayAlert("Error", ex.Message, "OK");
            }
        }



        /// <summary>
        /// Returns true when the record may be deleted. The error header is always written into
        /// lblMessage, but the panel is shown only when a check fails. Any exception shows an alert
        /// and returns false.
        /// </summary>
        private bool IsValidDelete()
        {
            bool isValid = true;
            try
            {
                lblMessage.Children.Clear();
                lblMessage.Children.Add(new Label { Text = "Please Correct the Following Errors:", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });


                // The reason is only required when the user's RequireCancelReason flag equals 1.
                if(App.webUser.RequireCancelReason == 1)
                {
                    // Either a missing selection or a reason with an ID of 0 counts as no reason
                    // given.
                    if(schedule.SelectedCancellation == null || schedule.SelectedCancellation.ID == 0)
                    {
                        lblMessage.Children.Add(new Label { Text = "You must select a Cancellation Reason", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                        isValid = false;

                        // Focus moves to the reason picker so the user can fill in the missing
                        // value straight away.
                        ddlCancellationReason.Focus();
                    }
                }



                
                
                if (!isValid)
                {
                    lblMessage.IsVisible = true;
                }

                return isValid;
            }
            catch (Exception ex)
            {
                this.DisplayAlert("Error", ex.Message, "OK");

                return false;
            }
        }
    }
}
