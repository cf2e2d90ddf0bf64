/*
 * These xUnit tests drive My Schedule, the Schedule page and the charter page with Phone text
 * commands, then check the harness Store's Schedule table after saves and deletes. SignOn gets
 * past the pilot's message and then rewrites Name='value' attributes in App.webUser.State, so one
 * test can run under other company or user settings. Rows returns every Schedule row of one
 * booking, because a booking is saved as one row per scheduled party. The fixture and its store
 * are shared, so tests that change seeded rows restore them or mark their own new rows deleted.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DalneRia.Device;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using static DalneRia.Tests.Harness;

namespace DalneRia.Tests
{
    /// <summary>Jobs 6 to 8: My Schedule, the Schedule page and the charter page, and the rules they rest on.</summary>
    public class BookingTests : IClassFixture<Harness>
    {
        readonly Harness harness;
        public BookingTests(Harness harness) { this.harness = harness; }

        static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

        /// <summary>Signs on, past the pilot's message, with the sign-on row's fields changed ("Name=value;...").</summary>
        Phone SignOn(string login, string fields = "")
        {
            var phone = harness.SignOnPastMessage(login);
            // Each "Name=value" field replaces the existing " Name='old'" attribute; for example,
            // "RequireCancelReason=1" turns " RequireCancelReason='0'" into "
            // RequireCancelReason='1'". The match needs a leading space, and a name not found in
            // State leaves it unchanged. The change is made on the loop thread and applies for the
            // rest of that phone's session.
            foreach (var f in fields.Split(';', StringSplitOptions.RemoveEmptyEntries))
                phone.OnLoop(() => App.webUser.State = Regex.Replace(App.webUser.State, $" {f.Split('=')[0]}='[^']*'", $" {f.Split('=')[0]}='{f.Split('=')[1]}'"));
            return phone;
        }

        /// <summary>
        /// The filter is only on ScheduleID, so rows flagged Deleted are included, and a row
        /// removed from the table is not.
        /// </summary>
        JObject[] Rows(int scheduleId) => harness.Store.T("Schedule").Where(r => (int)r["ScheduleID"] == scheduleId).ToArray();

        [Fact]
        public void MyScheduleListsOpensAddsAndSwipeDeletes()
        {
            using (var phone = SignOn("pilot"))
            {
                var list = phone.Run("menu My Schedule");
                Assert.Contains("9:00 AM - 11:00 AM | N101DR Dalnair DT-4 | Instructor, Ivan | Dual Instruction {Delete}", list);
                Assert.Equal(3, phone.Find<ListView>("listActivitys").ItemsSource.Cast<object>().Count());   // 1001, 1004, 1006: a row each
                Assert.Contains("== Edit Schedule [Schedule] ==", phone.Run("row listActivitys 0"));
                Assert.Equal("N101DR", ((Models.Resource)phone.Find<Picker>("lstAircraft").SelectedItem).TailNumber);
                phone.Run("back");
                Assert.Contains("== Add Schedule [Schedule] ==", phone.Run("tap btnAdd"));
                phone.Run("back");
                // Swipe-deleting row 2 asks for confirmation; answering OK deletes it. Its rows
                // stay in the table with Deleted set to 1.
                phone.Run("context listActivitys 2 Delete");
                Assert.DoesNotContain("8:00 AM - 9:00 AM", phone.Run("answer OK"));
                Assert.All(Rows(1006), r => Assert.Equal(1, (int)r["Deleted"]));
            }
            using (var phone = SignOn("staff"))
            {
                phone.Run("menu My Schedule");
                // For staff, the activity list stays hidden until a pilot has been picked through
                // the search.
                Assert.False(phone.Find<ListView>("listActivitys").IsVisible);
                phone.Run("type txtSearch Stu");
                Assert.Contains("2:00 PM - 4:00 PM | N102DR Dalnair DT-6 IFR | Solo Rental", phone.Run("row listPilots 0"));
                phone.Run("tap btnAdd");
                Assert.Equal("Student, Sam", phone.Find<Entry>("txtSearch").Text);
                // The Add page carries over the pilot picked on My Schedule as the booking's
                // scheduler.
                Assert.Equal(14, ((Pages.Schedule)phone.CurrentPage).SchedulerPartyID);
            }
            // With RequireCancelReason=0 the delete asks for no reason. Mia has no bookings, so
            // the list holds only its "No Records" placeholder row.
            using (var phone = SignOn("charter", "RequireCancelReason=0"))
            {
                phone.Run("menu My Schedule");
                phone.Run("type txtSearch Mia");
                Assert.Contains("No Records", phone.Run("row listPilots 0"));
                phone.Run("context listActivitys 0 Delete");
                Assert.Contains("alert \"Error\"", phone.Run("answer OK"));   // the placeholder row has nothing to delete
                phone.Run("answer OK");
                // After the error is answered, the page must not be left busy.
                Assert.False(phone.OnLoop(() => phone.CurrentPage.IsBusy));
            }
        }

        [Fact]
        public void ScheduleBooksEditsAndCancels()
        {
            using var phone = SignOn("pilot", "RequireCancelReason=1");
            phone.Run("menu My Schedule");
            // The commands, separated by ';', run in turn. An aircraft and an instructor are both
            // picked, so the booking saves one row for each.
            Run(phone, $"tap btnAdd;date dpStartDate {Day(5)};pick lstAircraft N102DR Dalnair DT-6 IFR;pick ddlStartTime 10:00AM;" +
                "pick lstInstructors Teacher, Irene;pick ddlScheduleType Solo Rental;type EstDuration 1.5;type Editor Pattern work");
            var list = phone.Run("tap btnSave");
            Assert.Contains("alert \"Success\": \"Saved Record\"", list);
            Assert.Contains("10:00 AM - 11:00 AM | N102DR Dalnair DT-6 IFR | Teacher, Irene | Solo Rental", list);
            var id = (int)harness.Store.T("Schedule").Last()["ScheduleID"];
            // Two rows, in this order, for the two picked resources.
            Assert.Equal(new[] { 102, 13 }, Rows(id).Select(r => (int)r["ScheduledPartyID"]));
            // The notes, estimate, function and scheduler are written identically to every row of
            // the booking.
            Assert.All(Rows(id), r => Assert.Equal(("Pattern work", 1.5m, 2, 11), ((string)r["Notes"], (decimal)r["EstDuration"], (int)r["ScheduleFunctionID"], (int)r["SchedulerPartyID"])));

            phone.Run("answer OK");
            // The row is found by ID, because the list's order depends on the bookings' times.
            var row = phone.Find<ListView>("listActivitys").ItemsSource.Cast<Models.Activity>().ToList().FindIndex(a => a.ID == id);
            // Both end pickers are changed, and the saved end then holds on every row: 12:00 on
            // day 5.
            Run(phone, $"row listActivitys {row};pick ddlEndTime 12:00PM;pick ddlEndTime2 12:00PM;tap btnSave;answer OK");
            Assert.All(Rows(id), r => Assert.Equal(DateTime.Today.AddDays(5).AddHours(12), (DateTime)r["EndDateTime"]));

            // The note keeps its '?', '/' and '%' and must reach CancelledNotes unchanged.
            // RequireCancelReason=1 makes this first delete fail until a reason is picked.
            Run(phone, $"row listActivitys {row};type Editor Wx? gusts/30kt 50%;tap btnDelete");
            Assert.Contains("You must select a Cancellation Reason", phone.Run("answer OK"));
            Run(phone, "pick ddlCancellationReason Weather;tap btnDelete");
            Assert.Contains("\"Deleted Record\"", phone.Run("answer OK"));
            Assert.All(Rows(id), r => Assert.Equal((1, 1, "Wx? gusts/30kt 50%"), ((int)r["Deleted"], (int)r["CancellationID"], (string)r["CancelledNotes"])));
        }

        [Fact]
        public void StaffBooksForASearchedPilot()
        {
            using var phone = SignOn("staff");
            phone.Run("menu My Schedule");
            Run(phone, $"tap btnAdd;type txtSearch Stu;row listPilots 0;date dpStartDate {Day(6)};pick lstAircraft N101DR Dalnair DT-4;pick ddlStartTime 1:00PM");
            Assert.Contains("\"Saved Record\"", phone.Run("tap btnSave"));
            var saved = harness.Store.T("Schedule").Last();
            // The booking's scheduler is the searched pilot (party 14, "Student, Sam"), not the
            // signed-on staff user.
            Assert.Equal((14, "Student, Sam", 101), ((int)saved["SchedulerPartyID"], (string)saved["SchedulerDescriptor"], (int)saved["ScheduledPartyID"]));
        }

        [Fact]
        public void ScheduleCharterBooksEditsAndCancels()
        {
            using var phone = SignOn("charter");
            phone.Run("menu My Schedule");
            Run(phone, $"tap btnAdd;type txtSearch Trav;row listCustomers 0;date dpStartDate {Day(7)};pick lstAircraft N205RA Riacraft Jet 3;" +
                "pick ddlStartTime 9:00AM;pick lstPilot1 Captain, Carl;pick lstPilot2 Officer, Fiona;pick ddlScheduleType Charter Flight");
            Assert.Contains("\"Saved Record\"", phone.Run("tap btnSave"));
            var id = (int)harness.Store.T("Schedule").Last()["ScheduleID"];
            // Aircraft, PIC and SIC each get a row, and each row has its own ScheduleTypeID.
            Assert.Equal(new[] { (105, 8), (21, 9), (22, 10) }, Rows(id).Select(r => ((int)r["ScheduledPartyID"], (int)r["ScheduleTypeID"])));
            // All three rows share one scheduler.
            Assert.All(Rows(id), r => Assert.Equal(202, (int)r["SchedulerPartyID"]));

            // one row per booking, also for aircraft + PIC + SIC
            Run(phone, "answer OK;type txtSearch Cap");
            var list = phone.Run("row listPilots 0");
            Assert.Equal(3, phone.Find<ListView>("listActivitys").ItemsSource.Cast<object>().Count());
            Assert.Contains("9:00 AM - 11:00 AM | N205RA Riacraft Jet 3", list);

            // Rows does not filter on Deleted, so after imgPilot2 is tapped and the booking saved,
            // this expects the second pilot's row to be gone from the table while the other two
            // take the new notes.
            Run(phone, "row listActivitys 2;tap imgPilot2;type Editor Three pax;tap btnSave;answer OK");
            Assert.Equal(new[] { (105, "Three pax"), (21, "Three pax") }, Rows(id).Select(r => ((int)r["ScheduledPartyID"], (string)r["Notes"])));

            Run(phone, "row listActivitys 2;tap btnDelete");
            Assert.Contains("You must select a Cancellation Reason", phone.Run("answer OK"));
            Run(phone, "pick ddlCancellationReason Weather;tap btnDelete;answer OK");
            Assert.All(Rows(id), r => Assert.Equal((1, 5), ((int)r["Deleted"], (int)r["CancellationID"])));
        }

        /// <summary>
        /// Worked counts for these cases. Every 30 minutes over 24 hours gives 48 entries; on the
        /// half hour they run from 12:30AM and wrap to 12:00AM. A 15-minute interval gives 96
        /// entries and a 20-minute one gives 72. With BeginScheduleType set, the list has 12
        /// entries two hours apart whatever the interval, starting at 12:00AM or, for type 2, at
        /// 12:30AM.
        /// </summary>
        [Theory]
        [InlineData("pilot", "", 48, "12:30AM", "12:00AM")]     // company: every 30 minutes, on the half hour
        [InlineData("pilot", "ScheduleInterval=15;ScheduleOnHalfHour=0", 96, "12:00AM", "11:45PM")]
        [InlineData("pilot", "BeginScheduleType=1;ScheduleInterval=15;ScheduleOnHalfHour=0", 12, "12:00AM", "10:00PM")]
        [InlineData("charter", "BeginScheduleType=2", 12, "12:30AM", "10:30PM")]
        [InlineData("charter", "ScheduleInterval=20;ScheduleOnHalfHour=0", 72, "12:00AM", "11:40PM")]
        public void TimeListsFollowBeginScheduleTypeAndInterval(string login, string fields, int count, string first, string last)
        {
            using var phone = SignOn(login, fields);
            phone.Run("menu My Schedule");
            phone.Run("tap btnAdd");
            // The start and end time pickers must hold the same list.
            foreach (var name in new[] { "ddlStartTime", "ddlEndTime2" })
            {
                var items = phone.Find<Picker>(name).Items;
                Assert.Equal((count, first, last), (items.Count, items[0], items[items.Count - 1]));
            }
        }

        [Theory]
        [InlineData("pilot", "", "", "You must Schedule a(n) Pilot with either a(n) Instructor or Aircraft")]
        [InlineData("pilot", "", "pick lstAircraft 0", "You must enter Aircraft Start and End Times")]
        [InlineData("pilot", "", "pick lstInstructors 0", "You must enter Instructor Start and End Times")]
        [InlineData("pilot", "", "pick ddlScheduleType Staff Meeting", "You can not Schedule Staff Meetings with the Mobile App.")]
        [InlineData("pilot", "", "pick lstInstructors 0;pick ddlStartTime2 9:00AM;pick ddlScheduleType Maintenance", "You can not Schedule a Instructor with Maintenance Scheduling.")]
        [InlineData("staff", "", "pick ddlScheduleType Maintenance", "You must Schedule a(n) Aircraft with Maintenance Scheduling.")]
        [InlineData("pilot", "RequireEstHours=1", "pick lstAircraft 0;pick ddlStartTime 6:00AM", "You must enter in Estimated Flight Hours")]
        [InlineData("pilot", "RequireScheduleFunctionID=1", "pick lstAircraft 0;pick ddlStartTime 6:00AM", "You must enter Schedule Type")]
        public void IsValidStopsTheSaveWithItsMessage(string login, string fields, string commands, string message)
        {
            using var phone = SignOn(login, fields);
            // The table's row count is taken first, so the test can show that the refused save
            // wrote nothing.
            var count = harness.Store.T("Schedule").Count;
            phone.Run("menu My Schedule");
            phone.Run("tap btnAdd");
            if (commands != "") Run(phone, commands);
            var screen = phone.Run("tap btnSave");
            Assert.Contains($"- Label \"{message}\"", screen);
            // A failed check must keep the user on the Schedule page, with the message in a label.
            Assert.IsType<Pages.Schedule>(phone.CurrentPage);
            Assert.Equal(count, harness.Store.T("Schedule").Count);
        }

        [Theory]
        [InlineData("pilot", "pick lstAircraft N102DR Dalnair DT-6 IFR;pick ddlStartTime 10:00AM")]
        [InlineData("charter", "type txtSearch Trav;row listCustomers 0;pick lstAircraft N205RA Riacraft Jet 3;pick ddlStartTime 9:00AM")]
        public void AFailedSaveLeavesThePageToCorrectAndSaveAgain(string login, string commands)
        {
            using var phone = SignOn(login);
            var count = harness.Store.T("Schedule").Count;
            phone.Run("menu My Schedule");
            // An estimate of "one" is not a number, so the save fails with an error alert, not a
            // message label.
            Run(phone, $"tap btnAdd;{commands};type EstDuration one");
            Assert.Contains("alert \"Error\"", phone.Run("tap btnSave"));
            phone.Run("answer OK");
            // After the error the page must stay usable: Save enabled and the aircraft list still
            // filled.
            Assert.True(phone.Find<Button>("btnSave").IsEnabled);
            Assert.NotEmpty(phone.Find<Picker>("lstAircraft").Items);
            // The same picks are made again, now with a numeric estimate, before the second save.
            Run(phone, $"{commands};type EstDuration 1");
            Assert.Contains("\"Saved Record\"", phone.Run("tap btnSave"));
            var saved = harness.Store.T("Schedule").Skip(count).ToList();
            Assert.NotEmpty(saved);
            saved.ForEach(r => r["Deleted"] = 1);   // the other tests' lists stay as they were
        }

        [Theory]
        [InlineData("pilot", false)]       // users may not book a checkride
        [InlineData("instructor", true)]   // instructors may
        public void ABookingsFunctionLocksItsTypeByTheUsersOwnFlag(string login, bool enabled)
        {
            // Seeded booking 1001 is given function 3 for this test only. The finally block sets
            // it back to 1 so other tests sharing the store see the seed.
            foreach (var r in Rows(1001)) r["ScheduleFunctionID"] = 3;
            try
            {
                using var phone = SignOn(login);
                phone.Run("menu My Schedule");
                phone.Run("row listActivitys " + phone.Find<ListView>("listActivitys").ItemsSource.Cast<Models.Activity>().ToList().FindIndex(a => a.ID == 1001));
                // Whether the type picker can be changed follows the signed-on user's own flag, as
                // the inline data notes.
                Assert.Equal(enabled, phone.Find<Picker>("ddlScheduleType").IsEnabled);
            }
            finally { foreach (var r in Rows(1001)) r["ScheduleFunctionID"] = 1; }
        }

        /// <summary>
        /// Each case checks the page's own type list, while the app-wide App.scheduleFunctionList
        /// must still hold the function; only the page's copy is pruned.
        /// </summary>
        [Theory]
        [InlineData("pilot", "", "Checkride", false)]
        [InlineData("instructor", "", "Checkride", true)]
        [InlineData("staff", "", "Checkride", true)]
        [InlineData("lina", "", "Positioning", false)]    // ScheduleCharter
        [InlineData("lina", "Instructor=1", "Positioning", true)]   // an instructor's new charter booking has no function yet
        public void SecureFormPrunesFunctionsOfNonStaffOnThePagesOwnList(string login, string fields, string function, bool shown)
        {
            using var phone = SignOn(login, fields);
            phone.Run("menu My Schedule");
            phone.Run("tap btnAdd");
            Assert.Equal(shown, phone.Find<Picker>("ddlScheduleType").Items.Contains(function));
            Assert.Contains(App.scheduleFunctionList.scheduleFunctions, f => f.Description == function);
        }
    }
}
