/*
 * Shows one day's schedule as a web page loaded into a web view, with the user's ID, the chosen
 * date and a custom view ID passed as query values. The date picker holds the date. The arrow
 * images shift it by one day, and the calendar image focuses the picker. Each date change reloads
 * the page and refreshes the title and the weekday label. When the page reappears, a shared App
 * flag can request a reload using the view ID that App holds at that moment.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomSchedule : ContentPage
    {
        /// <summary>
        /// Starts at -1 until the constructor copies the user's default view. It is replaced from
        /// App.CustomViewID when a refresh is requested.
        /// </summary>
        int customViewId = -1;
        string strDayDesc;

        /// <summary>
        /// Raises a change notification so bound labels update. This works because the page is its
        /// own binding context.
        /// </summary>
        public string DayDesc {
            set {
                strDayDesc = value;
                OnPropertyChanged("DayDesc");
            }
            get {
                return strDayDesc;
            }
        }

        public CustomSchedule()
        {
            try
            {
                InitializeComponent();
                this.BindingContext = this;
                IsBusy = true;

                // The date is set before DateSelected is subscribed below, so this first value
                // does not fire the reload handler. LoadData is called directly instead.
                scheduleDate.Date = System.DateTime.Now;
                customViewId = App.webUser.DefaultCustomViewID;
                DayDesc = scheduleDate.Date.ToString("ddd");
                LoadData();

                // Set the title bar
                Title = System.DateTime.Now.ToShortDateString();

                // Image Images
                var tapGestureRecognizer1 = new TapGestureRecognizer();
                tapGestureRecognizer1.Tapped += (s, e) =>
                {
                    prevDay_Clicked();
                };
                imgPrevDay.GestureRecognizers.Add(tapGestureRecognizer1);

                var tapGestureRecognizer2 = new TapGestureRecognizer();
                tapGestureRecognizer2.Tapped += (s, e) =>
                {
                    nextDay_Clicked();
                };
                imgNextDay.GestureRecognizers.Add(tapGestureRecognizer2);

                var tapGestureRecognizer3 = new TapGestureRecognizer();
                tapGestureRecognizer3.Tapped += (s, e) =>
                {
                    Date_Clicked();
                };
                imgSelectDate.GestureRecognizers.Add(tapGestureRecognizer3);

                var tapGestureRecognizer4 = new TapGestureRecognizer();
                tapGestureRecognizer4.Tapped += (s, e) =>
                {
                    addSchedule_Clicked();
                };
                imgAdd.GestureRecognizers.Add(tapGestureRecognizer4);

                scheduleDate.DateSelected += scheduleDate_DateSelected;

            }
            catch (System.Exception)
            {

            }
        }

        public void LoadData()
        {
            // The date is formatted with the invariant culture, so it always comes out month first
            // with slashes, whatever the device culture.
            webView.Source = "https://www.flightportal.example/v4.5/flight.net/public/customschedulemobile.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&CustomViewID=" + customViewId;
            IsBusy = false;
        }

        public void prevDay_Clicked()
        {
            // Changing the picker's Date raises DateSelected, so the page reloads and the title
            // follows the new day.
            scheduleDate.Date = scheduleDate.Date.AddDays(-1);
            DayDesc = scheduleDate.Date.ToString("ddd");
        }

        public void nextDay_Clicked()
        {
            scheduleDate.Date = scheduleDate.Date.AddDays(1);
            DayDesc = scheduleDate.Date.ToString("ddd");
        }

        public void scheduleDate_DateSelected(object sender, System.EventArgs args)
        {
            // Clears the shared flag, so a later OnAppearing does not load the page a second time.
            App.RefreshSelf = false;
            LoadData();
            Title = scheduleDate.Date.ToShortDateString();
            DayDesc = scheduleDate.Date.ToString("ddd");
        }

        void view_Clicked(object sender, System.EventArgs args)
        {
            CustomViewList CustomViewListPage = new CustomViewList { Title = "Views" };
            Navigation.PushAsync(CustomViewListPage);
        }

        private void addSchedule_Clicked()
        {
            // Users of the charter app type get the charter form, and all others get the standard
            // form.
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eCharter)
            {
                ScheduleCharter SchedulePage = new ScheduleCharter(-1) { Title = "Add Schedule" };
                Navigation.PushAsync(SchedulePage);
            } else
            {
                Schedule SchedulePage = new Schedule(-1) { Title = "Add Schedule" };
                Navigation.PushAsync(SchedulePage);
            }

        }
        private void Date_Clicked()
        {
            // Focusing the picker lets the user choose a date through it.
            scheduleDate.Focus();
        }

        protected override void OnAppearing()
        {
            // The view ID is reread and the page reloaded only when the shared App.RefreshSelf
            // flag is true, and the flag is then reset.
            if (App.RefreshSelf)
            {
                IsBusy = true;
                customViewId = App.CustomViewID;
                LoadData();
                App.RefreshSelf = false;
            }

            base.OnAppearing();
        }
    }
}
