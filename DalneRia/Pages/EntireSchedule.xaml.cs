/*
 * Shows a day's schedule in a web view, loaded from a URL built from the current web user's ID and
 * the date picker's date. The previous and next arrows only move the picker's date. A reload
 * happens when the constructor runs, when the DateSelected handler runs, or when the page
 * reappears with App.RefreshSelf set. DayDesc is a bindable weekday label, and the page is its own
 * binding context.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntireSchedule : ContentPage
    {
        private string strDayDesc;
        /// <summary>
        /// Raises a change notification so bound views update, since the page itself is the
        /// BindingContext.
        /// </summary>
        public string DayDesc
        {
            get { return strDayDesc; }
            set
            {
                strDayDesc = value;
                OnPropertyChanged("DayDesc");
            }
        }
        public EntireSchedule()
        {
            try
            {                
                InitializeComponent();
                BindingContext = this;

                //when first load to this page, push to full screen, block any action until loaded complete
                IsBusy = true;

                scheduleDate.Date = DateTime.Now;
                // "ddd" gives the abbreviated weekday name in the current culture.
                DayDesc = scheduleDate.Date.ToString("ddd");
                // Called directly because DateSelected is not hooked up until the end of the
                // constructor, so setting the date above does not load anything.
                LoadData();
                Title = DateTime.Now.ToShortDateString();

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    prevDay_Clicked();
                };
                imgPrevDay.GestureRecognizers.Add(tapGestureRecognizer);

                tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    nextDay_Clicked();
                };
                imgNextDay.GestureRecognizers.Add(tapGestureRecognizer);

                tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    Date_Clicked();
                };
                imgSelectDate.GestureRecognizers.Add(tapGestureRecognizer);

                tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    addSchedule_Clicked();
                };
                imgAdd.GestureRecognizers.Add(tapGestureRecognizer);

                scheduleDate.DateSelected += scheduleDate_DateSelected;
            }
            catch (Exception)
            {
            }
        }
        public void LoadData()
        {
            // The date uses the invariant culture so the separators stay "/" whatever the device
            // locale; for example, the ninth day of the third month becomes "03/09/2024".
            webView.Source = "https://www.flightschedule.example/v4.5/flight.net/public/entireschedulemobile.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            IsBusy = false;
        }
        public void prevDay_Clicked()
        {
            // Only the date and label change here; any reload depends on the picker raising
            // DateSelected for this change.
            scheduleDate.Date = scheduleDate.Date.AddDays(-1d);
            DayDesc = scheduleDate.Date.ToString("ddd");
        }
        public void nextDay_Clicked()
        {
            scheduleDate.Date = scheduleDate.Date.AddDays(1d);
            DayDesc = scheduleDate.Date.ToString("ddd");
        }
        public void scheduleDate_DateSelected(object sender, EventArgs args)
        {
            // Cleared because the schedule is reloaded right below, which also drops any refresh
            // still pending from another page.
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
        private void addSchedule_Clicked()
        {
            // Charter app users get the charter form; all others get the general schedule form.
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eCharter)
            {
                ScheduleCharter charterPage = new ScheduleCharter(-1);
                charterPage.Title = "Add Schedule";
                Navigation.PushAsync(charterPage);
            }
            else
            {
                Schedule schedule = new Schedule(-1);
                schedule.Title = "Add Schedule";
                Navigation.PushAsync(schedule);
            }
        }
        private void Date_Clicked()
        {
            // Focusing the picker opens its date dialog.
            scheduleDate.Focus();
        }
        protected override void OnAppearing()
        {
            // when user change data in other page
            if (App.RefreshSelf)
            {
                // when load back to this page, push to full screen, block any action until loaded complete
                IsBusy = true;
                // Reloads at most once per change made elsewhere, because the flag is cleared
                // right after.
                LoadData();
                App.RefreshSelf = false;
            }

            base.OnAppearing();
        }
    }
}
