/*
 * Gives the shared code the device calendar through ISyncCalendar: it asks for calendar
 * permission, lists calendars, and writes or deletes booking events in the chosen one.
 * GetCalendars fills a cursor that SetCalendar reads to pick a calendar id, which AddEvent and
 * both delete methods then use, so the calls must come in that order. Each event written ends its
 * description with "zensalio-" and the booking ID, which is how the delete methods find it again.
 * Event times are shifted by the user's GMT offset and stored as UTC.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using System.Security;
using DalneRia.Classes;
using Android.Database;
using Android.Provider;
using Java.Util;
using DalneRia.Models;
using AndroidX.Core.App;

[assembly: Xamarin.Forms.Dependency(typeof(DalneRia.Droid.SyncCalendarImplementation))]

namespace DalneRia.Droid
{
    public class SyncCalendarImplementation : Java.Lang.Object, ISyncCalendar
    {
        /// <summary>
        /// Application context, used for the permission check and the calendar list query.
        /// </summary>
        private Context context = global::Android.App.Application.Context;
        private global::Android.App.Activity activity = new global::Android.App.Activity();

        /// <summary>
        /// Both permissions are requested together by GrantAccess.
        /// </summary>
        private string[] Permissions =
        {
                 "android.permission.READ_CALENDAR",
                 "android.permission.WRITE_CALENDAR"
        };

        /// <summary>
        /// Only GrantAccess sets this, and only ever to true.
        /// </summary>
        bool accessGranted;
        /// <summary>
        /// Cursor of the last GetCalendars call; SetCalendar reads its rows, so it is null until
        /// GetCalendars has run.
        /// </summary>
        ICursor curCalendars;
        ICursor curEvents;
        /// <summary>
        /// Starts at 0 until SetCalendar finds a match; AddEvent writes it as the event's calendar
        /// and GetEvents filters on it.
        /// </summary>
        int calId;



        public bool AccessGranted()
        {
            return accessGranted;
        }

        /// <summary>
        /// Column 1 is the display name and column 0 the id, per the projection in GetCalendars.
        /// Every row is checked, so with duplicate names the last match wins; with no match calId
        /// keeps its old value.
        /// </summary>
        public void SetCalendar(string cal)
        {
            int calCount = curCalendars.Count;

            for(int i = 0; i < calCount; i++)
            {
                curCalendars.MoveToPosition(i);

                if(curCalendars.GetString(1) == cal)
                {
                    calId = curCalendars.GetInt(0);
                }
            }
        }
        
        /// <summary>
        /// Only WriteCalendar is checked. When it is missing, the request is sent and the flag is
        /// returned as it stands; the user's answer is not seen here, so a caller has to call again
        /// to learn the result.
        /// </summary>
        public bool GrantAccess()
        {
            if (context.CheckSelfPermission(Android.Manifest.Permission.WriteCalendar) != Android.Content.PM.Permission.Granted)
            {
                ActivityCompat.RequestPermissions(MainActivity.Instance, Permissions, 0);
            }
            else
            {
                accessGranted = true;
            }

            return accessGranted;
        }

        public string[] GetCalendars()
        {
            Android.Net.Uri calUri = CalendarContract.Calendars.ContentUri;

            // This order fixes the column indexes the other methods read: 0 is the id, 1 the
            // display name, 2 the account name.
            string[] calProjection = { CalendarContract.Calendars.InterfaceConsts.Id,
                                    CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName,
                                    CalendarContract.Calendars.InterfaceConsts.AccountName   };

            CursorLoader calLoader = new CursorLoader(context, calUri, calProjection, null, null, null);

            // LoadInBackground runs synchronously on the calling thread. The cursor of an earlier
            // call is closed before it is replaced.
            curCalendars?.Close();
            curCalendars = (ICursor)calLoader.LoadInBackground();

            // Entry i is the name in cursor row i.
            string[] items = new string[curCalendars.Count];

            for (int i = 0; i < curCalendars.Count; i++)
            {
                curCalendars.MoveToPosition(i);
                items[i] = curCalendars.GetString(1);
            }

            return items;
        }

        void GetEvents()
        {
            Android.Net.Uri calUri = CalendarContract.Events.ContentUri;

            // Delete methods read column 2 (Description) for the marker and column 0 (Id) for the
            // row to delete.
            string[] calProjection = { CalendarContract.Events.InterfaceConsts.Id,
                                        CalendarContract.Events.InterfaceConsts.Title,
                                        CalendarContract.Events.InterfaceConsts.Description,
                                        CalendarContract.Events.InterfaceConsts.Dtstart,
            };

            // Only events of the selected calendar are loaded, oldest start first.
            CursorLoader calLoader = new CursorLoader(MainActivity.Instance, calUri, calProjection, string.Format("calendar_id={0}", calId), null, "dtstart ASC");

            curEvents?.Close();
            curEvents = (ICursor)calLoader.LoadInBackground();
        }


        public bool AddEvent(Models.Activity obj)        
        {
            string desc = "";
            string title = "";

            // IsInstructor 1 puts the pilot in the title, anything else the instructor. When
            // ResourceDescriptor is non-empty, the descriptor fields replace the fixed labels.
            if (obj.IsInstructor == 1)
            {
                title = "Scheduled-->" + obj.PilotName + " " + obj.PlaneDescription;

                if (obj.ResourceDescriptor == "")
                {
                    desc = "Pilot:  " + obj.PilotName + "\n";
                    desc = desc + "Aircraft: " + obj.PlaneDescription + "\n";
                }
                else
                {
                    desc = obj.ClientDescriptor + ":  " + obj.PilotName + "\n";
                    desc = desc + obj.ResourceDescriptor + ":  " + obj.PlaneDescription + "\n";
                }
            }
            else
            {
                title = "Scheduled-->" + obj.PlaneDescription + " " + obj.InstructorName;

                if (obj.ResourceDescriptor == "")
                {
                    desc = "Aircraft:  " + obj.PlaneDescription + "\n";
                    desc = desc + "Instructor: " + obj.InstructorName + "\n";
                }
                else
                {
                    desc = desc + obj.ResourceDescriptor + " " + obj.PlaneDescription + "\n";
                    desc = desc + obj.InstructorDescriptor + " " + obj.InstructorName + "\n";
                }
            }

            desc = desc + " \n";
            desc = desc + "Type:  " + obj.ScheduleFunctionDescription + "\n";
            desc = desc + " \n";
            desc = desc + "Notes:  " + obj.Notes + "\n";
            desc = desc + " \n";
            desc = desc + " \n";
            desc = desc + " \n";
            // DeleteEvents finds this app's events by the "zensalio-" text. Changing it leaves
            // events written earlier undeletable.
            desc = desc + "zensalio-" + obj.ID.ToString();

            DateTime sDT = DateTime.Parse(obj.StartDateTime);
            DateTime eDT = DateTime.Parse(obj.EndDateTime);

            // Shifts local booking times by the user's offset; with an offset of -5, a 14:30 start
            // becomes 09:30, which is then stored as 09:30 UTC.
            sDT = sDT.AddHours(App.webUser.GMTAdjustment);
            eDT = eDT.AddHours(App.webUser.GMTAdjustment);

            string utc = "UTC";

            ContentValues eventValues = new ContentValues();

            eventValues.Put(CalendarContract.Events.InterfaceConsts.CalendarId, calId);
            eventValues.Put(CalendarContract.Events.InterfaceConsts.Title, title);
            eventValues.Put(CalendarContract.Events.InterfaceConsts.Description, desc);
            // Only year to minute is passed; GetDateTimeMS reads these fields as UTC, matching the
            // timezone set below.
            eventValues.Put(CalendarContract.Events.InterfaceConsts.Dtstart, GetDateTimeMS(sDT.Year, sDT.Month, sDT.Day, sDT.Hour, sDT.Minute));
            eventValues.Put(CalendarContract.Events.InterfaceConsts.Dtend, GetDateTimeMS(eDT.Year, eDT.Month, eDT.Day, eDT.Hour, eDT.Minute));
            eventValues.Put(CalendarContract.Events.InterfaceConsts.EventTimezone, utc);
            eventValues.Put(CalendarContract.Events.InterfaceConsts.EventEndTimezone, utc);
            
            // The insert result is not checked; the method returns true regardless.
            MainActivity.Instance.ContentResolver.Insert(CalendarContract.Events.ContentUri, eventValues);

            return true;
        }

        public bool DeleteEvents()
        {
            GetEvents();

            for (int i = 0; i < curEvents.Count; i++)
            {
                curEvents.MoveToPosition(i);

                string eventDesc = curEvents.GetString(2);

                if (eventDesc != null && eventDesc.Contains("zensalio-"))
                {
                    // Deletes the event by the _id taken from column 0 of the current row.
                    MainActivity.Instance.ContentResolver.Delete(CalendarContract.Events.ContentUri, string.Format("_id={0}", curEvents.GetInt(0)), null);
                }
            }

            return true;
        }

        /// <summary>
        /// Deletes the event of one booking: callers pass its schedule id, which ends the
        /// event's description.
        /// </summary>
        public bool DeleteEvent(int id)
        {
            GetEvents();

            for (int i = 0; i < curEvents.Count; i++)
            {
                curEvents.MoveToPosition(i);

                // AddEvent always puts the marker last, so EndsWith matches this booking's ID
                // only: for id 12, "zensalio-112" does not match.
                if (curEvents.GetString(2) != null && curEvents.GetString(2).EndsWith("zensalio-" + id))
                {
                    MainActivity.Instance.ContentResolver.Delete(CalendarContract.Events.ContentUri, string.Format("_id={0}", curEvents.GetInt(0)), null);
                }
            }

            return true;
        }

        /// <summary>
        /// Builds epoch milliseconds from the given fields read as UTC, using a Java calendar set
        /// to that zone.
        /// </summary>
        long GetDateTimeMS(int yr, int month, int day, int hr, int min)
        {
            Java.Util.Calendar c = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.GetTimeZone("UTC"));
            c.Set(Java.Util.CalendarField.DayOfMonth, day);
            c.Set(Java.Util.CalendarField.HourOfDay, hr);
            c.Set(Java.Util.CalendarField.Minute, min);
            // Java calendar months count from zero, so month 3 is set as 2.
            c.Set(Java.Util.CalendarField.Month, (month - 1));
            c.Set(Java.Util.CalendarField.Year, yr);

            return c.TimeInMillis;
        }
    }
}
