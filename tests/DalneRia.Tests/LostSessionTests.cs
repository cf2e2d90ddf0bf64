/*
 * Runs one page action per data row while the server's sessions are removed, then checks for the
 * error alert, no printed exception and a page no longer busy. It then retries after the alert to
 * show the page recovers. The first theory covers loads, searches and opens that report TimedOut;
 * the second covers saves and deletes that report Couldnt Save Record. Both feed Fails.
 */
using Xunit;
using static DalneRia.Tests.Harness;

namespace DalneRia.Tests
{
    /// <summary>
    /// A call that fails (here the server has lost the sessions, as after its restart) shows the
    /// app's error on the page that made it, not an exception, and the page works again once the
    /// session is back.
    /// </summary>
    public class LostSessionTests : IClassFixture<Harness>
    {
        readonly Harness harness;
        public LostSessionTests(Harness harness) { this.harness = harness; }

        /// <summary>
        /// The columns are the user, the commands that reach the page, the action that fails, the
        /// retry run after OK, and text the retry must show; an empty retry checks only the
        /// failure.
        /// </summary>
        [Theory]
        [InlineData("staff", "", "menu Dispatch", "refresh listDispatch", "Dalnair DT-4")]
        [InlineData("charter", "", "menu Dispatch", "refresh listDispatch", "Ria Valley Surveys")]
        [InlineData("staff", "", "menu Aircraft", "", "")]
        [InlineData("staff", "menu Aircraft", "row listResources 0", "", "")]
        [InlineData("staff", "menu Aircraft;row listResources 0", "tap btnSquawks", "", "")]
        [InlineData("staff", "menu Aircraft;row listResources 0", "tap btnRates", "", "")]
        [InlineData("charter", "menu Customers;type txtSearch Trav", "row listCustomers 0", "", "")]
        [InlineData("staff", "menu Pilots", "type txtSearch Pete", "", "")]
        [InlineData("pilot", "menu Pilots;type txtSearch Ivan", "row listPilots 0", "", "")]   // PilotReadOnly
        [InlineData("staff", "menu Custom Schedule", "tap changeview", "", "")]
        [InlineData("staff", "menu Weekly Schedule", "tap changeview", "", "")]
        [InlineData("pilot", "", "menu My Account", "", "")]
        [InlineData("pilot", "menu My Account", "row listAccountItems 0", "", "")]
        [InlineData("staff", "menu My Account", "type txtSearch Stu", "type txtSearch Stud", "[0] Student, Sam")]
        [InlineData("pilot", "", "menu My Profile", "", "")]
        [InlineData("pilot", "menu My Schedule", "refresh listActivitys", "refresh listActivitys", "N101DR Dalnair DT-4")]
        [InlineData("staff", "menu My Schedule", "type txtSearch Stu", "type txtSearch Stud", "[0] Student, Sam")]
        [InlineData("staff", "menu My Schedule;tap btnAdd", "type txtSearch Stu", "type txtSearch Stud", "[0] Student, Sam")]
        [InlineData("charter", "menu My Schedule;tap btnAdd", "type txtSearch Trav", "type txtSearch Trave", "[0] Traveller, Lina")]
        [InlineData("pilot", "", "menu Logbook", "", "")]
        [InlineData("pilot", "menu Logbook", "row listLogbook 0", "", "")]
        [InlineData("staff", "menu Logbook", "type txtSearch Stu", "type txtSearch Stud", "[0] Student, Sam")]
        [InlineData("staff", "menu Pilots;type txtSearch Pete;row listPilots 0", "tap lblJournalDetail", "", "")]
        public void TheErrorIsShownAndThePageWorksAgain(string login, string before, string after, string again, string shown) =>
            Fails(login, before, after, "TimedOut", again, shown);

        /// <summary>
        /// Here the retry repeats the failed save or delete, and its success text shows that it was
        /// sent again.
        /// </summary>
        [Theory]
        [InlineData("pilot", "menu My Profile", "tap btnSave", "tap btnSave", "Saved Pilot Record")]
        [InlineData("pilot", "menu My Schedule;row listActivitys 0", "tap btnDelete;answer OK", "tap btnDelete;answer OK", "Deleted Record")]
        [InlineData("staff", "menu Pilots;type txtSearch Pete;row listPilots 0;tap lblJournalDetail;type txtLogEntry Solo cleared",
            "tap btnAdd", "tap btnAdd", "Saved Record")]
        [InlineData("staff", "menu Pilots;type txtSearch Pete;row listPilots 0;tap lblJournalDetail",
            "context listPartyLog 0 Delete;answer OK", "context listPartyLog 0 Delete;answer OK", "Deleted Record")]
        public void AFailedSaveOrDeleteIsShownAndCanBeSentAgain(string login, string before, string after, string again, string shown) =>
            Fails(login, before, after, "Couldnt Save Record", again, shown);

        void Fails(string login, string before, string after, string error, string again, string shown)
        {
            using var phone = harness.SignOnPastMessage(login);
            // before runs while the sessions are still present, so only after meets the lost
            // sessions.
            if (before != "") Run(phone, before);
            var screen = harness.WithoutSessions(phone, after);
            Assert.Contains($"alert \"Error\": \"{error}\"", screen);
            Assert.DoesNotContain("! exception", screen);
            // IsBusy is read on the app loop, and it must be false after the failed call.
            Assert.False(phone.OnLoop(() => phone.CurrentPage.IsBusy));
            // The OK dismisses the error alert before the retry runs.
            if (again != "") Assert.Contains(shown, Run(phone, "answer OK;" + again));
        }
    }
}
