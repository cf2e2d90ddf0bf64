/*
 * Rebuilds the device calendar for one party. It clears existing events through the platform
 * ISyncCalendar service, fetches the party's schedule rows, and adds one Activity event per
 * non-deleted row. Rows that follow a kept row and share its exact start and end times are merged
 * into it, up to two of them, instead of becoming events of their own. Which fields a merged row
 * contributes depends on the first row's ScheduleTypeID: instructor details for some types,
 * aircraft details for the rest. Each Activity also takes its descriptors and instructor flag from
 * App.webUser.
 */
using System;
using Xamarin.Forms;
using Newtonsoft.Json;
using DalneRia.Classes;
using DalneRia.Models;

namespace DalneRia.Classes
{
    public class SyncCalendar
    {
        /// <summary>
        /// async void, so the caller cannot await this; a failure is shown as an alert.
        /// </summary>
        public static async void Sync(int partyID)
        {
            try
            {
                // Events are deleted before the fetch. If the request or the parsing then fails,
                // the calendar is left empty and only the alert reports it.
                DependencyService.Get<ISyncCalendar>().DeleteEvents();
                dynamic obj = await Controllers.Schedule.GetSchedules(partyID.ToString(), App.webUser.ID);
                // A null result leaves the calendar cleared with nothing added.
                if (obj != null)
                {
                    ActivityRootObject aro = JsonConvert.DeserializeObject<ActivityRootObject>(obj);
                    if (aro.activitys.Count > 0)
                    {
                        // ind walks the rows and is also advanced inside the body when rows are
                        // merged, so the step at the end of the loop moves past the last row
                        // consumed. Example: rows A, B and C run 09:00–10:00 and D runs
                        // 11:00–12:00. A absorbs B and C (ind becomes 2), the final step makes ind
                        // 3, and D becomes its own event. A fourth row sharing A's times would
                        // start a new event.
                        Int32 ind = 0;
                        do
                        {
                            // Deleted rows are skipped without looking ahead, so rows after a
                            // deleted one that share its times are handled as ordinary rows.
                            if (aro.activitys[ind].Deleted == 0)
                            {
                                Activity act = new Activity();

                                act.ID = aro.activitys[ind].ScheduleID;
                                act.OriginalScheduleID = aro.activitys[ind].OriginalScheduleID;
                                act.GMTAdjustment = aro.activitys[ind].GMTAdjustment;
                                act.IsInstructor = App.webUser.Instructor;
                                act.ClientDescriptor = App.webUser.ClientDescriptor;
                                act.ResourceDescriptor = App.webUser.ResourceDescriptor;
                                act.InstructorDescriptor = App.webUser.InstructorDescriptor;
                                act.PilotName = aro.activitys[ind].PilotName;
                                act.StartDateTime = aro.activitys[ind].StartDateTime;
                                act.EndDateTime = aro.activitys[ind].EndDateTime;
                                act.Make = aro.activitys[ind].Make;
                                act.Model = aro.activitys[ind].Model;
                                act.TailNumber = aro.activitys[ind].TailNumber;
                                act.Notes = aro.activitys[ind].Notes;
                                // For the eCharter app type the event shows DisplayName in place
                                // of InstructorName. A merged row below still overwrites it with
                                // that row's own InstructorName.
                                if (App.webUser.AppTypeID == (int)enumAppTypeID.eCharter)
                                {
                                    act.InstructorName = aro.activitys[ind].DisplayName;
                                }
                                else
                                {
                                    act.InstructorName = aro.activitys[ind].InstructorName;
                                }
                                act.ScheduleFunctionDescription = aro.activitys[ind].ScheduleFunctionDescription;
                                act.Duration = aro.activitys[ind].Duration;
                                // Types 1, 3, 4, 8, 13 and 14 merge matching rows as extra
                                // instructors; any other type merges them as aircraft. A match
                                // needs both start and end to be exactly equal. A merged row is
                                // consumed whatever its own Deleted flag or type.
                                if (aro.activitys[ind].ScheduleTypeID == 1 || aro.activitys[ind].ScheduleTypeID == 3 || aro.activitys[ind].ScheduleTypeID == 8 || aro.activitys[ind].ScheduleTypeID == 13 || aro.activitys[ind].ScheduleTypeID == 14 || aro.activitys[ind].ScheduleTypeID == 4)
                                {
                                    
                                    if (ind + 1 < aro.activitys.Count)
                                    {
                                        // The partner row's InstructorID and name replace the
                                        // current ones. The description is filled from it only
                                        // while it is still an empty string, so a null description
                                        // is kept.
                                        if (act.StartDateTime == aro.activitys[ind + 1].StartDateTime && act.EndDateTime == aro.activitys[ind + 1].EndDateTime)
                                        {
                                            ind++;
                                            act.InstructorID = aro.activitys[ind].InstructorID;
                                            act.InstructorName = aro.activitys[ind].InstructorName;
                                            if (act.ScheduleFunctionDescription == "")
                                                act.ScheduleFunctionDescription = aro.activitys[ind].ScheduleFunctionDescription;
                                        }
                                        // This check is measured from ind after any advance above,
                                        // so the row right after the absorbed partner is the
                                        // second one.
                                        if (ind + 1 < aro.activitys.Count)
                                        {
                                            if (act.StartDateTime == aro.activitys[ind + 1].StartDateTime && act.EndDateTime == aro.activitys[ind + 1].EndDateTime)
                                            {
                                                ind++;
                                                act.InstructorID = aro.activitys[ind].InstructorID;
                                                act.InstructorName = aro.activitys[ind].InstructorName;
                                                if (act.ScheduleFunctionDescription == "")
                                                    act.ScheduleFunctionDescription = aro.activitys[ind].ScheduleFunctionDescription;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Same look-ahead as above, but here the partner row supplies
                                    // PlaneID, make, model and tail number, replacing what the
                                    // first row set.
                                    if (ind + 1 < aro.activitys.Count)
                                    {
                                        if (act.StartDateTime == aro.activitys[ind + 1].StartDateTime && act.EndDateTime == aro.activitys[ind + 1].EndDateTime)
                                        {
                                            ind++;
                                            act.PlaneID = aro.activitys[ind].PlaneID;
                                            act.Make = aro.activitys[ind].Make;
                                            act.Model = aro.activitys[ind].Model;
                                            act.TailNumber = aro.activitys[ind].TailNumber;
                                            if (act.ScheduleFunctionDescription == "")
                                                act.ScheduleFunctionDescription = aro.activitys[ind].ScheduleFunctionDescription;
                                        }
                                        if (ind + 1 < aro.activitys.Count)
                                        {
                                            if (act.StartDateTime == aro.activitys[ind + 1].StartDateTime && act.EndDateTime == aro.activitys[ind + 1].EndDateTime)
                                            {
                                                ind++;
                                                act.PlaneID = aro.activitys[ind].PlaneID;
                                                act.Make = aro.activitys[ind].Make;
                                                act.Model = aro.activitys[ind].Model;
                                                act.TailNumber = aro.activitys[ind].TailNumber;
                                                if (act.ScheduleFunctionDescription == "")
                                                    act.ScheduleFunctionDescription = aro.activitys[ind].ScheduleFunctionDescription;
                                            }
                                        }
                                    }
                                }

                                // One event is added per group of rows after any merging, so
                                // absorbed partners never reach the calendar on their own.
                                DependencyService.Get<ISyncCalendar>().AddEvent(act);
                            }
                            ind++;
                        } while (ind < aro.activitys.Count);
                    }
                }
            }
            catch (Exception x)
            {
                // Any failure, including from DeleteEvents or the fetch, is caught here and its
                // message is shown on the current main page.
                await Application.Current.MainPage.DisplayAlert("Error", x.Message, "OK");
            }
        }
    }
}
