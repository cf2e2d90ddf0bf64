/*
 * Shows one party's weekly schedule in a hybrid web view, with a strip of dates a week apart kept
 * in step with a date picker. The party comes from Application.Current.Properties when the page is
 * built, or from App's Weekly fields in OnAppearing when App.RefreshSelf is set. Either way the
 * web view Uri is built from the user ID, the picker's date, the party ID and the party type.
 * Picking in the strip sets the picker, whose DateSelected handler reloads the web view and
 * reselects or rebuilds the strip. Strings posted back by the web page open an edit or add page
 * chosen by the user's app type.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WeeklySchedule2 : ContentPage
	{
		/// <summary>
		/// Both IDs go into every schedule Uri, and a PartyId of zero makes LoadData show a prompt
		/// message instead of a schedule.
		/// </summary>
		public int PartyTypeId;
		public int PartyId;

		/// <summary>
		/// When the picked date leaves its range, this is replaced by a new collection rather than
		/// cleared, so cvDate.ItemsSource is reassigned each time.
		/// </summary>
		public ObservableCollection<ScheduleDate> colDates { get; set; }

		public WeeklySchedule2()
		{
			InitializeComponent();
            Title = "Custom Schedule";

            // Only partyId is checked, but partyTypeId and desc are cast directly, so all three
            // keys are expected together. They are copied to App so OnAppearing can restore them
            // later.
            if (Application.Current.Properties.ContainsKey("partyId"))
            {
                PartyId = (int)Application.Current.Properties["partyId"];
                PartyTypeId = (int)Application.Current.Properties["partyTypeId"];
                Title = (string)Application.Current.Properties["desc"];
                App.WeeklyPartyID = PartyId;
                App.WeeklyPartyTypeID = PartyTypeId;
                App.WeeklyPartyDesc = Title;
            }
            else
			{
                PartyId = 0;
                PartyTypeId = 0;
			}

			TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
			gestureRecognizer.Tapped += (s, e) => {
				Date_Clicked();
			};

			imgSelectDate.GestureRecognizers.Add(gestureRecognizer);

			gestureRecognizer = new TapGestureRecognizer();
			gestureRecognizer.Tapped += (s, e) => { addSchedule_Clicked(); };
			imgAdd.GestureRecognizers.Add(gestureRecognizer);

			scheduleDate.DateSelected += scheduleDate_DateSelected;
			
			colDates = new ObservableCollection<ScheduleDate>();

			// Ten weekly entries start two weeks back. For now N the strip holds N-14, N-7, N, and
			// so on up to N+49, so index 2 is the entry for now.
			DateTime dt = DateTime.Now.AddDays(-14);
			for (int i = 0; i < 10; i++)
			{
				ScheduleDate objDate = new ScheduleDate();
				objDate._Date = dt.AddDays(i*7);
				colDates.Add(objDate);
			}

			cvDate.ItemsSource = colDates;
			scheduleDate.Date = colDates[2]._Date;
			cvDate.SelectedItem = colDates[2];

			LoadData();

            // Centres the selected entry one second later rather than right away.
            DelayScrollTo();
        }


		void LoadData()
		{
			if (PartyId == 0)
			{
				hybridWebView.Uri = "https://www.aerobooking.example/v4.5/Flight.NET/public/mobilemessage.aspx?message=Please%20select%20an%20Aircraft%20or%20Instructor%20by%20tapping%20on%20the%20icon%20in%20the%20upper%20right%20corner%20of%20the%20screen.";
			}
			else
			{
				hybridWebView.Uri = "https://www.aerobooking.example/v4.5/Flight.NET/public/weeklyschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&ScheduledPartyID=" + PartyId.ToString() + "&PartyTypeID=" + PartyTypeId.ToString();
			}

			// LoadData runs only from the constructor, so the action is registered once. The shape
			// of each posted string decides which page LoadSchedulePage opens.
			hybridWebView.RegisterAction(data =>
			{
				LoadSchedulePage(data);
			});
		}


		public void scheduleDate_DateSelected(object sender, EventArgs args)
		{
			// The reload is done here, so the flag is cleared and the next OnAppearing won't
			// reload again.
			App.RefreshSelf = false;

			hybridWebView.Uri = "https://www.aerobooking.example/v4.5/Flight.NET/public/weeklyschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&ScheduledPartyID=" + PartyId.ToString() + "&PartyTypeID=" + PartyTypeId.ToString();
			hybridWebView.Refresh();

			// For a date outside the strip, the strip is rebuilt with the same layout around it,
			// so the picked date lands at index 2.
			if (scheduleDate.Date.Date > colDates[colDates.Count - 1]._Date || scheduleDate.Date.Date < colDates[0]._Date.Date)
			{
				colDates = new ObservableCollection<ScheduleDate>();

				DateTime dt = scheduleDate.Date.AddDays(-14);
				for (int i = 0; i < 10; i++)
				{
					ScheduleDate objDate = new ScheduleDate();
					objDate._Date = dt.AddDays(i * 7);
					colDates.Add(objDate);
				}

				cvDate.ItemsSource = colDates;
				cvDate.SelectedItem = colDates[2];
			}
			else
			{
				// Dates are compared by day only. A date inside the range that falls between
				// weekly entries is not found and causes the same rebuild around it.
				bool found = false;
				for (int i = 0; i < colDates.Count; i++)
				{
					if (scheduleDate.Date.Date == colDates[i]._Date.Date)
					{
						cvDate.SelectedItem = colDates[i];
						found = true;
						break;
					}
				}

				if (!found)
				{
					colDates = new ObservableCollection<ScheduleDate>();

					DateTime dt = scheduleDate.Date.AddDays(-14);
					for (int i = 0; i < 10; i++)
					{
						ScheduleDate objDate = new ScheduleDate();
						objDate._Date = dt.AddDays(i * 7);
						colDates.Add(objDate);
					}

					cvDate.ItemsSource = colDates;
					cvDate.SelectedItem = colDates[2];
				}
			}
		}


		void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Setting the picker here leads on to its DateSelected handler, which reloads the web
			// view. The cast expects the selection to be a ScheduleDate.
			scheduleDate.Date = (e.CurrentSelection.FirstOrDefault() as ScheduleDate)._Date;
			cvDate.ScrollTo(cvDate.SelectedItem, position: ScrollToPosition.Center, animate: false);
		}

		void OnCollectionViewRemainingItemsThresholdReached(object sender, EventArgs e)
		{
			// Appended entries go on a week at a time from the last entry, so the strip stays
			// weekly once it has been extended.
			DateTime dt = colDates[colDates.Count - 1]._Date;
			// Near the end of the strip, twenty more weeks are added: if the last entry is D,
			// entries D+7 through D+140 follow.
			for (int i = 0; i < 20; i++)
			{
				ScheduleDate objDate = new ScheduleDate();
				objDate._Date = dt.AddDays((i + 1) * 7);
				colDates.Add(objDate);
			}
		}

		void view_Clicked(object sender, EventArgs args)
		{
			var selectResources = new ResourceSelect();
			selectResources.Title = "Views";
			Navigation.PushAsync(selectResources);

		}

		void LoadSchedulePage(string data)
		{
			int schedID = 0;

			// Flight school and resource users get Schedule pages, and every other app type gets
			// ScheduleCharter pages.
			if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eFlightSchool || App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eResource)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					// A plain integer is an existing schedule ID to edit. Anything else is split
					// on pipes, with field 1 read as a resource ID and field 2 as a party type.
					if (int.TryParse(data, out schedID))
					{
						var schedulePage = new Schedule(data);
						schedulePage.Title = "Edit Schedule";
						Navigation.PushAsync(schedulePage);
					}
					else
					{
						string[] d = data.Split('|');

						int resourceId = Convert.ToInt32(d[1]);
						int partyTypeId = Convert.ToInt32(d[2]);
						int partyId;

						// Field 1 becomes a party ID. It comes from the resource list if the ID
						// matches a resource and the type is plane, and from the pilot list by the
						// same ID otherwise. The record is then rejoined and passed to an add
						// page.
						if (App.resourceList.resources.Find(x => x.ID == resourceId.ToString()) != null && partyTypeId == (int)Classes.EnumPartyType.ePlane)
						{
							partyId = Convert.ToInt32(App.resourceList.resources.Find(x => x.ID == resourceId.ToString()).PartyID);
						}
						else
						{
							partyId = Convert.ToInt32(App.pilotList.pilots.Find(x => x.ID == resourceId.ToString()).PartyID);
						}

						d[1] = partyId.ToString();
						data = string.Join("|", d);


						var schedulePage = new Schedule(data);
						schedulePage.Title = "Add Schedule";
						Navigation.PushAsync(schedulePage);
					}
				});
			}
			else
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (int.TryParse(data, out schedID))
					{
						var scheduleCharterPage = new ScheduleCharter(data);
						scheduleCharterPage.Title = "Edit Schedule";
						Navigation.PushAsync(scheduleCharterPage);
					}
					else
					{
						// Parsed the same way as the Schedule branch above, only with charter
						// pages.
						string[] d = data.Split('|');

						int resourceId = Convert.ToInt32(d[1]);
						int partyTypeId = Convert.ToInt32(d[2]);
						int partyId;

						if (App.resourceList.resources.Find(x => x.ID == resourceId.ToString()) != null && partyTypeId == (int)Classes.EnumPartyType.ePlane)
						{
							partyId = Convert.ToInt32(App.resourceList.resources.Find(x => x.ID == resourceId.ToString()).PartyID);
						}
						else
						{
							partyId = Convert.ToInt32(App.pilotList.pilots.Find(x => x.ID == resourceId.ToString()).PartyID);
						}

						d[1] = partyId.ToString();
						data = string.Join("|", d);

						var scheduleCharterPage = new ScheduleCharter(data);
						scheduleCharterPage.Title = "Add Schedule";
						Navigation.PushAsync(scheduleCharterPage);
					}
				});
			}
		}


		void addSchedule_Clicked()
		{
			// Charter users start a blank add page with -1, while others pass the picker date as
			// MM/dd/yyyy text.
			if (App.webUser.AppTypeID == (int)Classes.enumAppTypeID.eCharter)
			{
				var scheduleCharterPage = new ScheduleCharter(-1);
				scheduleCharterPage.Title = "Add Schedule";
				Navigation.PushAsync(scheduleCharterPage);
			}
			else
			{
				var schedulePage = new Schedule(scheduleDate.Date.ToString("MM/dd/yyyy"));
				schedulePage.Title = "Add Schedule";
				Navigation.PushAsync(schedulePage);
			}
		}


		void Date_Clicked()
		{
			// Focusing the picker lets the user choose a date, and the choice then arrives through
			// scheduleDate_DateSelected.
			scheduleDate.Focus();
		}

        async void DelayScrollTo()
        {
            await Task.Delay(1000);
            // The selected entry is centred without animation.
            cvDate.ScrollTo(cvDate.SelectedItem, position: ScrollToPosition.Center, animate: false);
        }


		protected override void OnAppearing()
		{
			// The party and title are taken from App's Weekly fields and the web view reloads for
			// the current picker date. The flag is then cleared so the next appearance doesn't
			// reload.
			if (App.RefreshSelf)
			{
				IsBusy = true;
				PartyId = App.WeeklyPartyID;
				PartyTypeId = App.WeeklyPartyTypeID;
				Title = App.WeeklyPartyDesc;

				hybridWebView.Uri = "https://www.aerobooking.example/v4.5/Flight.NET/public/weeklyschedulemobile2.aspx?webuserid=" + App.webUser.ID + "&ScheduleDate=" + scheduleDate.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&ScheduledPartyID=" + PartyId.ToString() + "&PartyTypeID=" + PartyTypeId.ToString();
				hybridWebView.Refresh();

				App.RefreshSelf = false;
				// The web view reports no end of its load, so the page is not left busy.
				IsBusy = false;
			}
			base.OnAppearing();
		}

		/// <summary>
		/// An entry in the strip, shown as the short day name followed by month and day without
		/// leading zeros.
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
	}
}
