/*
 * Shows a day's instructor schedule in a web view and lets the user move the day back or forward,
 * pick a date, or open an add-schedule page. The date picker's date drives everything: changing it
 * fires DateSelected, which reloads the web view and updates the title and day label. Before
 * showing again, the page reloads only when the shared App.RefreshSelf flag is set.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstructorSchedule : ContentPage
    {
        string strDayDesc;
        /// <summary>
        /// Abbreviated weekday name of the picked date; raises a change notice so XAML bound to
        /// this page sees each new value.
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

        public InstructorSchedule()
        {
            try
            {
                InitializeComponent();

                // Binding to the page itself is what lets the XAML read DayDesc.
                BindingContext = this;
                IsBusy = true;

                // This runs before DateSelected is subscribed below, so it triggers no reload; the
                // data is loaded explicitly instead.
                scheduleDate.Date = DateTime.Now;

                DayDesc = scheduleDate.Date.ToString("ddd");

                LoadData();
                Title = DateTime.Now.ToShortDateString();

                TapGestureRecognizer tapGestureRecognizer1 = new TapGestureRecognizer();
                tapGestureRecognizer1.Tapped += (s, e) =>
                {
                    prevDay_Clicked();
                };
                imgPrevDay.GestureRecognizers.Add(tapGestureRecognizer1);

                TapGestureRecognizer tapGestureRecognizer2 = new TapGestureRecognizer();
                tapGestureRecognizer2.Tapped += (s, e) =>
                {
                    nextDay_Clicked();
                };
                imgNextDay.GestureRecognizers.Add(tapGestureRecognizer2);

                TapGestureRecognizer tapGestureRecognizer3 = new TapGestureRecognizer();
                tapGestureRecognizer3.Tapped += (s, e) =>
                {
                    Date_Clicked();
                };
                imgSelectDate.GestureRecognizers.Add(tapGestureRecognizer3);

                TapGestureRecognizer tapGestureRecognizer4 = new TapGestureRecognizer();
                tapGestureRecognizer4.Tapped += (s, e) =>
                {
                    addSchedule_Clicked();
                };
                imgAdd.GestureRecognizers.Add(tapGestureRecognizer4);

                this.scheduleDate.DateSelected += scheduleDate_DateSelected;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Adds the web user ID and the picker date to the schedule page query, with the date as
        /// two-digit month/day/year in invariant culture so the separators stay '/' in any locale.
        /// </summary>
        public void LoadData()
        {
            webView.Source = "https://www.scheduling.example/v4.5/Flight.NET/public/instructcorschedulemobile.aspx?webuserid="
                                    + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            IsBusy = false;
        }
        public void prevDay_Clicked()
        {
            // Changing the picker date raises DateSelected, which reloads the page and sets the
            // title.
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
            // Clears the flag because the page has just been reloaded for the new date.
            App.RefreshSelf = false;
            LoadData();
            Title = scheduleDate.Date.ToShortDateString();
            DayDesc = scheduleDate.Date.ToString("ddd");
        }
        void view_Clicked(object sender, EventArgs args)
        {
            var page = new CustomViewList();
            page.Title = "Views";
            Navigation.PushAsync(page);
        }
        void addSchedule_Clicked()
        {
            // Charter app users get the charter form; all other app types get the standard
            // schedule form.
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eCharter)
            {
                var page = new ScheduleCharter(-1);
                page.Title = "Add Schedule";
                Navigation.PushAsync(page);
            }
            else
            {
                var page = new Schedule(-1);
                page.Title = "Add Schedule";
                Navigation.PushAsync(page);
            }
        }
        void Date_Clicked()
        {
            // Focusing the date picker opens its date dialog.
            this.scheduleDate.Focus();
        }
        protected override void OnAppearing()
        {
            // Only reloads when the shared flag is set, then clears it so later appearances don't
            // reload again.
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
