/*
 * Shows one day's aircraft schedule as a web page in webView, keyed by the signed-in web user and
 * the date in the scheduleDate picker. Tapping the arrow images moves the picker by a day, and its
 * DateSelected handler then reloads the page and updates the title and weekday label.
 * App.RefreshSelf lets other pages request a reload for the next time this page appears.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AircraftSchedule : ContentPage
    {
        /// <summary>
        /// Backing field for DayDesc, the short weekday name that the page's bindings read.
        /// </summary>
        string strDayDesc;
        public string DayDesc
        {
            get { return strDayDesc; }
            set
            {
                strDayDesc = value;
                // Raises the change notice so bindings on this page refresh, since the page is its
                // own BindingContext.
                OnPropertyChanged("DayDesc");
            }
        }
        public AircraftSchedule()
        {
            try
            {
                InitializeComponent();
                BindingContext = this;
                IsBusy = true;
                // Set before the DateSelected handler is attached below, so this assignment does
                // not trigger a second load.
                scheduleDate.Date = DateTime.Now;

                DayDesc = scheduleDate.Date.ToString("ddd");

                LoadData();
                Title = DateTime.Now.ToShortDateString();

                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => { prevDay_Clicked(); };
                imgPrevDay.GestureRecognizers.Add(tap);

                tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => { nextDay_Clicked(); };
                imgNextDay.GestureRecognizers.Add(tap);

                tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => { Date_Clicked(); };
                imgSelectDate.GestureRecognizers.Add(tap);

                tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => { addSchedule_Clicked(); };
                imgAdd.GestureRecognizers.Add(tap);

                scheduleDate.DateSelected += scheduleDate_DateSelected;
            }
            catch (Exception)
            {
            }
        }
        public void LoadData()
        {
            // The date is formatted as MM/dd/yyyy with the invariant culture, so the order and
            // slashes stay fixed whatever the device culture.
            webView.Source = "https://www.flightportal.example/v4.5/flight.net/public/aircraftschedulemobile.aspx?webuserid=" + App.webUser.ID+"&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

            // Cleared as soon as Source is assigned, not when the page finishes loading.
            IsBusy = false;
        }

        public void prevDay_Clicked()
        {
            // Changing the picker's Date raises DateSelected, which reloads the schedule and
            // updates Title.
            scheduleDate.Date = scheduleDate.Date.AddDays(-1);
            DayDesc = scheduleDate.Date.ToString("ddd");
        }
        public void nextDay_Clicked()
        {
            scheduleDate.Date = scheduleDate.Date.AddDays(1);
            DayDesc = scheduleDate.Date.ToString("ddd");
        }
        public void scheduleDate_DateSelected(object sender, EventArgs args)
        {
            // Clears any pending refresh request so OnAppearing does not load the same data again.
            App.RefreshSelf = false;
            LoadData();
            Title = scheduleDate.Date.ToShortDateString();
            DayDesc = scheduleDate.Date.ToString("ddd");
        }

        void view_Clicked(object sender, EventArgs args)
        {
            CustomViewList customViewList = new CustomViewList();
            customViewList.Title = "Views";
            Navigation.PushAsync(customViewList);
        }
        void addSchedule_Clicked()
        {
            // Charter app users get the charter form and all other users get the regular schedule
            // form, both opened with -1.
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eCharter)
            {
                ScheduleCharter scheduleCharterPage = new ScheduleCharter(-1);
                scheduleCharterPage.Title = "Add Schedule";
                Navigation.PushAsync(scheduleCharterPage);
            }
            else
            {
                Schedule schedulePage = new Schedule(-1);
                schedulePage.Title = "Add Schedule";
                Navigation.PushAsync(schedulePage);
            }
        }
        void Date_Clicked()
        {
            // Focusing the picker opens its date dialog, and the chosen date comes back through
            // DateSelected.
            scheduleDate.Focus();
        }
        protected override void OnAppearing()
        {
            // Reloads only when another page has set the flag, then clears it so the reload
            // happens once.
            if (App.RefreshSelf)
            {
                IsBusy = true;
                LoadData();
                App.RefreshSelf = false;
            }
            base.OnAppearing();
        }
    }
}
