/*
 * Shows a strip of dates and a web view of the schedule for the chosen date and custom view, and
 * opens an add or edit schedule page on request. The constructor fills the strip with 31 days
 * around today, selects today and loads the web view. A tap in the strip sets the date picker, and
 * the picker's DateSelected handler rebuilds the web view URL and reloads it. Requests sent back
 * from the web view go to LoadSchedulePage, which chooses Schedule or ScheduleCharter from
 * App.webUser.AppTypeID. OnAppearing reloads only while App.RefreshSelf is set.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DalneRia.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomSchedule2 : ContentPage
    {
        /// <summary>
        /// Items behind cvDate; scheduleDate_DateSelected replaces it with a new collection, so
        /// cvDate.ItemsSource must be assigned again whenever that happens.
        /// </summary>
        public ObservableCollection<ScheduleDate> colDates { get; set; }

        public class ScheduleDate
        {
            /// <summary>
            /// Uses the current culture for the weekday, so the fifth day of the third month shows
            /// as its short weekday name followed by 3-5.
            /// </summary>
            public string Description { get { return _Date.ToString("ddd M-d"); } }
            public DateTime _Date { get; set; }
        };

        /// <summary>
        /// Sent as CustomViewID in every web view URL; OnAppearing may replace it with
        /// App.CustomViewID.
        /// </summary>
        private int customViewId = 0;

        public CustomSchedule2()
        {
            InitializeComponent();
            Title = "Custom Schedule";
            // Starts with the user's default custom view; CustomViewList picks another through
            // App.CustomViewID, read when this page shows again.
            customViewId = App.webUser.DefaultCustomViewID;
            App.CustomViewID = customViewId;
            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) => { Date_Clicked(); };
            imgSelectDate.GestureRecognizers.Add(gestureRecognizer);
            gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) => { addSchedule_Clicked(); };
            imgAdd.GestureRecognizers.Add(gestureRecognizer);

            scheduleDate.DateSelected += scheduleDate_DateSelected;
            colDates = new ObservableCollection<ScheduleDate>();

            // Keeps the current time of day, and with 31 entries starting ten days back, index 10
            // is today.
            DateTime baseDate = DateTime.Now.AddDays(-10);

            for (int i = 0; i < 31; i++)
            {
                ScheduleDate sd = new ScheduleDate() { _Date = baseDate.AddDays(i) };
                colDates.Add(sd);
            }
            cvDate.ItemsSource = colDates;
            scheduleDate.Date = colDates[10]._Date;
            cvDate.SelectedItem = colDates[10];
           
            LoadData();
            DelayScrollTo();
        }

        private void LoadData()
        {
            // The invariant culture fixes the date as MM/dd/yyyy whatever the device locale, so
            // day 5 of month 3 is sent as 03/05 plus the four-digit year.
            hybridWebView.Uri = "https://www.flightportal.example/v4.5/Flight.NET/public/customschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&CustomViewID=" + this.customViewId;
            // Only registered here, so every message from the web view reaches LoadSchedulePage.
            hybridWebView.RegisterAction(data => LoadSchedulePage(data));
        }

        public void scheduleDate_DateSelected(object sender, EventArgs args)
        {
            // Clearing the flag keeps OnAppearing from reloading again unless something sets it
            // before this page shows next.
            App.RefreshSelf = false;
            hybridWebView.Uri = "https://www.flightportal.example/v4.5/Flight.NET/public/customschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&CustomViewID=" + this.customViewId;
            hybridWebView.Refresh();

            // Picking a date beyond the strip rebuilds it: if the strip runs from ten days back to
            // twenty ahead, picking twenty-five ahead makes a new strip from fifteen to forty-five
            // ahead, with the picked date at index 10. The upper check compares full date and
            // time, the lower one dates only.
            if (scheduleDate.Date.Date > colDates[colDates.Count - 1]._Date || scheduleDate.Date.Date < colDates[0]._Date.Date)
            {
                colDates = new ObservableCollection<ScheduleDate>();

                DateTime baseDate = scheduleDate.Date.AddDays(-10);

                for (int i = 0; i < 31; i++)
                {
                    ScheduleDate sd = new ScheduleDate() { _Date = baseDate.AddDays(i) };
                    colDates.Add(sd);
                }
                
                cvDate.ItemsSource = colDates;
                // Selecting index 10 runs OnCollectionViewSelectionChanged, which sets the picker
                // to that same date and centres it.
                cvDate.SelectedItem = colDates[10];
                return;
            }

            // Inside the range, the matching day is found by date only, ignoring time of day.
            for (int i = 0; i < colDates.Count; i++)
            {
                if (scheduleDate.Date.Date == colDates[i]._Date.Date)
                {
                    cvDate.SelectedItem = colDates[i];
                    return;
                }
            }
        }

        void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A changed picker date raises DateSelected, so a tap in the strip reloads the web
            // view through scheduleDate_DateSelected.
            scheduleDate.Date = (e.CurrentSelection.FirstOrDefault() as ScheduleDate)._Date;

            cvDate.ScrollTo(
                cvDate.SelectedItem,
                position: ScrollToPosition.Center);
        }

        void OnCollectionViewRemainingItemsThresholdReached(System.Object sender, System.EventArgs e)
        {
            // Extends the strip by 20 days after the last entry, e.g. a last entry twenty days
            // ahead adds twenty-one to forty ahead; later range checks use the new last entry.
            DateTime lastDate = colDates[colDates.Count - 1]._Date;

            for (int i = 0; i < 20; i++)
            {
                ScheduleDate sd = new ScheduleDate() { _Date = lastDate.AddDays(i + 1) };
                colDates.Add(sd);
            }
        }

        void view_Clicked(System.Object sender, System.EventArgs args)
        {
            CustomViewList customViewList = new CustomViewList();
            customViewList.Title = "Views";
            Navigation.PushAsync(customViewList);
        }

        private void LoadSchedulePage(string data)
        {
            int schId = 0;
            if (App.webUser.AppTypeID == (int)enumAppTypeID.eFlightSchool || App.webUser.AppTypeID == (int)enumAppTypeID.eResource)
            {
                // Navigation is posted to the main thread; the title is Edit when the web view
                // data parses as an integer, otherwise Add.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Schedule schedulePage = new Schedule(data);
                    if (int.TryParse(data, out schId))
                    {
                        schedulePage.Title = "Edit Schedule";
                    }
                    else
                    {
                        schedulePage.Title = "Add Schedule";
                    }
                    this.Navigation.PushAsync(schedulePage);
                });
            }
            else
            {
                // Every AppTypeID other than eFlightSchool and eResource opens the charter page.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ScheduleCharter scheduleCharterPage = new ScheduleCharter(data);
                    if (int.TryParse(data, out schId))
                    {
                        scheduleCharterPage.Title = "Edit Schedule";
                    }
                    else
                    {
                        scheduleCharterPage.Title = "Add Schedule";
                    }
                    this.Navigation.PushAsync(scheduleCharterPage);
                });
            }
        }

        void addSchedule_Clicked()
        {
            if (App.webUser.AppTypeID == (int)enumAppTypeID.eCharter)
            {
                // Charter pages get -1, while other app types get the picked date as text.
                ScheduleCharter scheduleCharterPage = new ScheduleCharter(-1);
                scheduleCharterPage.Title = "Add Schedule";
                Navigation.PushAsync(scheduleCharterPage);
            }
            else
            {
                Schedule schedulePage = new Schedule(this.scheduleDate.Date.ToString("MM/dd/yyyy"));
                schedulePage.Title = "Add Schedule";
                Navigation.PushAsync(schedulePage);
            }
        }
        
        void Date_Clicked()
        {
            // Focusing the picker opens its date dialog.
            scheduleDate.Focus();
        }

        async void DelayScrollTo()
        {
            // Waits one second after construction before centring the selected entry.
            await Task.Delay(1000);
            cvDate.ScrollTo(
                    cvDate.SelectedItem,
                    position: ScrollToPosition.Center);
        }

        protected override void OnAppearing()
        {
            if (App.RefreshSelf)
            {
                IsBusy = true;
                // Picks up a view chosen in CustomViewList before rebuilding the URL.
                customViewId = App.CustomViewID;
                hybridWebView.Uri = "https://www.flightportal.example/v4.5/Flight.NET/public/customschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&CustomViewID=" + this.customViewId;
                hybridWebView.Refresh();
                App.RefreshSelf = false;
                // The web view reports no end of its load, so the page is not left busy.
                IsBusy = false;
            }
            base.OnAppearing();
        }
    }
}
