/*
 * Shows one party's weekly schedule in a web view whose address is built from a start date, the
 * party and party type ids, and the current web user's id. The constructor reads the party from
 * application properties when the "partyId" key exists, then wires taps on four images and the
 * date picker's selection event. Each navigation action changes startDate and then calls LoadData,
 * which replaces the web view source. OnAppearing takes a party supplied through App fields when
 * App.RefreshSelf is set, and opens a resource selection page after a delay while no party is
 * chosen.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeeklySchedule : ContentPage
    {
        public DateTime startDate;
        public int PartyTypeId;
        public int PartyId;

        public WeeklySchedule()
        {
            InitializeComponent();

            this.BindingContext = this;
            IsBusy = true;
			startDate = DateTime.Now;
            // Only "partyId" is checked; "partyTypeId" and "desc" are then read and cast directly,
            // so they must be stored alongside it.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("partyId"))
            {
                PartyId = (int)Xamarin.Forms.Application.Current.Properties["partyId"];
                PartyTypeId = (int)Xamarin.Forms.Application.Current.Properties["partyTypeId"];
                Title = (string)Xamarin.Forms.Application.Current.Properties["desc"];
                LoadData();
            }

            var tapPrev = new TapGestureRecognizer();
            tapPrev.Tapped += (s, e) =>
            {
                prevWeek_Clicked();
            };
            imgPrevDay.GestureRecognizers.Add(tapPrev);

            var tapNext = new TapGestureRecognizer();
            tapNext.Tapped += (s, e) =>
            {
                nextWeek_Clicked();
            };
            imgNextDay.GestureRecognizers.Add(tapNext);

            var tapSelectDate = new TapGestureRecognizer();
            tapSelectDate.Tapped += (s, e) =>
            {
                Date_Clicked();
            };
            imgSelectDate.GestureRecognizers.Add(tapSelectDate);

            var tapAdd = new TapGestureRecognizer();
            tapAdd.Tapped += (s, e) =>
            {
                addSchedule_Clicked();
            };
            imgAdd.GestureRecognizers.Add(tapAdd);

            scheduleDate.DateSelected += scheduleDate_DateSelected;
        }

        public void LoadData()
        {
            // The invariant culture keeps the MM/dd/yyyy date in that exact form whatever the
            // device's regional settings.
            webView.Source = "https://www.scheduling-service.example/mobilewebviews/weeklyschedulemobile.aspx?ScheduleDate=" + startDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "&ScheduledPartyID=" + PartyId.ToString() + "&PartyTypeID=" + PartyTypeId.ToString() + "&WebUseriD=" + App.webUser.ID;
            IsBusy = false;
        }

        public void prevWeek_Clicked()
        {
            // Stepping from startDate.Date drops the time of day, so the new start is midnight
            // seven days earlier.
            startDate = startDate.Date.AddDays(-7);
			LoadData();
        }

        public void nextWeek_Clicked()
        {
            startDate = startDate.Date.AddDays(7);
            LoadData();
        }

        public void scheduleDate_DateSelected(object sender, EventArgs args)
        {
            // The picked date becomes the start as is, with no alignment to a particular weekday.
            startDate = scheduleDate.Date;
			LoadData();
        }

        void Date_Clicked()
        {
            // Focusing the picker opens its date dialog; the chosen date comes back through
            // scheduleDate_DateSelected.
            scheduleDate.Focus();
        }

        void addSchedule_Clicked()
        {
            // Charter app users get ScheduleCharter and all others get Schedule, both constructed
            // with -1.
            if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eCharter)
            {
                ScheduleCharter scheduleCharterPage = new ScheduleCharter(-1);
                scheduleCharterPage.Title = "Add Schedule";
                Navigation.PushAsync(scheduleCharterPage);
            }
            else {
                Schedule schedulePage = new Schedule(-1);
                schedulePage.Title = "Add Schedule";
                Navigation.PushAsync(schedulePage);
            }
        }

        void view_Clicked(object sender, EventArgs args)
        {
            ResourceSelect selectResources = new ResourceSelect();
            selectResources.Title = "Views";
            Navigation.PushAsync(selectResources);
        }

        protected override void OnAppearing()
        {
            // RefreshSelf is cleared after the reload, so later appearances keep the current party
            // until another page sets it again.
            if (App.RefreshSelf)
            {
                IsBusy = true;
                PartyId = App.WeeklyPartyID;
                PartyTypeId = App.WeeklyPartyTypeID;
                Title = App.WeeklyPartyDesc;
                LoadData();
                App.RefreshSelf = false;
            }
			base.OnAppearing();
            // PartyId stays 0 when neither the application properties nor the App fields supplied
            // a party.
            if (PartyId == 0)
            {
                WaitAndExecute(500);
			}
		}

        /// <summary>
        /// The call from OnAppearing is not awaited, so the page finishes appearing and the
        /// selection page is pushed after the delay.
        /// </summary>
        protected async System.Threading.Tasks.Task WaitAndExecute(int milisec)
        {
            await Task.Delay(milisec);
            ResourceSelect selectResources = new ResourceSelect();
            selectResources.Title = "Views";
            Navigation.PushAsync(selectResources);
            IsBusy = false;
        }
    }
}
