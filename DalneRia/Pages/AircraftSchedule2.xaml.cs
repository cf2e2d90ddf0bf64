/*
 * Shows an aircraft schedule as a remote web page inside a hybrid web view, with a horizontal
 * strip of selectable days and a date picker kept in step with each other. Picking a day in either
 * control sets the picker's date, whose DateSelected handler rebuilds the page URL for that day
 * and reloads the web view. The day strip starts as 31 days with the current day at index 10, and
 * grows forward by 20 days when the strip's remaining-items threshold is reached. Data posted back
 * from the web page opens an add or edit schedule screen. App.RefreshSelf, shared with the rest of
 * the app, decides whether the page reloads when it reappears.
 */
namespace DalneRia.Pages {
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;


    /// <summary>
    /// Class Pages.AircraftSchedule2.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AircraftSchedule2 : ContentPage {

        /// <summary>
        /// Bound to cvDate; its items are the days offered in the horizontal strip.
        /// </summary>
        public ObservableCollection<ScheduleDate> colDates { get; set; }

        public AircraftSchedule2() {
            InitializeComponent();
            Title = "Aircraft Schedule";

            TapGestureRecognizer dateTap = new TapGestureRecognizer();
            dateTap.Tapped += (s, e) => {
                Date_Clicked();
            };
            imgSelectDate.GestureRecognizers.Add(dateTap);

            scheduleDate.DateSelected += scheduleDate_DateSelected;

            colDates = new ObservableCollection<ScheduleDate>();
            // Ten days back plus 31 entries gives a window from ten days ago to twenty days ahead,
            // so index 10 is the current day.
            DateTime startDate = DateTime.Now.AddDays(-10);
            for (int i = 0; i < 31; i++) {
                ScheduleDate date = new ScheduleDate();
                date._Date = startDate.AddDays(i);
                colDates.Add(date);
            }
            cvDate.ItemsSource = colDates;
            scheduleDate.Date = colDates[10]._Date;
            cvDate.SelectedItem = colDates[10];

            LoadData();
            DelayScrollTo();
        }

        private void LoadData() {
            hybridWebView.Uri = "https://www.flightportal.example/v4.5/Flight.NET/public/aircraftschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&LocationId=" + App.webUser.LocationID.ToString();
            // The registered action receives strings posted by the web page and turns them into
            // navigation to a schedule screen.
            hybridWebView.RegisterAction(data => {
                LoadSchedulePage(data);
            });
        }

        public void scheduleDate_DateSelected(object sender, EventArgs args) {
            // The web view is refreshed right here, so a pending refresh request for OnAppearing
            // is cleared to avoid a second reload.
            App.RefreshSelf = false;
            hybridWebView.Uri = "https://www.flightportal.example/v4.5/Flight.NET/public/aircraftschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&LocationId=" + App.webUser.LocationID.ToString();
            hybridWebView.Refresh();

            // A date outside the strip rebuilds the whole 31-day window around it, keeping the
            // chosen day at index 10 as at start-up.
            if (scheduleDate.Date.Date > colDates[colDates.Count - 1]._Date || scheduleDate.Date.Date < colDates[0]._Date.Date) {
                colDates = new ObservableCollection<ScheduleDate>();
                DateTime startDate = scheduleDate.Date.AddDays(-10);
                for (int i = 0; i < 31; i++) {
                    ScheduleDate date = new ScheduleDate();
                    date._Date = startDate.AddDays(i);
                    colDates.Add(date);
                }
                cvDate.ItemsSource = colDates;
                cvDate.SelectedItem = colDates[10];
                return;
            }

            // Otherwise the matching day already in the strip is selected; if none matches, the
            // selection is left as it was.
            for (int i = 0; i < colDates.Count; i++) {
                if (scheduleDate.Date.Date == colDates[i]._Date.Date) {
                    cvDate.SelectedItem = colDates[i];
                    return;
                }
            }
        }

        private void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Setting the picker's date raises its DateSelected event when the date changes, and
            // that handler reloads the web view.
            scheduleDate.Date = (e.CurrentSelection.FirstOrDefault() as ScheduleDate)._Date;
            cvDate.ScrollTo(cvDate.SelectedItem, null, ScrollToPosition.Center, false);
        }

        private void OnCollectionViewRemainingItemsThresholdReached(object sender, EventArgs e) {
            // Appends the 20 days following the last entry, so the strip only extends forward;
            // earlier days come only from a rebuild.
            DateTime lastDate = colDates[colDates.Count - 1]._Date;
            for (int i = 0; i < 20; i++) {
                ScheduleDate date = new ScheduleDate();
                date._Date = lastDate.AddDays(i + 1);
                colDates.Add(date);
            }
        }

        private void LoadSchedulePage(string data) {
            // A numeric string is taken as the id of an existing entry to edit; any other string
            // opens the screen in add mode. Flight-school and resource app types use Schedule,
            // while every other type uses ScheduleCharter.
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eFlightSchool || App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eResource) {
                // Page creation and navigation are posted to the main thread, where Xamarin.Forms
                // expects UI changes to happen.
                Device.BeginInvokeOnMainThread(() => {
                    Schedule page = new Schedule(data);
                    if (int.TryParse(data, out int id)) {
                        page.Title = "Edit Schedule";
                    } else {
                        page.Title = "Add Schedule";
                    }
                    Navigation.PushAsync(page);
                });
                return;
            }

            Device.BeginInvokeOnMainThread(() => {
                ScheduleCharter page = new ScheduleCharter(data);
                if (int.TryParse(data, out int id)) {
                    page.Title = "Edit Schedule";
                } else {
                    page.Title = "Add Schedule";
                }
                Navigation.PushAsync(page);
            });
        }

        private void Date_Clicked() {
            scheduleDate.Focus();
        }

        private async void DelayScrollTo() {
            // The centring scroll waits one second so that it runs after the constructor has
            // returned and the strip has had time to lay out.
            await Task.Delay(1000);
            cvDate.ScrollTo(cvDate.SelectedItem, null, ScrollToPosition.Center, false);
        }

        protected override void OnAppearing() {
            // Only reloads when another part of the app has set RefreshSelf, then clears it so
            // later appearances do not reload again.
            if (App.RefreshSelf) {
                IsBusy = true;
                hybridWebView.Uri = "https://www.flightportal.example/v4.5/Flight.NET/public/aircraftschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&LocationId=" + App.webUser.LocationID.ToString();
                hybridWebView.Refresh();
                App.RefreshSelf = false;
                // The web view reports no end of its load, so the page is not left busy.
                IsBusy = false;
            }
            base.OnAppearing();
        }

        public class ScheduleDate {
            public string Description {
                get {
                    // Formats as the short day name and month-day, for example "Mon 3-7", using
                    // the current culture.
                    return _Date.ToString("ddd M-d");
                }
            }

            public DateTime _Date { get; set; }
        }
    }
}
