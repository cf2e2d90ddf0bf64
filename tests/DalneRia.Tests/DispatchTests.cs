/*
 * Signs on as staff, pilot or charter users and drives the Dispatch pages: the dispatch list,
 * aircraft and instructor dispatches, validation messages, and charter trips whose legs use
 * From/To airport search and time suggestions. Index finds a list row by its text on the screen,
 * so rows are chosen by content rather than position. Charter writes the block adjustments into
 * company 2's settings in the shared store before signing on, and those values stay for later
 * tests on the same fixture. Each result is checked on the screen and in the server's store,
 * through the Store.Int, Store.Dec and Store.Date readers.
 */
using System;
using System.Globalization;
using System.Linq;
using DalneRia.Api;
using DalneRia.Device;
using DalneRia.Pages;
using Xamarin.Forms;
using Xunit;
using static DalneRia.Tests.Harness;

namespace DalneRia.Tests
{
    public class DispatchTests : IClassFixture<Harness>
    {
        readonly Harness harness;
        public DispatchTests(Harness harness) { this.harness = harness; }

        /// <summary>Index of the first list row on the screen holding every part.</summary>
        static int Index(Phone phone, params string[] parts)
        {
            // Rows print as two spaces, then "[n]". For "  [12] Student, Sam", the substring from
            // index 3 up to ']' is "12". First throws if no row holds every part.
            var line = phone.Screen().Split('\n').First(l => l.StartsWith("  [") && parts.All(l.Contains));
            return int.Parse(line.Substring(3, line.IndexOf(']') - 3));
        }

        Phone Charter(decimal outAdj, decimal inAdj)
        {
            // The adjustments are tenths of an hour, so 0.2 adds 12 minutes and 0.1 adds 6; they
            // are set before sign-on.
            var settings = harness.Store.ById("Company", 2)["Settings"];
            settings["BlockOutAdj"] = outAdj;
            settings["BlockInAdj"] = inAdj;
            var phone = harness.SignOn("charter");
            phone.Run("menu Dispatch");
            return phone;
        }

        [Fact]
        public void DispatchListOpensAircraftOrInstructorDispatchesAndDeletes()
        {
            using var phone = harness.SignOn("staff");
            phone.Run("menu Dispatch");
            // An aircraft row opens the Dispatch page, while a pilot-and-instructor row opens
            // DispatchInstructor.
            phone.Run("row listDispatch " + Index(phone, "Dalnair DT-4"));
            Assert.IsType<Pages.Dispatch>(phone.CurrentPage);
            phone.Run("back");
            phone.Run("row listDispatch " + Index(phone, "Student, Sam", "Teacher, Irene"));
            Assert.IsType<DispatchInstructor>(phone.CurrentPage);
            phone.Run("back");
            Assert.Contains("== Add Dispatch [DispatchInstructor] ==", phone.Run("tap btnAdd"));
            phone.Run("back");
            phone.Run($"context listDispatch {Index(phone, "Student, Sam", "Teacher, Irene")} Delete");
            // The two OKs answer the delete confirm and the result alert; the row must leave the
            // list, and dispatch 3 must leave the store.
            Assert.DoesNotContain("Teacher, Irene", Run(phone, "answer OK;answer OK"));
            Assert.Null(harness.Store.ById("Dispatch", 3));
        }

        [Fact]
        public void DispatchFromABookingSavesTotalsAndIsDeletedFromTheList()
        {
            using var phone = harness.SignOn("pilot");
            // btnDismiss and its OK clear the message Home opens for this user.
            Run(phone, "tap btnDismiss;answer OK;menu My Schedule");
            phone.Run("row listActivitys " + Index(phone, "DT-6 IFR"));
            phone.Run("tap btnDispatch");
            phone.Run("type EndHobbs 4412.2");
            Run(phone, "type EndTach 3891.3");
            // The totals come from the typed end readings against the booking's begin readings,
            // and the instructor flight time follows the Hobbs total of 1.5.
            Assert.Equal(new[] { "1.5", "1.2", "1.5" }, new[] { "TotalHobbs", "TotalTach", "InstructorFlightTime" }.Select(n => phone.Find<Entry>(n).Text));
            Assert.True(phone.Find<Switch>("Closed").IsToggled);
            Run(phone, "tap btnSave;answer OK;back;menu Dispatch");
            var saved = harness.Store.T("Dispatch").Single(d => Store.Int(d, "ScheduleID") == 1004);
            // The end tach is stored as EndTach1 and the instructor time as InstructorTime; Closed
            // is saved as 1, and the instructor is 3.
            Assert.Equal((4412.2m, 3891.3m, 1.5m, 1, 3), (Store.Dec(saved, "EndHobbs").Value, Store.Dec(saved, "EndTach1").Value,
                Store.Dec(saved, "InstructorTime").Value, Store.Int(saved, "Closed"), Store.Int(saved, "InstructorID")));

            phone.Run("row listDispatch " + Index(phone, "DT-6 IFR"));
            // Deleting from the dispatch's own page, then confirming and dismissing, removes both
            // the list row and the stored record for schedule 1004.
            Assert.DoesNotContain("DT-6 IFR", Run(phone, "tap btnDelete;answer OK;answer OK"));
            Assert.DoesNotContain(harness.Store.T("Dispatch"), d => Store.Int(d, "ScheduleID") == 1004);
        }

        [Fact]
        public void InstructorDispatchTakesItsPilotFromPilotListAndIsSaved()
        {
            using var phone = harness.SignOn("staff");
            // The pilot is chosen from the search list, and btnPilot then shows that name.
            Run(phone, "menu Dispatch;tap btnAdd;tap btnPilot;type txtSearch Stu;row listPilots 0");
            Assert.Equal("Student, Sam", phone.Find<Button>("btnPilot").Text);
            var list = Run(phone, "pick lstInstructors Instructor, Ivan;type InstructorGroundTime 1.5;tap btnSave;answer OK");
            Assert.Contains(list.Split('\n'), l => l.Contains("Student, Sam") && l.Contains("Instructor, Ivan"));
            // An instructor dispatch has no aircraft, so PlaneID stays null.
            Assert.Contains(harness.Store.T("Dispatch"), d => Store.Int(d, "PilotID") == 4 && Store.Int(d, "InstructorID") == 2
                && Store.Int(d, "PlaneID") == null && Store.Dec(d, "InstructorGroundTime") == 1.5m);
        }

        [Fact]
        public void CharterLegsAreEditedAddedWithAirportSearchAndSavedWithTheirHeader()
        {
            using var phone = Charter(0.2m, 0.1m);
            phone.Run("row listDispatch " + Index(phone, "Ria Valley Surveys"));
            // Leg row 1 takes its On and In from the suggestions: the stored DateIn of 14:16 is an
            // On of 14:10 plus the 0.1 h (6 min) in-adjustment.
            Run(phone, "row listLegs 1;type txtEndHobbs 4524.4;type txtOff 1240;type txFuelUsed 400;tap btnOnAutoFill;tap btnInAutoFill;tap btnSave");
            // Airports can be found by code (XDL) or by name (lake), and each row reads code |
            // name.
            Assert.Contains("[0] XDLN | Dalne Municipal", Run(phone, "tap btnAdd;type txtFrom XDL"));
            Assert.Contains("[0] XLAK | Lakeside Strip", Run(phone, "row listFrom 0;type txtTo lake"));
            Run(phone, "row listTo 0;type txtEndHobbs 4525.0;type txtOut 00:40;type txtOff 00:50;type txtOn 01:25;type txtIn 01:30");
            // The first btnSave puts the leg into the trip's list; the second saves the trip and
            // its legs to the store.
            Assert.Contains("XDLN | XLAK", phone.Run("tap btnSave"));
            Assert.Contains("Saved Record", phone.Run("tap btnSave"));
            var legs = harness.Store.T("Dispatch").Where(d => Store.Int(d, "DispatchHeaderID") == 1).ToList();
            // The header ends with three legs, one of them the new leg from airport 1 (XDLN) to
            // airport 4 (XLAK).
            Assert.Equal(3, legs.Count);
            var leg = legs.Single(d => Store.Int(d, "ID") == 12);
            Assert.Equal((4524.4m, 400m), (Store.Dec(leg, "EndHobbs").Value, Store.Dec(leg, "FuelUsed").Value));
            Assert.Equal(DateTime.Today.AddHours(14).AddMinutes(16), Store.Date(leg, "DateIn"));
            Assert.Contains(legs, d => Store.Int(d, "FromAirportID") == 1 && Store.Int(d, "ToAirportID") == 4);
        }

        [Fact]
        public void ScheduleCharterDispatchOpensANewTripWhoseLegSavedTwiceIsOneLeg()
        {
            using var phone = harness.SignOn("charter");
            // The charter user picks a pilot first, and My Schedule then lists that pilot's
            // bookings.
            Run(phone, "menu My Schedule;type txtSearch Cap;row listPilots 0");
            phone.Run("row listActivitys " + Index(phone, "Jet 3"));
            // Dispatching a booking opens a new trip that already holds one leg.
            Assert.Contains("listLegs ListView 1 rows", phone.Run("tap btnDispatch"));
            Run(phone, "row listLegs 0;type txtFrom XNT;row listFrom 0;type txtTo XRI;row listTo 0;type txtEndHobbs 2212.0;tap btnSave");
            // Opening that leg again and saving it must replace it, not add a second.
            Assert.Contains("listLegs ListView 1 rows", Run(phone, "row listLegs 0;tap btnSave"));
            Run(phone, "tap btnSave;answer OK");
            var header = harness.Store.T("DispatchHeader").Single(h => Store.Int(h, "ScheduleID") == 2004);
            // The store holds one header for schedule 2004 with exactly one leg under it, and that
            // leg's BeginLandings is 1501.
            var leg = Assert.Single(harness.Store.T("Dispatch"), d => Store.Int(d, "DispatchHeaderID") == Store.Int(header, "ID"));
            Assert.Equal(1501, Store.Int(leg, "BeginLandings"));
        }

        [Theory]
        [InlineData("type EndHobbs 1230", "Ending Hobbs time must be greater than beginning hobbs time.")]
        [InlineData("type EndTach 975", "Ending Tach must be greater than beginning tach.")]
        [InlineData("tap imgBeginHobbs", "Hobbs and Tach Times must be numeric or zero.")]
        [InlineData("toggle Closed", "You have not entered in the Instructors Flight Time.")]
        [InlineData("tap imgInstructor;type InstructorGroundTime 1", "You must select an Instructor if you enter an Instructors flight or ground time.")]
        public void InvalidDispatchShowsTheMessageAndSavesNothing(string commands, string message)
        {
            // Each row's commands break one rule on the page of the DT-4 dispatch. The save must
            // show that message as a label, stay on the page, and leave dispatch 1's
            // UpdateDateTime null, proving nothing was written.
            using var phone = harness.SignOn("staff");
            phone.Run("menu Dispatch");
            phone.Run("row listDispatch " + Index(phone, "Dalnair DT-4"));
            Run(phone, commands);
            Assert.Contains($"- Label \"{message}\"", phone.Run("tap btnSave"));
            Assert.IsType<Pages.Dispatch>(phone.CurrentPage);
            Assert.Null(Store.Get(harness.Store.ById("Dispatch", 1), "UpdateDateTime"));
        }

        // Leg 13: Out 08:00, Off 08:10, Hobbs 2209.8 to 2210.8 (60 minutes). BlockOutAdj and BlockInAdj are tenths of an hour.
        [Theory]
        [InlineData(0.2, 0.1, "08:08 09:20 09:26", "08:02 09:02 09:08")]
        public void AutoFillTimesAddTheBlockAdjustments(decimal outAdj, decimal inAdj, string afterOff, string afterOut)
        {
            // With 0.2 and 0.1: Off 08:20 gives Out 08:08 (12 min before), On 09:20 (60 Hobbs
            // minutes after) and In 09:26 (6 min after On). Then Out 07:50 gives Off 08:02, On
            // 09:02 and In 09:08.
            using var phone = Charter(outAdj, inAdj);
            // The trip is found by yesterday's date in MM/dd/yyyy.
            phone.Run("row listDispatch " + Index(phone, DateTime.Today.AddDays(-1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
            // Use drops the four-character "Use " prefix of each suggestion button, leaving only
            // the time.
            string Use(params string[] buttons) => string.Join(" ", buttons.Select(b => phone.Find<Button>(b).Text.Substring(4)));
            Run(phone, "row listLegs 0;type txtOff 08:20;type txFuelUsed 1");
            Assert.Equal(afterOff, Use("btnOutAutoFill", "btnOnAutoFill", "btnInAutoFill"));
            Run(phone, "type txtOut 07:50;type txFuelUsed 2");
            Assert.Equal(afterOut, Use("btnOffAutoFill", "btnOnAutoFill", "btnInAutoFill"));
        }

        // The trip's only leg left at 08:00 on its date; a new leg's times roll to the next day where they fall before the time before them.
        [Theory]
        [InlineData("07:00", "07:10", "08:00", "08:05", 1, 1)]
        [InlineData("09:00", "09:10", "10:00", "10:05", 0, 0)]
        [InlineData("23:40", "23:50", "00:20", "00:25", 0, 1)]
        public void NewLegTimesRollToTheNextDay(string @out, string off, string on, string @in, int outDays, int inDays)
        {
            // Out 07:00 falls before the 08:00 leg, so Out and In roll to the next day, while
            // 09:00 rolls nothing. At 23:40, Out stays on the trip's date, but On 00:20 falls
            // before Off 23:50, so In rolls.
            using var phone = Charter(0.2m, 0.1m);
            var date = DateTime.Today.AddDays(-1);
            phone.Run("row listDispatch " + Index(phone, date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)));
            var trip = (DispatchCharter)phone.CurrentPage;
            Run(phone, $"tap btnAdd;type txtFrom XNT;row listFrom 0;type txtTo XDL;row listTo 0;type txtEndHobbs 2212.0;" +
                $"type txtOut {@out};type txtOff {off};type txtOn {on};type txtIn {@in};tap btnSave");
            // The legs are read from the page's dispatchList: the new leg is last, and the trip
            // now has two.
            var leg = trip.dispatchList.dispatches.Last();
            Assert.Equal(2, trip.dispatchList.dispatches.Count);
            Assert.Equal(date.AddDays(outDays), Convert.ToDateTime(leg.DateOut).Date);
            Assert.Equal(date.AddDays(inDays), Convert.ToDateTime(leg.DateIn).Date);
        }

        [Fact]
        public void AFirstLegSavedAgainKeepsItsDayAndItsCounts()
        {
            using var phone = Charter(0.2m, 0.1m);
            phone.Run("row listDispatch " + Index(phone, "Ria Valley Surveys"));
            var trip = (DispatchCharter)phone.CurrentPage;
            // Saving leg 0 unchanged must keep its DateOut at today 10:15 and its landings and
            // cycles at 1.
            Run(phone, "row listLegs 0;tap btnSave");
            Assert.Equal(DateTime.Today.AddHours(10).AddMinutes(15), Convert.ToDateTime(trip.dispatchList.dispatches[0].DateOut));
            Assert.Equal((1, 1), ((int)trip.dispatchList.dispatches[0].Landings, (int)trip.dispatchList.dispatches[0].Cycles));
        }

        [Fact]
        public void LegTimesAreFormattedOnceAndSuggestionsWaitForTheirInputs()
        {
            using var phone = Charter(0.2m, 0.1m);
            phone.Run("row listDispatch " + Index(phone, "Ria Valley Surveys"));
            Run(phone, "tap btnAdd;type txtBeginHobbs 4522.9;type txtEndHobbs 4524.4;type txFuelUsed 1");
            Assert.False(phone.Find<Button>("btnOnAutoFill").IsVisible);   // no Off time to count from
            Run(phone, "tap imgEndHobbs;type txtOn 1300;type txFuelUsed 2");
            Assert.Equal("", phone.Find<Entry>("txtEndHobbs").Text);       // nor to count End Hobbs from
            // Out typed as 930 and then as 9:30 must both end as 09:30, with no exception from
            // reformatting a time already formatted.
            var screen = Run(phone, "type txtOut 930;type txFuelUsed 3;type txtOut 9:30;type txFuelUsed 4");
            Assert.Equal("09:30", phone.Find<Entry>("txtOut").Text);
            Assert.DoesNotContain("exception", screen);
            // After imgBeginHobbs the save raises an Error alert; once it is answered, btnSave
            // must be enabled again.
            Assert.Contains("alert \"Error\"", Run(phone, "type txtFrom XNT;row listFrom 0;type txtTo XDL;row listTo 0;tap imgBeginHobbs;tap btnSave"));
            phone.Run("answer OK");
            Assert.True(phone.Find<Button>("btnSave").IsEnabled);
        }

        [Fact]
        public void HobbsTenthsGiveTheSameSuggestionWithADecimalComma()
        {
            using var phone = Charter(0.2m, 0.1m);
            // Only the number separators change, and the clone keeps en-US dates. The culture is
            // set through OnLoop because CurrentCulture belongs to each thread.
            var comma = (CultureInfo)CultureInfo.GetCultureInfo("en-US").Clone();   // its dates as before
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            phone.OnLoop(() => CultureInfo.CurrentCulture = comma);
            phone.Run("row listDispatch " + Index(phone, "Ria Valley Surveys"));
            // 4524,4 minus 4522,9 is 1.5 h, or 90 minutes, so Off 12:40 must suggest On 14:10, as
            // with a decimal point; the screen is the failure message.
            Run(phone, "tap btnAdd;type txtBeginHobbs 4522,9;type txtEndHobbs 4524,4;type txtOff 1240;type txFuelUsed 1");
            Assert.True("Use 14:10" == phone.Find<Button>("btnOnAutoFill").Text, phone.Screen());
        }
    }
}
