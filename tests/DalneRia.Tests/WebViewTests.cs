/*
 * Tests the schedule pages whose content is rendered in a hybrid web view. Web finds an element by
 * its text among the Android renderer's Clickables and clicks it by index. Booking reads the
 * pushed schedule page's schedule object dynamically, so one helper serves both the Schedule and
 * ScheduleCharter pages. The tests cover opening a booking or a free slot, the weekly and custom
 * views, and how the date strip grows, moves or is rebuilt. Another test reads slot data strings
 * and sets a Buddhist-calendar culture while picking dates.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using DalneRia.Device;
using Xamarin.Forms;
using Xunit;
using static DalneRia.Tests.Harness;

namespace DalneRia.Tests
{
    /// <summary>The schedule views in the HybridWebView: renderer, bridge, server pages, date strip.</summary>
    public class WebViewTests : IClassFixture<Harness>
    {
        readonly Harness harness;
        public WebViewTests(Harness harness) { this.harness = harness; }

        /// <summary>
        /// Formatted with the invariant culture, so the expected date at the slot check does not
        /// depend on the current culture.
        /// </summary>
        static readonly string Today = DateTime.Today.ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Signs on past the message and opens the named menu item.
        /// </summary>
        Phone Open(string login, string menu)
        {
            var phone = harness.SignOnPastMessage(login);
            phone.Run("menu " + menu);
            return phone;
        }

        /// <summary>Clicks the web view's first clickable element whose text starts with text.</summary>
        static string Web(Phone phone, string text)
        {
            // Finds the first clickable whose text starts with the given text, or -1 when none
            // does. The assertion then fails with the whole screen dumped.
            var index = phone.OnLoop(() => ((Android.Webkit.WebView)phone.Platform.GetRenderer(phone.Find<View>("hybridWebView")).View)
                .Clickables.ToList().FindIndex(e => e.TextContent.StartsWith(text)));
            Assert.True(index >= 0, $"\"{text}\" is not on the page:\n{phone.Screen()}");
            return phone.Run("web " + index);
        }

        /// <summary>
        /// dynamic because Schedule and ScheduleCharter pages each expose a schedule field without
        /// a shared type here.
        /// </summary>
        static dynamic Booking(Phone phone) => ((dynamic)phone.CurrentPage).schedule;

        /// <summary>
        /// Each case names a booking to open with its ScheduleID, and a free slot whose party the
        /// new booking must carry. page is the type name of the page that opens.
        /// </summary>
        [Theory]
        [InlineData("staff", "Daily Schedule", "N101DR 09:00", 1001, "N102DR free 06:00", 102, "Schedule")]
        [InlineData("staff", "Instructor Schedule", "Instructor, Ivan 09:00", 1001, "Teacher, Irene free 06:00", 13, "Schedule")]
        [InlineData("staff", "Aircraft Schedule", "N103DR 12:00", 1011, "N101DR free 11:00", 101, "Schedule")]
        [InlineData("staff", "Schedule By Party", "N102DR 14:00", 1003, "Instructor, Ivan free 11:00", 12, "Schedule")]
        [InlineData("charter", "Daily Schedule", "Captain, Carl 10:00", 2001, "N205RA free 05:00", 105, "ScheduleCharter")]
        [InlineData("charter", "Schedule By Party", "Captain, Carl 10:00", 2001, "N205RA free 05:00", 105, "ScheduleCharter")]
        public void DayViewOpensTappedBookingOrFreeSlot(string login, string menu, string booking, int id, string slot, int party, string page)
        {
            var phone = Open(login, menu);
            // The view's heading ends with today's date.
            Assert.Contains($" {DateTime.Today:ddd M/d/yyyy}\"", phone.Screen());
            Web(phone, booking);
            Assert.Equal(page, phone.CurrentPage.GetType().Name);
            Assert.Equal("Edit Schedule", phone.CurrentPage.Title);
            Assert.Equal(id, (long)Booking(phone).ScheduleID);
            phone.OnLoop(() => App.RefreshSelf = true);   // as a saved booking leaves it: the view reloads
            phone.Run("back");
            // After going back, the view must have finished reloading, not be left busy.
            Assert.False(phone.OnLoop(() => phone.CurrentPage.IsBusy));
            Web(phone, slot);
            Assert.Equal("Add Schedule", phone.CurrentPage.Title);
            Assert.Equal(party, (int)Booking(phone).ScheduledPartyID);
            // The slot text ends in its start time, so for "N102DR free 06:00" the expected start
            // is today at 06:00.
            Assert.Equal(DateTime.Parse(Today + " " + slot.Substring(slot.Length - 5)), DateTime.Parse((string)Booking(phone).StartDateTime));
            phone.Dispose();
        }

        [Fact]
        public void WeeklyShowsTheChosenPartyAndItsFreeSlotBooksThatParty()
        {
            var phone = Open("staff", "Weekly Schedule");
            Assert.Contains("Please select an Aircraft or Instructor", phone.Screen());
            phone.Run("tap changeview");
            phone.Run("toggle defaultPartyId");
            // Choosing a resource sets both the page title and the week heading.
            var screen = phone.Run("pick listResources N102DR Dalnair DT-6 IFR");
            Assert.Equal("N102DR", phone.CurrentPage.Title);
            Assert.Contains($"N102DR week of {DateTime.Today:ddd M/d/yyyy}", screen);
            Web(phone, $"{DateTime.Today.AddDays(1):ddd M/d} free 06:00");
            Assert.Equal(102, (int)Booking(phone).ScheduledPartyID);
            phone.Run("quit");
            App.WeeklyPartyID = App.WeeklyPartyTypeID = 0;   // a restart clears the app's statics
            App.WeeklyPartyDesc = null;

            // After the restart and the cleared statics, the view still opens on N102DR.
            phone = Open("staff", "Weekly Schedule");
            Assert.Equal("N102DR", phone.CurrentPage.Title);
            Web(phone, $"{DateTime.Today.AddDays(1):ddd M/d} 10:00-12:00");
            Assert.Equal(1004, (long)Booking(phone).ScheduleID);
            // Saving the edited booking returns to the same week view, which must not stay busy.
            Assert.Contains("N102DR week of", phone.Run("tap btnSave"));
            Assert.Equal("N102DR", phone.CurrentPage.Title);
            Assert.False(phone.OnLoop(() => phone.CurrentPage.IsBusy));
            phone.Dispose();
        }

        [Fact]
        public void CustomShowsTheViewChosenInTheViewList()
        {
            var phone = Open("staff", "Custom Schedule");
            Assert.Contains("N103DR 12:00", phone.Screen());
            phone.Run("tap changeview");
            // Row 1 of the view list switches to "All instructors", and the aircraft booking
            // disappears.
            var screen = phone.Run("row listViews 1");
            Assert.Contains("All instructors", screen);
            Assert.False(phone.OnLoop(() => phone.CurrentPage.IsBusy));
            Assert.DoesNotContain("N103DR", screen);
            Web(phone, "Teacher, Irene free");
            Assert.Equal(13, (int)Booking(phone).ScheduledPartyID);
            phone.Run("back");
            // Picking the strip's date item 11 keeps the chosen view.
            Assert.Contains("All instructors", phone.Run("row cvDate 11"));
            phone.Dispose();
        }

        [Theory]
        [InlineData("Daily Schedule", "", "Daily schedule")]
        [InlineData("Instructor Schedule", "", "Instructor schedule")]
        [InlineData("Aircraft Schedule", "", "Aircraft schedule")]
        [InlineData("Custom Schedule", "", "Front desk - all aircraft")]
        [InlineData("Schedule By Party", "", "Schedule by party")]
        [InlineData("Weekly Schedule", "tap changeview;pick listResources N102DR Dalnair DT-6 IFR", "N102DR week of")]
        public void ThePickedDateReachesThePageInABuddhistCalendarCulture(string menu, string commands, string title)
        {
            var phone = Open("staff", menu);
            // th-TH uses the Thai Buddhist calendar by default, but the date command passes an ISO
            // date.
            phone.OnLoop(() => CultureInfo.CurrentCulture = new CultureInfo("th-TH"));
            // Extra commands are separated by ';' and run through the harness's Run helper.
            if (commands != "") Run(phone, commands);
            var day = DateTime.Today.AddDays(5);
            Assert.Contains($"{title} {day:ddd M/d/yyyy}", phone.Run($"date scheduleDate {day:yyyy-MM-dd}"));
            phone.Dispose();
        }

        /// <summary>
        /// days is the expected gap between neighbouring strip dates: 1 for the day view, 7 for the
        /// weekly view.
        /// </summary>
        [Theory]
        [InlineData("Schedule By Party", 1)]
        [InlineData("Weekly Schedule", 7)]
        public void TheStripGrowsOnFromItsLastDay(string menu, int days)
        {
            var phone = Open("staff", menu);
            var strip = phone.Find<CollectionView>("cvDate");
            // Raising the threshold event grows the strip; every neighbouring pair must still
            // differ by days.
            phone.OnLoop(() => { strip.SendRemainingItemsThresholdReached(); return 0; });
            var dates = phone.OnLoop(() => ((IEnumerable)strip.ItemsSource).Cast<dynamic>().Select(d => ((DateTime)d._Date).Date).ToList());
            // Zip pairs each date with the one before it.
            Assert.All(dates.Skip(1).Zip(dates), p => Assert.Equal(days, (p.First - p.Second).Days));
            phone.Dispose();
        }

        /// <summary>
        /// data is either a ScheduleID or "time|party|field". Parties 101 and 102 get
        /// ScheduleTypeID 1 and parties 13 and 12 get 2, whatever the last field is. Empty data
        /// makes a new booking with no party.
        /// </summary>
        [Theory]
        [InlineData("1004", 1004L, null, null)]
        [InlineData(" 7:00AM|101|2", -1L, 101, 1)]
        [InlineData(" 7:00AM|13|1", -1L, 13, 2)]
        [InlineData(" 7:00AM|102|0", -1L, 102, 1)]
        [InlineData(" 7:00AM|12|0", -1L, 12, 2)]
        [InlineData("", -1L, null, null)]
        public void ScheduleReadsSlotData(string data, long id, int? party, int? type)
        {
            var phone = Open("staff", "Home");
            // Data that is not an ID gets a date three days ahead put in front, which the date
            // picker must then show.
            if (!data.StartsWith("1")) data = DateTime.Today.AddDays(3).ToString("MM/dd/yyyy") + data;
            phone.OnLoop(() => phone.CurrentPage.Navigation.PushAsync(new Pages.Schedule(data)));
            phone.WaitIdle();
            var booking = Booking(phone);
            Assert.Equal(id, (long)booking.ScheduleID);
            // Booking 1004 already belongs to party 102 and starts tomorrow.
            Assert.Equal(party ?? (id > 0 ? 102 : null), (int?)booking.ScheduledPartyID);
            if (type != null) Assert.Equal(type, (int?)booking.ScheduleTypeID);
            Assert.Equal(DateTime.Today.AddDays(id > 0 ? 1 : 3), phone.Find<DatePicker>("dpStartDate").Date);
            phone.Dispose();
        }

        /// <summary>
        /// After picking a date days ahead, the strip's selected index and first date are checked.
        /// Daily +5 keeps the strip starting at -10, so index 15 is +5. Daily +40 rebuilds it from
        /// +30, so index 10 is +40. Weekly +7 starts at -14, so index 3 is +7. Weekly +3 starts at
        /// -11, so index 2 is +3.
        /// </summary>
        [Theory]
        [InlineData("Daily Schedule", 5, 15, -10)]
        [InlineData("Daily Schedule", 40, 10, 30)]
        [InlineData("Weekly Schedule", 7, 3, -14)]
        [InlineData("Weekly Schedule", 3, 2, -11)]
        public void DateChangeMovesOrRebuildsTheStrip(string menu, int days, int selected, int first)
        {
            var phone = Open("staff", menu);
            var screen = phone.Run($"date scheduleDate {DateTime.Today.AddDays(days):yyyy-MM-dd}");
            var strip = phone.Find<CollectionView>("cvDate");
            var items = phone.OnLoop(() => ((IEnumerable)strip.ItemsSource).Cast<dynamic>().ToList());
            // The selected strip item must carry the picked date.
            Assert.Equal(DateTime.Today.AddDays(days), ((DateTime)phone.OnLoop(() => ((dynamic)strip.SelectedItem)._Date)).Date);
            Assert.Equal(selected, items.IndexOf(phone.OnLoop(() => strip.SelectedItem)));
            Assert.Equal(DateTime.Today.AddDays(first), ((DateTime)items[0]._Date).Date);
            if (menu == "Daily Schedule") Assert.Contains($"Daily schedule {DateTime.Today.AddDays(days):ddd M/d/yyyy}", screen);
            phone.Dispose();
        }
    }
}
