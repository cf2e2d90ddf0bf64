/*
 * A weekly flight schedule page: a web view shows the schedule for one party (an aircraft or an
 * instructor), a date picker chooses the week, and a horizontal strip of dates mirrors the picker.
 * The page reads the party from application properties when it is built, and later from the
 * App.Weekly values when OnAppearing finds App.RefreshSelf set. Picking a date in the picker or in
 * the strip reloads the web view and realigns the strip. Actions coming back from the web page
 * open an edit or add schedule page.
 */
namespace DalneRia.Pages
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;

    using DalneRia.Models;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Test : ContentPage
    {
        /// <summary>
        /// Zero here and in PartyId means no party has been chosen, which LoadData treats as a
        /// request to show the prompt message instead of a schedule.
        /// </summary>
        public int PartyTypeId;
        public int PartyId;
        public ObservableCollection<ScheduleDate> colDates { get; set; }

        public Test()
        {
            this.InitializeComponent();

            this.Title = "Custom Schedule";

            // Only the partyId key is checked, so the casts of partyTypeId and desc assume those
            // keys were stored alongside it.
            if (Application.Current.Properties.ContainsKey("partyId"))
            {
                this.PartyId = (int)Application.Current.Properties["partyId"];
                this.PartyTypeId = (int)Application.Current.Properties["partyTypeId"];
                this.Title = (string)Application.Current.Properties["desc"];
            }
            else
            {
                this.PartyId = 0;
                this.PartyTypeId = 0;
            }

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) => { this.Date_Clicked(); };
            this.imgSelectDate.GestureRecognizers.Add(tapGestureRecognizer);

            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) => { this.addSchedule_Clicked(); };
            this.imgAdd.GestureRecognizers.Add(tapGestureRecognizer);

            this.scheduleDate.DateSelected += this.scheduleDate_DateSelected;

            // Builds ten dates a week apart, starting fourteen days ago, so index 2 is the current
            // moment. If now is day 0, the strip holds days -14, -7, 0, 7 and so on up to 49. The
            // items keep the time of day from DateTime.Now, which is why later comparisons use
            // .Date.
            this.colDates = new ObservableCollection<ScheduleDate>();
            var startDay = DateTime.Now.AddDays(-14);
            for (var i = 0; i < 10; i++)
            {
                var date = new ScheduleDate();
                date._Date = startDay.AddDays(i * 7);
                this.colDates.Add(date);
            }
            this.cvDate.ItemsSource = this.colDates;

            // Points both the picker and the strip at index 2 before LoadData, so the first URL is
            // built for the current week.
            this.scheduleDate.Date = this.colDates[2]._Date;
            this.cvDate.SelectedItem = this.colDates[2];

            this.LoadData();
            this.DelayScrollTo();
        }

        /// <summary>
        /// One item in the date strip. Description shows the abbreviated day name and the month and
        /// day, so March 4 on a Monday reads "Mon 3-4" under an English culture.
        /// </summary>
        public class ScheduleDate
        {
            public string Description
            {
                get
                {
                    return this._Date.ToString("ddd M-d");
                }
            }

            public DateTime _Date { get; set; }
        }

        private void LoadData()
        {
            // The first address is a fixed message page asking the user to pick a party. The
            // second is built from the web user ID, the picker date, PartyId and PartyTypeId.
            if (this.PartyId == 0)
            {
                this.hybridWebView.Uri = "https://www.flightscheduling.example/v4.5/Flight.NET/public/mobilemessage.aspx?message=Please%20select%20an%20Aircraft%20or%20Instructor%20by%20tapping%20on%20the%20icon%20in%20the%20upper%20right%20corner%20of%20the%20screen.";
            }
            else
            {
                // The invariant culture keeps the slashes in MM/dd/yyyy, whatever date separator
                // the device culture uses.
                this.hybridWebView.Uri = "https://www.flightscheduling.example/v4.5/Flight.NET/public/weeklyschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + this.scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&ScheduledPartyID=" + this.PartyId.ToString() + "&PartyTypeID=" + this.PartyTypeId.ToString();
            }

            // The web page passes strings back through this action, and LoadSchedulePage turns
            // each one into navigation.
            this.hybridWebView.RegisterAction(data => this.LoadSchedulePage(data));
        }

        public void scheduleDate_DateSelected(object sender, EventArgs args)
        {
            // Clearing the shared flag stops a later OnAppearing from replacing the party and date
            // the user just chose.
            App.RefreshSelf = false;
            this.hybridWebView.Uri = "https://www.flightscheduling.example/v4.5/Flight.NET/public/weeklyschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + this.scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&ScheduledPartyID=" + this.PartyId.ToString() + "&PartyTypeID=" + this.PartyTypeId.ToString();
            this.hybridWebView.Refresh();

            // If the picked day falls outside the strip, the strip is rebuilt around it. The
            // rebuild starts fourteen days earlier, so index 2 is the picked day: picking day 100
            // gives days 86, 93, 100 and onward.
            if (this.scheduleDate.Date.Date > this.colDates[this.colDates.Count - 1]._Date || this.scheduleDate.Date.Date < this.colDates[0]._Date.Date)
            {
                this.colDates = new ObservableCollection<ScheduleDate>();
                var startDay = this.scheduleDate.Date.AddDays(-14);
                for (var i = 0; i < 10; i++)
                {
                    var date = new ScheduleDate();
                    date._Date = startDay.AddDays(i * 7);
                    this.colDates.Add(date);
                }
                this.cvDate.ItemsSource = this.colDates;
                this.cvDate.SelectedItem = this.colDates[2];
            }
            else
            {
                // Inside the range, a day only matches if it is one of the strip's weekly dates or
                // a day appended by the threshold handler. Any other day is rebuilt around in the
                // same way as above.
                var found = false;
                for (var i = 0; i < this.colDates.Count; i++)
                {
                    if (this.scheduleDate.Date.Date == this.colDates[i]._Date.Date)
                    {
                        this.cvDate.SelectedItem = this.colDates[i];
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    this.colDates = new ObservableCollection<ScheduleDate>();
                    var startDay = this.scheduleDate.Date.AddDays(-14);
                    for (var i = 0; i < 10; i++)
                    {
                        var date = new ScheduleDate();
                        date._Date = startDay.AddDays(i * 7);
                        this.colDates.Add(date);
                    }
                    this.cvDate.ItemsSource = this.colDates;
                    this.cvDate.SelectedItem = this.colDates[2];
                }
            }
        }

        private void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting the picker raises DateSelected when the day changes, and that handler
            // reloads the web view for the newly selected date.
            this.scheduleDate.Date = (e.CurrentSelection.FirstOrDefault() as ScheduleDate)._Date;
            this.cvDate.ScrollTo(this.cvDate.SelectedItem, null, ScrollToPosition.MakeVisible, false);
        }

        private void OnCollectionViewRemainingItemsThresholdReached(object sender, System.EventArgs e)
        {
            // Appends twenty dates one day apart, counted from the last item's date. Later picker
            // dates inside this range can then be matched directly.
            var startDay = this.colDates[this.colDates.Count - 1]._Date;
            for (var i = 0; i < 20; i++)
            {
                var date = new ScheduleDate();
                date._Date = startDay.AddDays(i);
                this.colDates.Add(date);
            }
        }

        private void view_Clicked(object sender, EventArgs args)
        {
            // ResourceSelect is pushed on the stack, and returning from it runs OnAppearing, which
            // reloads the page if App.RefreshSelf was set.
            var page = new ResourceSelect();
            page.Title = "Views";
            this.Navigation.PushAsync(page);
        }

        /// <summary>
        /// The data is either a bare integer, taken as the ID of an existing schedule to edit, or a
        /// pipe-separated record. In that record, field 1 holds a resource or pilot ID and field 2
        /// holds a party type.
        /// </summary>
        private void LoadSchedulePage(string data)
        {
            int i = 0;
            // Flight school apps open Schedule, and every other app type opens ScheduleCharter.
            // Each push is queued with BeginInvokeOnMainThread, so navigation runs on the UI
            // thread whatever thread the callback arrives on.
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eFlightSchool)
            {
                Device.BeginInvokeOnMainThread(() =>
                    {
                        Schedule page;
                        if (int.TryParse(data, out i))
                        {
                            page = new Schedule(data);
                            page.Title = "Edit Schedule";
                        }
                        else
                        {
                            var arr = data.Split('|');
                            var id = Convert.ToInt32(arr[1]);
                            var partyTypeId = Convert.ToInt32(arr[2]);
                            int partyId;
                            // The ID maps through the resource list only when it is found there
                            // and the party type is a plane; otherwise it maps through the pilot
                            // list. For example, plane ID 12 with PartyID 305 makes field 1 become
                            // "305".
                            if (App.resourceList.resources.Find(x => x.ID == id.ToString()) != null && partyTypeId == (int)Classes.EnumPartyType.ePlane)
                            {
                                partyId = Convert.ToInt32(App.resourceList.resources.Find(x => x.ID == id.ToString()).PartyID);
                            }
                            else
                            {
                                partyId = Convert.ToInt32(App.pilotList.pilots.Find(x => x.ID == id.ToString()).PartyID);
                            }
                            // Only field 1 takes the party ID, so the date and time keep their
                            // digits.
                            arr[1] = partyId.ToString();
                            data = string.Join("|", arr);
                            page = new Schedule(data);
                            page.Title = "Add Schedule";
                        }
                        this.Navigation.PushAsync(page);
                    });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                    {
                        ScheduleCharter page;
                        if (int.TryParse(data, out i))
                        {
                            page = new ScheduleCharter(data);
                            page.Title = "Edit Schedule";
                        }
                        else
                        {
                            var arr = data.Split('|');
                            var id = Convert.ToInt32(arr[1]);
                            var partyTypeId = Convert.ToInt32(arr[2]);
                            int partyId;
                            // Charter apps map the record's ID to a PartyID in the same way,
                            // through the resource list for a found plane and through the pilot
                            // list otherwise.
                            if (App.resourceList.resources.Find(x => x.ID == id.ToString()) != null && partyTypeId == (int)Classes.EnumPartyType.ePlane)
                            {
                                partyId = Convert.ToInt32(App.resourceList.resources.Find(x => x.ID == id.ToString()).PartyID);
                            }
                            else
                            {
                                partyId = Convert.ToInt32(App.pilotList.pilots.Find(x => x.ID == id.ToString()).PartyID);
                            }
                            arr[1] = partyId.ToString();
                            data = string.Join("|", arr);
                            page = new ScheduleCharter(data);
                            page.Title = "Add Schedule";
                        }
                        this.Navigation.PushAsync(page);
                    });
            }
        }

        private void addSchedule_Clicked()
        {
            // This test is on the charter type, while LoadSchedulePage tests the flight school
            // type. Here, app types other than charter get the Schedule page, which is given the
            // picker date as a string.
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eCharter)
            {
                var page = new ScheduleCharter(-1);
                page.Title = "Add Schedule";
                this.Navigation.PushAsync(page);
            }
            else
            {
                var page = new Schedule(this.scheduleDate.Date.ToString("MM/dd/yyyy"));
                page.Title = "Add Schedule";
                this.Navigation.PushAsync(page);
            }
        }

        private void Date_Clicked()
        {
            // Focusing the picker is how an image tap brings up the date dialog.
            this.scheduleDate.Focus();
        }

        private async void DelayScrollTo()
        {
            // The constructor does not await this method, so the scroll to the selected date
            // happens about one second after the page is built.
            await Task.Delay(1000);
            this.cvDate.ScrollTo(this.cvDate.SelectedItem, null, ScrollToPosition.MakeVisible, false);
        }

        protected override void OnAppearing()
        {
            // App.RefreshSelf marks that other code has stored a new party in App.WeeklyPartyID,
            // WeeklyPartyTypeID and WeeklyPartyDesc. The page adopts those values, reloads, and
            // clears the flag so the next appearance does not reload again.
            if (App.RefreshSelf)
            {
                this.IsBusy = true;
                this.PartyId = App.WeeklyPartyID;
                this.PartyTypeId = App.WeeklyPartyTypeID;
                this.Title = App.WeeklyPartyDesc;
                this.hybridWebView.Uri = "https://www.flightscheduling.example/v4.5/Flight.NET/public/weeklyschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + this.scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&ScheduledPartyID=" + this.PartyId.ToString() + "&PartyTypeID=" + this.PartyTypeId.ToString();
                this.hybridWebView.Refresh();
                App.RefreshSelf = false;
            }
            base.OnAppearing();
        }
    }
}
