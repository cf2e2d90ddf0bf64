/*
 * Shows a day-by-day schedule made of three parts: a horizontal strip of dates, a date picker, and
 * a hybrid web view that loads a schedule page for the chosen date, user and location. The picker
 * and the strip keep each other in step. Choosing a strip item sets the picker's date, and the
 * picker's DateSelected handler reloads the web view and selects the matching strip item,
 * rebuilding the strip around the date when it falls outside it. The web page sends back a string
 * through a registered action, and an edit or add page opens depending on whether that string
 * parses as an integer. App.RefreshSelf decides whether OnAppearing reloads the web view.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Collections.ObjectModel;

using DalneRia.Classes;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel.Design;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntireSchedule2 : ContentPage
    {
        /// <summary>
        /// One item in the date strip. Description uses the pattern "ddd M-d", so a Monday in
        /// March, day 4, shows as "Mon 3-4", with the day name following the current culture.
        /// </summary>
        public class ScheduleDate
        {
            public string Description
            {
                get
                {
                    return _Date.ToString("ddd M-d");
                }
            }

            public DateTime _Date { get; set; }
        }

        /// <summary>
        /// Backing list for cvDate. It is replaced wholesale when the picker jumps outside its
        /// range, and the threshold handler extends it at the end.
        /// </summary>
        public ObservableCollection<ScheduleDate> colDates { get; set; }

        public EntireSchedule2()
        {
            InitializeComponent();

            this.Title = "Entire Schedule";

            var tap = new TapGestureRecognizer();

            tap.Tapped += (s, e) =>
            {
                Date_Clicked();
            };

            imgSelectDate.GestureRecognizers.Add(tap);

            // A second recognizer is created because the first is already attached to
            // imgSelectDate.
            tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => { addSchedule_Clicked(); };
            imgAdd.GestureRecognizers.Add(tap);

            // wire-up the event here (not XAML), or else you'll get double reaction
            scheduleDate.DateSelected += scheduleDate_DateSelected;

            colDates = new ObservableCollection<ScheduleDate>();
            // Starting ten days back puts today at index 10 of the 31 items, with 10 days before
            // it and 20 after, which is why index 10 is used as the middle below.
            var startDate = DateTime.Now.AddDays(-10);
            for (int x = 0; x < 31; x++)
            {
                ScheduleDate date = new ScheduleDate();
                date._Date = startDate.AddDays(x);
                colDates.Add(date);
            }

            //collectionview ItemsSource
            cvDate.ItemsSource = colDates;

            //scheduleDate set by 10 day
            scheduleDate.Date = colDates[10]._Date;

            //show specific date in the middle of the collection
            cvDate.SelectedItem = colDates[10];

            // This runs after the picker date is set, so the first URL carries today's date.
            LoadData();

            // The scroll is deferred; see DelayScrollTo.
            DelayScrollTo();

        }

        private void LoadData()
        {
            // The date is formatted with the invariant culture as MM/dd/yyyy, so the query string
            // has the same shape whatever the device culture is.
            hybridWebView.Uri = "https://www.flight-booking.example/v4.5/Flight.NET/public/entireschedulemobile2.aspx?webuserid=" + App.webUser.ID
                                + "&ScheduleDate=" + (scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture)) + "&LocationId=" + App.webUser.LocationID;

            // Strings the web page sends back are routed to LoadSchedulePage.
            hybridWebView.RegisterAction(data => LoadSchedulePage(data));
        }

        public void scheduleDate_DateSelected(object sender, EventArgs args)
        {
            // Clearing the flag keeps OnAppearing from reloading again until something sets it
            // back to true.
            App.RefreshSelf = false;
            hybridWebView.Uri = "https://www.flight-booking.example/v4.5/Flight.NET/public/entireschedulemobile2.aspx?webuserid=" + App.webUser.ID
                                + "&ScheduleDate=" + (scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture)) + "&LocationId=" + App.webUser.LocationID;
            hybridWebView.Refresh();

            // A date outside the strip rebuilds it with the same 31-day shape centred on the
            // picked date, again putting that date at index 10.
            if (scheduleDate.Date.Date > colDates[colDates.Count - 1]._Date || scheduleDate.Date.Date < colDates[0]._Date.Date)
            {
                colDates = new ObservableCollection<ScheduleDate>();
                var startDate = scheduleDate.Date.AddDays(-10);
                for (int x = 0; x < 31; x++)
                {
                    ScheduleDate date = new ScheduleDate();
                    date._Date = startDate.AddDays(x);
                    colDates.Add(date);
                }

                //collectionview ItemsSource
                cvDate.ItemsSource = colDates;

                //show specific date in the middle of the collection
                cvDate.SelectedItem = colDates[10];
            }
            else
            {
                // Linear search for the picked day. Selecting it raises the selection-changed
                // handler, which writes the same date back to the picker.
                for(int x = 0; x < colDates.Count; x++)
                {
                    if(scheduleDate.Date.Date == colDates[x]._Date.Date)
                    {
                        cvDate.SelectedItem = colDates[x];
                        break;
                    }
                }
            }
            
        }

        void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting the picker's Date raises DateSelected when the value changes, which reloads
            // the web view for the tapped day.
            scheduleDate.Date = (e.CurrentSelection.FirstOrDefault() as ScheduleDate)._Date;
            cvDate.ScrollTo(cvDate.SelectedItem, position: ScrollToPosition.Center, animate: false);
        }

        void OnCollectionViewRemainingItemsThresholdReached(object sender, EventArgs e)
        {
            // Extends the strip forward only: if the last item is day N, days N+1 through N+20 are
            // appended.
            DateTime tdate = colDates[colDates.Count - 1]._Date;
            for (int x = 0; x < 20; x++)
            {
                ScheduleDate date = new ScheduleDate();
                date._Date = tdate.AddDays(x + 1);
                colDates.Add(date);
            }
        }

        /// <summary>
        /// Loads the schedule page.
        /// </summary>
        private void LoadSchedulePage(string data)
        {
            int scheduleID = 0;

            if (App.webUser.AppTypeID == (int)enumAppTypeID.eFlightSchool || App.webUser.AppTypeID == (int)enumAppTypeID.eResource)
            {
                // The callback from the web view may arrive off the UI thread, so the page is
                // created and pushed on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var view = new Schedule(data);
                    // A numeric string is taken as an existing schedule's ID, and anything else
                    // opens the add form. Both go to the same constructor.
                    if (int.TryParse(data, out scheduleID))
                    {
                        view.Title = "Edit Schedule";
                    }
                    else
                    {
                        view.Title = "Add Schedule";
                    }
                    this.Navigation.PushAsync(view);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var view = new ScheduleCharter(data);
                    if (int.TryParse(data, out scheduleID))
                    {
                        view.Title = "Edit Schedule";
                    }
                    else
                    {
                        view.Title = "Add Schedule";
                    }
                    this.Navigation.PushAsync(view);
                });
            }
        }

        private void addSchedule_Clicked()
        {
            // Every app type other than charter gets the Schedule page seeded with the picker's
            // date string. Charter gets ScheduleCharter with -1.
            if (App.webUser.AppTypeID != (int)enumAppTypeID.eCharter)
            {
                var view = new Schedule(scheduleDate.Date.ToString("MM/dd/yyyy"));
                view.Title = "Add Schedule";
                this.Navigation.PushAsync(view);
            }
            else
            {
                var view = new ScheduleCharter(-1);
                view.Title = "Add Schedule";
                this.Navigation.PushAsync(view);
            }
        }

        private void Date_Clicked()
        {
            // Focusing the picker opens its date dialog, so the image works as its button.
            scheduleDate.Focus();
        }

        private async void DelayScrollTo()
        {
            // The one-second wait gives the collection view time to lay out its items before
            // centring the selected one.
            await System.Threading.Tasks.Task.Delay(1000);
            cvDate.ScrollTo(cvDate.SelectedItem, position: ScrollToPosition.Center, animate: false);
        }

        protected override void OnAppearing()
        {
            // Reloading only when the flag is set avoids refreshing the web view each time the
            // page reappears.
            if (App.RefreshSelf)
            {
                IsBusy = true;

                hybridWebView.Uri = "https://www.flight-booking.example/v4.5/Flight.NET/public/entireschedulemobile2.aspx?webuserid=" + App.webUser.ID
                                    + "&ScheduleDate=" + (scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture))
                                    + "&LocationId=" + App.webUser.LocationID;
                hybridWebView.Refresh();

                App.RefreshSelf = false;
                // The web view reports no end of its load, so the page is not left busy.
                IsBusy = false;
            }
            base.OnAppearing();
        }
    }
}
