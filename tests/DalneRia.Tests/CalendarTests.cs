/*
 * Drives the app through sign-on, the Sync Calendar page, resume and My Schedule deletes, then
 * reads the device's calendar events directly from DeviceData to check which bookings landed in
 * which calendar. Events sorts one calendar's events by start time, and Booking takes the trailing
 * digits of a description. Bookings therefore gives a calendar's booking ids in start order, with
 * "" for any event that has none. Synced is the shared setup: it picks a calendar and leaves Keep
 * Synced on. The theory that edits the server's Schedule rows restores them in finally, because
 * every test of the class shares the Harness store.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DalneRia.Classes;
using DalneRia.Device;
using DalneRia.Stubs;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace DalneRia.Tests
{
    /// <summary>Each test starts from a new device (calendars.json) and no saved Properties.</summary>
    public sealed class CalendarTests : IClassFixture<Harness>, IDisposable
    {
        readonly Harness harness;

        /// <summary>
        /// Deleting both files before each test means no calendar choice or sign-on carries over
        /// from an earlier test; File.Delete does nothing when a file is absent.
        /// </summary>
        public CalendarTests(Harness harness)
        {
            this.harness = harness;
            File.Delete(harness.PropertiesFile);
            File.Delete(DeviceData.Location);
        }

        /// <summary>
        /// Removes the device events the test wrote; the Properties file stays until the next
        /// constructor runs or the harness is disposed.
        /// </summary>
        public void Dispose() => File.Delete(DeviceData.Location);

        static JObject[] Events(int calendar) => DeviceData.Read()["events"].Children<JObject>()
            .Where(e => (int)e["calendar_id"] == calendar).OrderBy(e => (long)e["dtstart"]).ToArray();

        /// <summary>The booking id that ends the description of one of the app's events, "" for other events.</summary>
        static string Booking(JObject e) => Regex.Match((string)e["description"] ?? "", @"\d+$").Value;

        static string[] Bookings(int calendar) => Events(calendar).Select(Booking).ToArray();

        /// <summary>Signs on, allows access, picks the calendar, keeps synced and syncs.</summary>
        Phone Synced(string calendar)
        {
            // The calendars picker is only used after btnInitialize, because the deny case shows
            // that button without the picker; the final OK dismisses the alert that btnSync
            // raises.
            var phone = harness.SignOnPastMessage("pilot");
            phone.Run("menu Sync Calendar");
            phone.Run("answer Allow");
            phone.Run("tap btnInitialize");
            phone.Run("pick calendars " + calendar);
            phone.Run("toggle swKeepSynced");
            phone.Run("tap btnSync");
            phone.Run("answer OK");
            return phone;
        }

        [Fact]
        public void SyncWritesTheBookingsIntoTheChosenCalendarAndKeepsThem()
        {
            var phone = harness.SignOnPastMessage("pilot");
            phone.Run("menu Sync Calendar");
            // After a denial only the Initialize button shows, and calendar 1 still holds just its
            // one event that is not a booking.
            var screen = phone.Run("answer Deny");
            Assert.Contains("btnInitialize Button", screen);
            Assert.DoesNotContain("calendars Picker", screen);
            Assert.Equal(new[] { "" }, Bookings(1));
            phone.Dispose();

            // This second sync must not duplicate anything: calendar 1 ends with bookings 1001,
            // 1004 and 1006, plus the other event, which starts last.
            phone = Synced("Personal");
            phone.Run("tap btnSync");
            phone.Run("answer OK");
            Assert.Equal(new[] { "1001", "1004", "1006", "" }, Bookings(1));
            var e = Events(1)[0];
            Assert.Equal("Scheduled-->N101DR Dalnair DT-4 Instructor, Ivan", (string)e["title"]);
            Assert.Contains("Notes:  Steep turns and stalls\n", (string)e["description"]);
            // Start times are compared in whole minutes, with today's 09:00 taken as UTC; the
            // event must last 2 hours.
            Assert.Equal(new DateTimeOffset(DateTime.Today.AddHours(9), TimeSpan.Zero).ToUnixTimeMilliseconds() / 60000, (long)e["dtstart"] / 60000);
            Assert.Equal(2 * 60, ((long)e["dtend"] - (long)e["dtstart"]) / 60000);

            // a restart: Home syncs into the chosen calendar again, as does a resume
            phone.Run("quit");
            // before is the highest event id after the syncs. Each re-sync deletes and re-adds the
            // three events, so sign-on yields ids up to before+3, and only the resume's sync can
            // push all three past before+3.
            var before = Events(1).Max(x => (long)x["_id"]);
            phone = harness.SignOnPastMessage("pilot");
            Assert.Equal(new[] { "1001", "1004", "1006", "" }, Bookings(1));
            Assert.Empty(Events(0));
            phone.Run("sleep");
            phone.Run("resume");
            // SkipLast(1) drops the event that is not a booking, since it sorts last by start
            // time.
            Assert.All(Events(1).SkipLast(1), x => Assert.True((long)x["_id"] > before + 3));

            phone.Run("menu My Schedule");
            // Deleting the third row, booking 1006, removes its event; the two OKs answer the
            // confirm and then the result alert.
            phone.Run("context listActivitys 2 Delete");
            phone.Run("answer OK");
            phone.Run("answer OK");
            Assert.Equal(new[] { "1001", "1004", "" }, Bookings(1));

            phone.Run("menu Sync Calendar");
            // Turning Keep Synced off and syncing clears the saved choice, which is kept under the
            // "calender" key.
            phone.Run("toggle swKeepSynced");
            phone.Run("tap btnSync");
            phone.Run("answer OK");
            Assert.Equal("", phone.OnLoop(() => phone.App.Properties["calender"]));
            phone.Dispose();
        }

        [Fact]
        public void ASavedBookingsEventNamesItsAircraftByTailNumber()
        {
            // Saving a booking rewrites its event, and the title must carry the tail number
            // N101DR, not just the model.
            using var phone = Synced("Personal");
            phone.Run("menu My Schedule");
            phone.Run("row listActivitys 0");
            phone.Run("tap btnSave");
            phone.Run("answer OK");
            Assert.StartsWith("Scheduled-->N101DR Dalnair DT-4", (string)Events(1).Single(e => Booking(e) == "1001")["title"]);
        }

        [Fact]
        public void AFailedSyncIsShownAndAResumeBeforeSignOnSyncsNothing()
        {
            var phone = Synced("Personal");
            // Without sessions the resume's sync call fails: a TimedOut alert must appear and no
            // exception.
            var screen = harness.WithoutSessions(phone, "sleep;resume");
            Assert.Contains("alert \"Error\": \"TimedOut\"", screen);
            Assert.DoesNotContain("! exception", screen);
            phone.Run("answer OK");
            phone.Run("quit");

            phone = Phone.Start();   // the calendar is still chosen: a failed sign-on, then a resume on Login
            phone.Run("type LoginId pilot");
            phone.Run("type Password wrong");
            phone.Run("tap btnLogin");
            phone.Run("sleep");
            // The resume comes while Login is showing after a wrong password, so it must raise no
            // exception.
            Assert.DoesNotContain("exception", phone.Run("resume"));
            phone.Dispose();
        }

        [Theory]
        [InlineData("11:00", null, 1)]
        [InlineData("10:00", null, 2)]
        [InlineData("11:00", 13, 1)]   // aircraft, instructor and a second instructor: one event
        public void RowsOfABookingWithTheSameTimesFoldIntoOneEvent(string instructorEnd, int? secondInstructor, int events)
        {
            // Row 1002 is edited in the shared store. Moving its end away from 11:00 splits
            // booking 1001 into two events, while a clone (ID 1099) with party 13 and the same
            // times still folds into one. The clone is added only when secondInstructor is set,
            // and finally restores the end time and removes the clone.
            var row = harness.Store.ById("Schedule", 1002);
            var end = (string)row["EndDateTime"];
            row["EndDateTime"] = end.Replace("11:00", instructorEnd);
            var third = (JObject)row.DeepClone();
            third["ID"] = 1099;
            third["ScheduledPartyID"] = secondInstructor;
            if (secondInstructor != null) harness.Store.T("Schedule").Add(third);
            try
            {
                using var phone = Synced("Work");
                var mine = Events(2).Where(e => Booking(e) == "1001").ToArray();
                Assert.Equal(events, mine.Length);
                // With one event, the title names Instructor, Ivan, or Teacher, Irene when the
                // clone is present; with two events, the earliest title must not end that way.
                Assert.Equal(events == 1, ((string)mine[0]["title"]).EndsWith(secondInstructor == null ? "N101DR Dalnair DT-4 Instructor, Ivan" : "N101DR Dalnair DT-4 Teacher, Irene"));
            }
            finally { row["EndDateTime"] = end; harness.Store.T("Schedule").Remove(third); }
        }

        [Fact]
        public void GetDateTimeMSReadsTheFieldsAsUtcWithJavaMonths()
        {
            var sync = new DalneRia.Droid.SyncCalendarImplementation();
            // GetDateTimeMS is private, so it is called through reflection. Month 12 must give
            // December, so the method takes 1-based months, and the range allows up to 59999 ms
            // over because only the minute is fixed.
            var ms = (long)sync.GetType().GetMethod("GetDateTimeMS", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(sync, new object[] { 2026, 12, 31, 23, 45 });
            Assert.InRange(ms - new DateTimeOffset(2026, 12, 31, 23, 45, 0, TimeSpan.Zero).ToUnixTimeMilliseconds(), 0, 59999);
        }

        [Fact]
        public void DeletesOnlyTheAppsOwnEventsOfTheChosenCalendar()
        {
            using var phone = Synced("Work");
            var data = DeviceData.Read();
            // The copy keeps the app's description, so it still carries booking 1004, but it sits
            // in calendar 1 with dtstart 0, which puts it first there.
            var copy = (JObject)Events(2).Single(e => Booking(e) == "1004").DeepClone();
            copy["_id"] = 99; copy["calendar_id"] = 1; copy["dtstart"] = 0;   // the app's own event in another calendar
            ((JArray)data["events"]).Add(copy);
            DeviceData.Write(data);
            var sync = phone.OnLoop(() => DependencyService.Get<ISyncCalendar>());

            // Both deletes run on the app's loop and touch only calendar 2, the chosen one:
            // calendar 1 keeps its copy and its other event, and calendar 2 keeps its event that
            // is not a booking.
            phone.OnLoop(() => sync.DeleteEvent(1004));
            Assert.Contains("1001", Bookings(2));
            Assert.DoesNotContain("1004", Bookings(2));
            phone.OnLoop(() => sync.DeleteEvents());
            Assert.Equal(new[] { "" }, Bookings(2));
            Assert.Equal(new[] { "1004", "" }, Bookings(1));
        }
    }
}
