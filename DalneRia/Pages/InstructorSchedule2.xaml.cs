/*
 * Shows a schedule web page for one date inside a hybrid web view, beside a scrollable strip of
 * dates and a date picker that stay in step. The constructor builds 31 dates around today, selects
 * the eleventh, loads the web page and later scrolls the strip to that selection. Choosing a date
 * in the strip sets the picker, and the picker's handler reloads the web page and moves or
 * rebuilds the strip. Actions sent back from the web page open an add or edit page, and returning
 * here reloads the page when App.RefreshSelf is set.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalneRia.Classes;

namespace DalneRia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InstructorSchedule2 : ContentPage
	{
		/// <summary>
		/// One entry in the date strip; Description gives the abbreviated day name and month-day
		/// without leading zeros, so 4 March shows its day name followed by "3-4".
		/// </summary>
		public class ScheduleDate 
		{
			public string Description { get { return _Date.ToString("ddd M-d"); } }
			public DateTime _Date { get; set; }
			public ScheduleDate() { }
		}

		public ObservableCollection<ScheduleDate> colDates { get; set; }

		public InstructorSchedule2 ()
		{
			InitializeComponent ();

			this.Title = "Instructor Schedule";

			var imgSelectDateTap = new TapGestureRecognizer();
			imgSelectDateTap.Tapped += (s, e) => {
				Date_Clicked();
			};
			imgSelectDate.GestureRecognizers.Add(imgSelectDateTap);

			var imgAddTap = new TapGestureRecognizer();
			imgAddTap.Tapped += (s, e) => { addSchedule_Clicked(); };
			imgAdd.GestureRecognizers.Add(imgAddTap);

			scheduleDate.DateSelected += scheduleDate_DateSelected;

			colDates = new ObservableCollection<ScheduleDate>();
			// Starting ten days back puts today at index 10 of the 31 entries, which the selection
			// below depends on. Entries keep the current time of day, so later comparisons use
			// .Date.
			DateTime dtStart = DateTime.Now.AddDays(-10);
			for (int i = 0; i < 31; i++)
			{
				ScheduleDate dt = new ScheduleDate();
				dt._Date = dtStart.AddDays(i);
				colDates.Add(dt);
			}
			cvDate.ItemsSource = colDates;
			scheduleDate.Date = colDates[10]._Date;
			cvDate.SelectedItem = colDates[10];

			LoadData();
			DelayScrollTo();
		}

		private void LoadData()
		{
			hybridWebView.Uri = "https://app.flightdesk.example/v4.5/Flight.NET/public/instructorschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&LocationId=" + App.webUser.LocationID;
			// Each string the web page sends back is handed to LoadSchedulePage.
			hybridWebView.RegisterAction(data => LoadSchedulePage(data));
		}

		public void scheduleDate_DateSelected(object sender, EventArgs args)
		{
			// This handler reloads the web view itself.
			App.RefreshSelf = false;
			hybridWebView.Uri = "https://app.flightdesk.example/v4.5/Flight.NET/public/instructorschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&LocationId=" + App.webUser.LocationID;
			hybridWebView.Refresh();

			// A date outside the strip gets a fresh 31-day window starting ten days before it, so
			// index 10 is the picked date. For example, picking 1 June when the strip ends 20 May
			// gives 22 May to 21 June.
			if ((scheduleDate.Date.Date > colDates[colDates.Count - 1]._Date) || (scheduleDate.Date.Date < colDates[0]._Date.Date))
			{
				colDates = new ObservableCollection<ScheduleDate>();
				DateTime dtStart = scheduleDate.Date.AddDays(-10);
				for (int i = 0; i < 31; i++)
				{
					ScheduleDate dt = new ScheduleDate();
					dt._Date = dtStart.AddDays(i);
					colDates.Add(dt);
				}
				cvDate.ItemsSource = colDates;
				cvDate.SelectedItem = colDates[10];
			}
			else
			{
				// Inside the strip, the matching entry is found by calendar day.
				for (int i = 0; i < colDates.Count; i++)
				{
					if (scheduleDate.Date.Date == colDates[i]._Date.Date)
					{
						cvDate.SelectedItem = colDates[i];
						break;
					}
				}
			}
		}

		void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A cleared selection gives null and is ignored.
			ScheduleDate selected = e.CurrentSelection.FirstOrDefault() as ScheduleDate;
			if (selected == null)
				return;
            // Changing the picker's date raises scheduleDate_DateSelected, which reloads the web
            // view for the new date.
            scheduleDate.Date =  selected._Date;
			cvDate.ScrollTo(cvDate.SelectedItem, null, ScrollToPosition.Center, false);
		}

		void OnCollectionViewRemainingItemsThresholdReached(object sender, EventArgs e)
		{
			//when scrolled near the end, append more dates to the end
			DateTime dtStart = colDates[colDates.Count - 1]._Date;
			// Continues one day at a time after the current last entry, so a strip ending 20 May
			// grows to 9 June.
			for (int i = 0; i < 20; i++)
			{
				ScheduleDate dt = new ScheduleDate();
				dt._Date = dtStart.AddDays(i + 1);
				colDates.Add(dt);
			}
		}

		private void LoadSchedulePage(string data)
		{
			int scheduleID = 0;

			// Numeric data is an existing schedule ID and opens an edit page; any other text opens
			// an add page. Flight school and resource apps use Schedule, all others
			// ScheduleCharter.
			if (App.webUser.AppTypeID == (int)enumAppTypeID.eFlightSchool || App.webUser.AppTypeID == (int)enumAppTypeID.eResource)
            {
                // Navigation is marshalled to the main thread because the web view callback may
                // not run on it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Schedule scheduler = new Schedule(data);

					if (int.TryParse(data, out scheduleID))
						scheduler.Title = "Edit Schedule";
					else
						scheduler.Title = "Add Schedule";

                    Navigation.PushAsync(scheduler);
                });
            }
			else
            {
				Device.BeginInvokeOnMainThread(() =>
				{
					ScheduleCharter scheduler = new ScheduleCharter(data);

					if (int.TryParse(data, out scheduleID))
						scheduler.Title = "Edit Schedule";
					else
						scheduler.Title = "Add Schedule";

					Navigation.PushAsync(scheduler);
				});
			}
		}

		private void addSchedule_Clicked()
		{
			// Charter apps get -1; the others get the picked date as MM/dd/yyyy text formatted
			// with the current culture.
			if (App.webUser.AppTypeID == (int)enumAppTypeID.eCharter)
			{
				ScheduleCharter schedule = new ScheduleCharter(-1);
				schedule.Title = "Add Schedule";
				Navigation.PushAsync(schedule);
			}
			else
			{
				Schedule schedule = new Schedule(scheduleDate.Date.ToString("MM/dd/yyyy"));
				schedule.Title = "Add Schedule";
				Navigation.PushAsync(schedule);
			}
		}

		//this is when date is clicked
		private void Date_Clicked()
		{
			// Focusing the hidden picker opens its date dialog.
			scheduleDate.Focus();
		}

		private async void DelayScrollTo()
		{
			//delay is needed to wait for page displayed, then scroll to the selected item (like initial selected value)
			await Task.Delay(1000);
			cvDate.ScrollTo(cvDate.SelectedItem, null, ScrollToPosition.Center, false);
		}

		protected override void OnAppearing()
		{
			// Reloads only when App.RefreshSelf is set, then clears it so later appearances skip
			// the reload.
			if (App.RefreshSelf)
			{
				this.IsBusy = true;
				hybridWebView.Uri = "https://app.flightdesk.example/v4.5/Flight.NET/public/instructorschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&LocationId=" + App.webUser.LocationID;
				hybridWebView.Refresh();
				App.RefreshSelf = false;
				// The web view reports no end of its load, so the page is not left busy.
				this.IsBusy = false;
			}
			base.OnAppearing();
		}
	}
}
