/*
 * Shows one day's schedule in a hybrid web view, with a horizontal strip of selectable dates and a
 * date picker kept in step. The constructor builds 31 dates starting ten days before now, selects
 * the eleventh (today), loads the web view and later centers the strip. Picking a date reloads the
 * web view and either moves the strip selection or rebuilds the strip around the new date.
 * Selecting in the strip sets the picker, which raises DateSelected when its date changes. The web
 * view calls back with a string that opens an edit or add page chosen by the user's app type, and
 * App.RefreshSelf gates a reload on reappearing.
 */
using DalneRia.Classes;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleByParty : ContentPage
    {
        /// <summary>
        /// Replaced wholesale when the picked date falls outside it, and extended in place by the
        /// threshold handler.
        /// </summary>
        public ObservableCollection<ScheduleDate> colDates { get; set; }
        public ScheduleByParty()
        {
            InitializeComponent();
            this.Title = "Entire Schedule";
            var imgSelectDateTapGestureRecognizer = new TapGestureRecognizer();
            imgSelectDateTapGestureRecognizer.Tapped += (s, e) => {
                Date_Clicked();
            };
            imgSelectDate.GestureRecognizers.Add(imgSelectDateTapGestureRecognizer);
            var imgAddTapGestureRecognizer = new TapGestureRecognizer();
            imgAddTapGestureRecognizer.Tapped += (s, e) => { addSchedule_Clicked(); };
            imgAdd.GestureRecognizers.Add(imgAddTapGestureRecognizer);

            scheduleDate.DateSelected += scheduleDate_DateSelected;
            colDates = new ObservableCollection<ScheduleDate>();
            var StartDate = DateTime.Now.AddDays(-10);
            for (int i = 0; i < 31; i++)
            {
                ScheduleDate date = new ScheduleDate();
                date._Date = StartDate.AddDays(i);
                colDates.Add(date);
            }
            cvDate.ItemsSource = colDates;
            // Index 10 is StartDate plus ten days, i.e. now, so picker and strip both start on
            // today.
            scheduleDate.Date = colDates[10]._Date;
            
            cvDate.SelectedItem = colDates[10];
            LoadData();
            DelayScrollTo();
        }

        private void LoadData()
        {

            hybridWebView.Uri = "https://www.flightdesk.example/v4.5/Flight.NET/public/ScheduleByPartyMobile.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            // Whatever string the web page sends back is handed to LoadSchedulePage.
            hybridWebView.RegisterAction(data => LoadSchedulePage(data));
        }
        
        public void scheduleDate_DateSelected(object sender, EventArgs args)
        {
            // Cleared so the next OnAppearing does not reload the web view a second time.
            App.RefreshSelf = false;
            hybridWebView.Uri = "https://www.flightdesk.example/v4.5/Flight.NET/public/ScheduleByPartyMobile.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            hybridWebView.Refresh();

            // Rebuilds the strip when the picked date lies outside it. For example, with a strip
            // covering March 1 to 31, picking April 15 gives a new strip of April 5 to May 5 with
            // April 15 at index 10.
            if (scheduleDate.Date.Date > colDates[colDates.Count - 1]._Date || scheduleDate.Date.Date < colDates[0]._Date.Date)
            {
                colDates = new ObservableCollection<ScheduleDate>();
                var StartDate = scheduleDate.Date.AddDays(-10);
                for (int i = 0; i < 31; i++)
                {
                    ScheduleDate date = new ScheduleDate();
                    date._Date = StartDate.AddDays(i);
                    colDates.Add(date);
                }
                cvDate.ItemsSource = colDates;
                cvDate.SelectedItem = colDates[10];
                return;
            }
            // Matches by calendar day only, since the strip's dates carry the time of day from
            // DateTime.Now.
            for (int i = 0; i < colDates.Count; i ++)
            {
                if (scheduleDate.Date.Date == colDates[i]._Date.Date)
                {
                    cvDate.SelectedItem = colDates[i];
                    break;
                }
            }

        }

        void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Null when the selection is cleared, in which case nothing changes.
            ScheduleDate ds = e.CurrentSelection.FirstOrDefault() as ScheduleDate;
            if (ds == null)
                return;
            scheduleDate.Date = ds._Date;
            cvDate.ScrollTo(cvDate.SelectedItem, null, ScrollToPosition.Center, false);
        }

        void OnCollectionViewRemainingItemsThresholdReached(object sender, EventArgs e)
        {
            // Appends 20 days after the current last one, e.g. a last date of May 5 adds May 6
            // through May 25.
            var lastDate = colDates[colDates.Count - 1]._Date;
            for (int i = 0; i < 20; i++)
            {
                ScheduleDate date = new ScheduleDate();
                date._Date = lastDate.AddDays(i + 1);
                colDates.Add(date);
            }
        }
        /// <summary>
        /// Data that parses as an integer opens the page titled for editing; any other string opens
        /// it titled for adding. Navigation is marshalled to the main thread in both branches.
        /// </summary>
        private void LoadSchedulePage(string data)
        {

            int scheduleid = 0;
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eFlightSchool || App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eResource)
            {
                Device.BeginInvokeOnMainThread(() => {
                    var page = new Schedule(data);
                    if (int.TryParse(data, out scheduleid))
                    {
                        page.Title = "Edit Schedule";
                    }
                    else
                    {
                        page.Title = "Add Schedule";
                    }
                    Navigation.PushAsync(page);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => {
                    var page = new ScheduleCharter(data);
                    if (int.TryParse(data, out scheduleid))
                    {
                        page.Title = "Edit Schedule";
                    }
                    else
                    {
                        page.Title = "Add Schedule";
                    }
                    Navigation.PushAsync(page);
                });
            }
        }
        private void addSchedule_Clicked()
        {
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eCharter)
            {
                // Charter users get a new record marked with -1; other app types get the picker's
                // date as an MM/dd/yyyy string.
                var page = new ScheduleCharter(-1);
                page.Title = "Add Schedule";
                Navigation.PushAsync(page);
            }
            else
            {
                var page = new Schedule(scheduleDate.Date.ToString("MM/dd/yyyy"));
                page.Title = "Add Schedule";
                Navigation.PushAsync(page);
            }
        }

        private void Date_Clicked()
        {
            scheduleDate.Focus();
        }
        /// <summary>
        /// Centers the selected date one second after construction rather than inside the
        /// constructor.
        /// </summary>
        private async void DelayScrollTo()
        {
            await System.Threading.Tasks.Task.Delay(1000);
            cvDate.ScrollTo(cvDate.SelectedItem, null, ScrollToPosition.Center, false);
        }
        protected override void OnAppearing()
        {
            // Reloads only when App.RefreshSelf is set, then clears it so later appearances skip
            // the reload.
            if (App.RefreshSelf)
            {
                IsBusy = true;
                hybridWebView.Uri = "https://www.flightdesk.example/v4.5/Flight.NET/public/ScheduleByPartyMobile.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                hybridWebView.Refresh();
                App.RefreshSelf = false;
                // The web view reports no end of its load, so the page is not left busy.
                IsBusy = false;
            }


            base.OnAppearing();
        }
        public class ScheduleDate
        {
            public string Description
            {
                // Gives a short label such as a three-letter day name followed by month and day,
                // e.g. "Tue 3-5" for March 5.
                get { return _Date.ToString("ddd M-d"); }
            }
            public DateTime _Date { get; set; }
        }
    }
}
