/*
 * Drives the pilot pages through a scripted phone and checks two things: the screen text each
 * command returns, and the rows in the harness store. SignOn changes company 1's settings only for
 * the length of one sign-on, so a test can sign on under different rights. OpenFromList and
 * IndexOf find pages and list rows so that later commands can address them by position. Some tests
 * write straight to store rows before or after sign-on, to set up data the app will load or to
 * check what a save wrote back.
 */
using System;
using System.Linq;
using DalneRia.Device;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace DalneRia.Tests
{
    /// <summary>
    /// As an xUnit class fixture, one Harness instance is shared by every test in this class.
    /// </summary>
    public class PilotTests : IClassFixture<Harness>
    {
        readonly Harness harness;
        public PilotTests(Harness harness) { this.harness = harness; }

        /// <summary>
        /// Returns the store's live JObject for that table and id, so writing a field changes what
        /// the app will read next.
        /// </summary>
        JObject Row(string table, int id) => harness.Store.ById(table, id);

        /// <summary>Signs on with company 1's settings changed for this sign-on ("Name=1 ..."), past the pilot's message.</summary>
        internal static Phone SignOn(Harness harness, string login, string settings = "")
        {
            // The settings are changed in place. The original is deep-cloned first and put back in
            // the finally block, whether the sign-on returns or throws.
            var company = harness.Store.ById("Company", 1);
            var old = company["Settings"].DeepClone();
            // Each space-separated "key=value" pair sets one integer setting, so
            // "ValidateMedical=1 ValidateBiAnnual=1" sets two keys to 1. An empty string produces
            // no pairs, and Settings stays as it was.
            foreach (var kv in settings.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                company["Settings"][kv.Split('=')[0]] = int.Parse(kv.Split('=')[1]);
            try
            {
                return harness.SignOnPastMessage(login);
            }
            finally { company["Settings"] = old; }
        }

        /// <summary>
        /// Instance shortcut that passes this class's harness to the static SignOn.
        /// </summary>
        Phone SignOn(string login, string settings = "") => SignOn(harness, login, settings);

        /// <summary>
        /// Opens the Pilots menu, types the search and taps the first row, then returns the screen
        /// text after that tap. The result is either the opened page or an alert when the user may
        /// not see that pilot.
        /// </summary>
        static string OpenFromList(Phone phone, string search)
        {
            phone.Run("menu Pilots");
            phone.Run("type txtSearch " + search);
            return phone.Run("row listPilots 0");
        }

        /// <summary>
        /// Returns the position of the first ItemsSource item that matches, or -1 when none does.
        /// It reads the list through phone.OnLoop, and the result is used as the index in "row" and
        /// "context" commands.
        /// </summary>
        internal static int IndexOf<T>(Phone phone, string list, Func<T, bool> match)
        {
            var view = phone.Find<ListView>(list);
            return phone.OnLoop(() => ((System.Collections.IEnumerable)view.ItemsSource).Cast<T>().ToList().FindIndex(x => match(x)));
        }

        /// <summary>
        /// The same search opens the read-only page for a pilot login and the editable page for
        /// staff.
        /// </summary>
        [Theory]
        [InlineData("pilot", typeof(Pages.PilotReadOnly))]
        [InlineData("staff", typeof(Pages.Pilot))]
        public void PilotListSearchOpensThePageTheUsersRightsAllow(string login, Type page)
        {
            using var phone = SignOn(login);
            phone.Run("menu Pilots");
            // Typing filters the list at once; row 0 shows as "[0] Last, First".
            Assert.Contains("[0] Instructor, Ivan", phone.Run("type txtSearch Ivan"));
            OpenFromList(phone, "Pete");
            Assert.IsType(page, phone.CurrentPage);
            // Both page types name the first-name entry txtFirstName, so one assertion covers
            // both.
            Assert.Equal("Peter", phone.Find<Entry>("txtFirstName").Text);
        }

        [Fact]
        public void MyProfileLoadsAndSaveWritesTheServerRow()
        {
            using var phone = SignOn("pilot");
            var screen = phone.Run("menu My Profile");
            // Screen lines read as control name, control type, a number, then the shown value in
            // quotes.
            Assert.Contains("ddlLicenseType Picker 3 \"Private\"", screen);
            Assert.Contains("ddlMedicalClass Picker 3 \"3\"", screen);
            Assert.Contains("txtSignOn Entry \"pilot\"", screen);
            // The expected date is built in the current culture's short date format, matching the
            // seeded medical date 200 days ago.
            Assert.Contains("txtMedicalDate Entry \"" + DateTime.Today.AddDays(-200).ToShortDateString() + "\"", screen);
            // Both fields are read from the page's pilot model through OnLoop and compared as one
            // tuple.
            Assert.Equal((1, 440m), phone.OnLoop(() => (((Pages.Pilot)phone.CurrentPage).pilot.AccountID, ((Pages.Pilot)phone.CurrentPage).pilot.AccountBalance)));
            phone.Run("pick ddlLicenseType Commercial");
            phone.Run("pick ddlMedicalClass Basic Med");
            phone.Run("type txtLicenseNumber 777");
            Assert.Contains("alert \"Success\": \"Saved Pilot Record\"", phone.Run("tap btnSave"));
            var row = Row("Pilot", 1);
            // The picker texts are saved as keys: Commercial becomes PilotRatingID 3 and Basic Med
            // becomes MedicalClass 4.
            Assert.Equal((3, 4, "777"), ((int)row["PilotRatingID"], (int)row["MedicalClass"], (string)row["LicenseNumber"]));
            phone.Run("answer OK");
            phone.Run("menu Home");
            // Leaving for Home and coming back reloads the profile, so this proves the saved value
            // comes back as item 4.
            Assert.Contains("ddlMedicalClass Picker 4 \"Basic Med\"", phone.Run("menu My Profile"));
        }

        [Fact]
        public void MissingRequiredValuesShowTheAppsMessagesAndSaveNothing()
        {
            using var phone = SignOn("staff");
            OpenFromList(phone, "Pete");
            // The trailing space types an empty value, which clears the field.
            phone.Run("type txtFirstName ");
            phone.Run("type txtPassword ");
            var screen = phone.Run("tap btnSave");
            Assert.Contains("\"Invalid First Name\"", screen);
            Assert.Contains("\"Invalid Password\"", screen);
            // Only the two emptied fields get messages, no alert is shown, and the store row keeps
            // its old first name.
            Assert.DoesNotContain("Invalid Last Name", screen);
            Assert.DoesNotContain("alert", screen);
            Assert.Equal("Peter", (string)Row("Pilot", 1)["FirstName"]);
        }

        [Fact]
        public void JournalListsAddsAndDeletesEntries()
        {
            const string text = "Briefed the solo cross-country.";
            using var phone = SignOn("staff");
            OpenFromList(phone, "Pete");
            phone.OnLoop(() =>   // a tap on the journal before the pilot loads does nothing
            {
                // A new Pages.Pilot that was never pushed is tapped through its first gesture
                // recognizer. The lambda returns 0 only because OnLoop needs a result.
                var label = new Pages.Pilot(1).FindByName<Label>("lblJournalDetail");
                ((TapGestureRecognizer)label.GestureRecognizers[0]).SendTapped(label);
                return 0;
            });
            Assert.Contains("Good progress on crosswind landings", phone.Run("tap lblJournalDetail"));
            phone.Run("type txtLogEntry " + text);
            Assert.Contains("\"Saved Record\"", phone.Run("tap btnAdd"));
            var row = harness.Store.T("PartyLog").Single(r => (string)r["LogEntry"] == text);
            // The new row is filed under the opened pilot's party (11) and records the signed-on
            // staff party (10) as its writer.
            Assert.Equal((11, 10), ((int)row["PartyID"], (int)row["InsertPartyID"]));
            // OK dismisses the success alert and returns the list, which now shows the new entry.
            Assert.Contains(text, phone.Run("answer OK"));
            // Delete is addressed by the entry's current position; the next OK confirms it and
            // brings up "Deleted Record", and the last OK returns to the list.
            phone.Run($"context listPartyLog {IndexOf<Models.PartyLog>(phone, "listPartyLog", p => p.LogEntry == text)} Delete");
            Assert.Contains("\"Deleted Record\"", phone.Run("answer OK"));
            Assert.DoesNotContain(harness.Store.T("PartyLog"), r => (string)r["LogEntry"] == text);
            Assert.DoesNotContain(text, phone.Run("answer OK"));
        }

        [Fact]
        public void LogbookListEditsAddsAndDeletesThePilotsEntries()
        {
            using var phone = SignOn("pilot");
            // Logbook rows show as "[index] from - to".
            Assert.Contains("[0] XDLN - XDLN", phone.Run("menu Logbook"));
            phone.Run("row listLogbook 0");
            phone.Run("type txtNight ");
            Assert.Contains("alert \"Error\"", phone.Run("tap btnSave"));   // an emptied number: corrected and saved again
            phone.Run("answer OK");
            phone.Run("type txtNight 0.4");
            Assert.Contains("\"Saved Logbook Record\"", phone.Run("tap btnSave"));
            Assert.Equal(0.4m, (decimal)Row("Logbook", 1)["Night"]);
            phone.Run("answer OK");
            // Add opens an empty logbook page, titled "== Add New [Logbook] ==".
            Assert.Contains("== Add New [Logbook] ==", phone.Run("tap btnAdd"));
            phone.Run("type txtDay 1.3");
            phone.Run("tap btnSave");
            // Nullable casts let rows that lack these fields simply fail the match instead of
            // throwing.
            Assert.Contains(harness.Store.T("Logbook"), r => (int?)r["PilotID"] == 1 && (decimal?)r["Day"] == 1.3m);
            phone.Run("answer OK");
            // Logbook 2 is found by its ID, not by a fixed position, before the delete.
            phone.Run($"row listLogbook {IndexOf<Models.Logbook>(phone, "listLogbook", l => l.ID == 2)}");
            phone.Run("tap btnDelete");
            // After the delete is confirmed, the list no longer shows that route and the store row
            // is gone.
            Assert.DoesNotContain("XDLN - XRIA", phone.Run("answer OK"));
            Assert.Null(Row("Logbook", 2));
        }

        /// <summary>
        /// Each case pairs stored keys with the picker texts; keys of 0 show as "Select" in both
        /// pickers.
        /// </summary>
        [Theory]
        [InlineData(0, 0, "Select", "Select")]
        [InlineData(9, 4, "Student - Sport", "Basic Med")]
        [InlineData(8, 1, "Sport", "1")]
        public void LicenceTypeAndMedicalClassKeysMapToThePickersAndBack(int rating, int medical, string licence, string medicalClass)
        {
            var ivan = Row("Pilot", 2);
            ivan["PilotRatingID"] = rating; ivan["MedicalClass"] = medical;
            using var phone = SignOn("staff");
            OpenFromList(phone, "Ivan");
            Assert.Equal(licence, phone.Find<Picker>("ddlLicenseType").SelectedItem);
            Assert.Equal(medicalClass, phone.Find<Picker>("ddlMedicalClass").SelectedItem);
            // The stored keys are overwritten with -1 before Save, so the check below only passes
            // if the save wrote the picker values back.
            ivan["PilotRatingID"] = -1; ivan["MedicalClass"] = -1;
            phone.Run("tap btnSave");
            ivan = Row("Pilot", 2);
            Assert.Equal((rating, medical), ((int)ivan["PilotRatingID"], (int)ivan["MedicalClass"]));
        }

        /// <summary>
        /// disabled lists the disabled controls, space-separated, in the order of the names array.
        /// "" means every control is enabled, and null means opening is refused with an alert.
        /// journal is the expected visibility of grdJournal.
        /// </summary>
        [Theory]
        [InlineData("pilot", "", "profile", "txtLast141AnnualDate", false)]
        [InlineData("pilot", "ValidateMedical=1 ValidateBiAnnual=1", "profile", "ddlMedicalClass txtMedicalDate txtLastOnlineMedClassDate txtLastBiAnnualDate txtLast141AnnualDate", false)]
        [InlineData("instructor", "ValidateMedical=1", "profile", "", true)]
        [InlineData("instructor", "UsersCanViewContactInfo=0 InstructorsCanEditPilots=0", "Pete", "txtLast141AnnualDate btnSave", true)]
        [InlineData("pilot", "UsersCanViewContactInfo=0", "Ivan", null, false)]
        public void PilotPageLocksFieldsByTheUsersRights(string login, string settings, string open, string disabled, bool journal)
        {
            using var phone = SignOn(login, settings);
            // "profile" opens My Profile; any other value is a search in the Pilots list.
            var screen = open == "profile" ? phone.Run("menu My Profile") : OpenFromList(phone, open);
            // The refused case is also a Pilots page at this point; it goes back to the list only
            // after the alert is answered.
            Assert.IsType<Pages.Pilot>(phone.CurrentPage);
            if (disabled == null)
            {
                Assert.Contains("alert \"Error\": \"Unathorized Access...\"", screen);
                phone.Run("answer OK");
                Assert.IsType<Pages.PilotList>(phone.CurrentPage);
                return;
            }
            var names = new[] { "ddlLicenseType", "txtLicenseNumber", "ddlMedicalClass", "txtMedicalDate", "txtLastOnlineMedClassDate", "txtLastBiAnnualDate", "txtLast141AnnualDate", "btnSave" };
            // Joining in the names array's fixed order makes the expected string order-sensitive.
            Assert.Equal(disabled, string.Join(" ", names.Where(n => !phone.Find<VisualElement>(n).IsEnabled)));
            Assert.Equal(journal, phone.Find<Grid>("grdJournal").IsVisible);
        }

        /// <summary>
        /// Staff and instructors get a confirm prompt for entry 1, while an instructor gets an
        /// error for entry 2.
        /// </summary>
        [Theory]
        [InlineData("staff", 1, "Confirm")]
        [InlineData("instructor", 1, "Confirm")]
        [InlineData("instructor", 2, "Error")]
        public void JournalDeleteFollowsWhoWroteTheEntry(string login, int entry, string alert)
        {
            using var phone = SignOn(login, "UsersCanViewContactInfo=0");
            OpenFromList(phone, "Pete");
            phone.Run("tap lblJournalDetail");
            var screen = phone.Run($"context listPartyLog {IndexOf<Models.PartyLog>(phone, "listPartyLog", p => p.ID == entry)} Delete");
            Assert.Contains($"alert \"{alert}\"", screen);
            // Cancel the confirm, or dismiss the error; either way the row must still exist.
            phone.Run(alert == "Confirm" ? "answer Cancel" : "answer OK");
            Assert.NotNull(Row("PartyLog", entry));
        }

        [Fact]
        public void LogbookKeepsTheTypedTotalAndAnEmptyListSaysNoRecords()
        {
            using var phone = SignOn("staff");
            phone.Run("menu Logbook");
            phone.Run("type txtSearch Iren");
            // A search with no matches opens a logbook whose list holds a single "No Records" row.
            Assert.Contains("[0] No Records", phone.Run("row listPilots 0"));
            phone.Run("tap btnAdd");
            phone.Run("type txtDay 1.5");
            phone.Run("type txtNight 0.5");
            // The typed total (1.8) differs from day plus night (2.0), and the saved row keeps 1.8
            // with AircraftSEL 0.
            phone.Run("type txtTotalTime 1.8");
            var list = phone.Run("tap btnSave");
            // Single also checks that exactly one logbook row exists for pilot 3.
            var row = harness.Store.T("Logbook").Single(r => (int?)r["PilotID"] == 3);
            Assert.Equal((1.8m, 0m), ((decimal)row["TotalTime"], (decimal)row["AircraftSEL"]));
            Assert.Contains("Total Time | 1.8", list);
        }
    }
}
