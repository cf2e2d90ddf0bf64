/*
 * Builds the schedule-editing page in code. InitializeComponent creates each control, keeps the
 * named ones in fields, and binds them by property name to whatever BindingContext the constructor
 * then assigns. The constructor must run InitializeComponent first, because the date-limit lines
 * use dpStartDate and dpEndDate. An IsBusy-bound overlay sits above the scrolling form.
 */
namespace DalneRia.Pages
{
	using System;
	using Newtonsoft.Json;
	using DalneRia.Classes;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class Schedule : ContentPage
	{
		/// <summary>
		/// Although named like a label, this is a StackLayout that starts hidden above the scroll
		/// view.
		/// </summary>
		private StackLayout lblMessage;
		private ScrollView svSchedule;
		private Grid GridPilot;
		private Label lblPilot;
		private Entry txtSearch;
		private ListView listPilots;
		private DatePicker dpStartDate;
		private DatePicker dpEndDate;
		private Label lblAircraft;
		private Grid grdAircraft;
		private Label lblAircraftSelect;
		private Picker lstAircraft;
		private Image imgAircraft;
		private Picker ddlStartTime;
		private Picker ddlEndTime;
		private Label lblInstructor;
		private Label lblInstructorSelect;
		private Picker lstInstructors;
		private Image imgInstructor;
		private Picker ddlStartTime2;
		private Picker ddlEndTime2;
		private Picker ddlScheduleType;
		private Image imgScheduleType;
		private Label lblEstFlightHours;
		private Entry EstDuration;
		private Label lblCancellationReason;
		private Picker ddlCancellationReason;
		private Image imgCancellationReason;
		private Button btnSave;
		private Button btnDispatch;
		private Button btnDelete;

		public Schedule()
		{
			this.InitializeComponent();
			this.BindingContext = new Models.Schedule();

			try
			{
				// Both pickers span today to MaxFutureScheduleDays ahead; with 30, that is today
				// through today plus 30 days.
				this.dpStartDate.MinimumDate = DateTime.Now;
				this.dpStartDate.MaximumDate = DateTime.Now.AddDays(App.webUser.MaxFutureScheduleDays);
				this.dpEndDate.MinimumDate = DateTime.Now;
				this.dpEndDate.MaximumDate = DateTime.Now.AddDays(App.webUser.MaxFutureScheduleDays);
			}
			catch(Exception ex)
			{
				// If setting the limits fails, the stack trace is written and the page stays
				// usable with default ranges.
				Console.WriteLine(ex.StackTrace);
			}
		}

		private static Style FindStyle(string key)
		{
			return (Style)Application.Current.Resources[key];
		}

		private void InitializeComponent()
		{
			var pageLayout = new AbsoluteLayout();
			pageLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			pageLayout.VerticalOptions = LayoutOptions.FillAndExpand;

			var rootStack = new StackLayout();
			AbsoluteLayout.SetLayoutFlags(rootStack, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(rootStack, new Rectangle(0, 0, 1, 1));

			this.lblMessage = new StackLayout();
			this.lblMessage.IsVisible = false;
			this.lblMessage.Padding = new Thickness(10);
			rootStack.Children.Add(this.lblMessage);

			this.svSchedule = new ScrollView();

			var detailStack = new StackLayout();
			detailStack.Style = FindStyle("detailPage");

			// Pilot search
			this.GridPilot = new Grid();
			this.GridPilot.IsVisible = false;
			this.GridPilot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			this.GridPilot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			this.GridPilot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			this.GridPilot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15) });

			this.lblPilot = new Label { Text = "Pilot", Style = FindStyle("labelDesc") };
			this.GridPilot.Children.Add(this.lblPilot, 0, 0);

			this.txtSearch = new Entry { Text = "", Style = FindStyle("entry") };
			this.GridPilot.Children.Add(this.txtSearch, 1, 0);

			detailStack.Children.Add(this.GridPilot);

			this.listPilots = new ListView();
			this.listPilots.IsVisible = false;
			this.listPilots.Style = FindStyle("PilotListView");
			this.listPilots.HasUnevenRows = true;
			this.listPilots.IsPullToRefreshEnabled = true;
			this.listPilots.ItemTemplate = CreatePilotTemplate();
			detailStack.Children.Add(this.listPilots);

			// Date range
			var gridDates = new Grid();
			gridDates.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridDates.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridDates.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			gridDates.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			gridDates.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15) });

			gridDates.Children.Add(new Label { Text = "Start", Style = FindStyle("labelDesc") }, 0, 0);

			this.dpStartDate = new DatePicker { Style = FindStyle("entry") };
			this.dpStartDate.SetBinding(DatePicker.DateProperty, "StartDate");
			gridDates.Children.Add(this.dpStartDate, 1, 0);

			gridDates.Children.Add(new Label { Text = "End", Style = FindStyle("labelDesc") }, 0, 1);

			this.dpEndDate = new DatePicker { Style = FindStyle("entry") };
			this.dpEndDate.SetBinding(DatePicker.DateProperty, "EndDate");
			gridDates.Children.Add(this.dpEndDate, 1, 1);

			detailStack.Children.Add(gridDates);

			// Aircraft
			this.lblAircraft = new Label { Text = "Aircraft", Style = FindStyle("labelHeader") };
			Grid.SetRow(this.lblAircraft, 0);
			Grid.SetColumnSpan(this.lblAircraft, 2);
			detailStack.Children.Add(this.lblAircraft);

			this.grdAircraft = new Grid();
			this.grdAircraft.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			this.grdAircraft.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			this.grdAircraft.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			this.grdAircraft.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			this.grdAircraft.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			this.grdAircraft.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15) });

			this.lblAircraftSelect = new Label { Text = "Aircraft", Style = FindStyle("labelDesc") };
			this.grdAircraft.Children.Add(this.lblAircraftSelect, 0, 0);

			this.lstAircraft = new Picker { Title = "Select", ItemDisplayBinding = new Binding("FullDescription"), Style = FindStyle("entry") };
			this.lstAircraft.SetBinding(Picker.SelectedItemProperty, "SelectedResource");
			this.grdAircraft.Children.Add(this.lstAircraft, 1, 0);

			this.imgAircraft = new Image { Source = ImageSource.FromFile("remove.png") };
			this.grdAircraft.Children.Add(this.imgAircraft, 2, 0);

			this.grdAircraft.Children.Add(new Label { Text = "Start", Style = FindStyle("labelDesc") }, 0, 1);

			this.ddlStartTime = new Picker { Title = "Select", Style = FindStyle("entry") };
			this.ddlStartTime.SetBinding(Picker.SelectedItemProperty, "StartTime");
			this.grdAircraft.Children.Add(this.ddlStartTime, 1, 1);

			this.grdAircraft.Children.Add(new Label { Text = "End", Style = FindStyle("labelDesc") }, 0, 2);

			this.ddlEndTime = new Picker { Title = "Select", Style = FindStyle("entry") };
			this.ddlEndTime.SetBinding(Picker.SelectedItemProperty, "EndTime");
			this.grdAircraft.Children.Add(this.ddlEndTime, 1, 2);

			detailStack.Children.Add(this.grdAircraft);

			// Instructor
			this.lblInstructor = new Label { Text = "Instructor", Style = FindStyle("labelHeader") };
			Grid.SetRow(this.lblInstructor, 0);
			Grid.SetColumnSpan(this.lblInstructor, 2);
			detailStack.Children.Add(this.lblInstructor);

			var gridInstructor = new Grid();
			gridInstructor.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridInstructor.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridInstructor.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridInstructor.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			gridInstructor.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			gridInstructor.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15) });

			this.lblInstructorSelect = new Label { Text = "Instructor", Style = FindStyle("labelDesc") };
			gridInstructor.Children.Add(this.lblInstructorSelect, 0, 0);

			this.lstInstructors = new Picker { Title = "Select", ItemDisplayBinding = new Binding("PilotName"), Style = FindStyle("entry") };
			this.lstInstructors.SetBinding(Picker.SelectedItemProperty, "SelectedInstructor");
			gridInstructor.Children.Add(this.lstInstructors, 1, 0);

			this.imgInstructor = new Image { Source = ImageSource.FromFile("remove.png") };
			gridInstructor.Children.Add(this.imgInstructor, 2, 0);

			gridInstructor.Children.Add(new Label { Text = "Start", Style = FindStyle("labelDesc") }, 0, 1);

			this.ddlStartTime2 = new Picker { Title = "Select", Style = FindStyle("entry") };
			this.ddlStartTime2.SetBinding(Picker.SelectedItemProperty, "StartTime2");
			gridInstructor.Children.Add(this.ddlStartTime2, 1, 1);

			gridInstructor.Children.Add(new Label { Text = "End", Style = FindStyle("labelDesc") }, 0, 2);

			this.ddlEndTime2 = new Picker { Title = "Select", Style = FindStyle("entry") };
			this.ddlEndTime2.SetBinding(Picker.SelectedItemProperty, "EndTime2");
			gridInstructor.Children.Add(this.ddlEndTime2, 1, 2);

			detailStack.Children.Add(gridInstructor);

			// Type, hours and comments
			var gridDetails = new Grid();
			gridDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridDetails.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
			gridDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			gridDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			gridDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });

			gridDetails.Children.Add(new Label { Text = "Type", Style = FindStyle("labelDesc") }, 0, 0);

			this.ddlScheduleType = new Picker { ItemDisplayBinding = new Binding("Description"), Style = FindStyle("entry") };
			this.ddlScheduleType.SetBinding(Picker.SelectedItemProperty, "SelectedScheduledFunction");
			gridDetails.Children.Add(this.ddlScheduleType, 1, 0);

			this.imgScheduleType = new Image { Source = ImageSource.FromFile("x.png") };
			gridDetails.Children.Add(this.imgScheduleType, 2, 0);

			this.lblEstFlightHours = new Label { Text = "Est Flight Hours", Style = FindStyle("labelDesc") };
			gridDetails.Children.Add(this.lblEstFlightHours, 0, 1);

			this.EstDuration = new Entry { Keyboard = Keyboard.Numeric, Style = FindStyle("entry") };
			this.EstDuration.SetBinding(Entry.TextProperty, "EstDuration");
			this.EstDuration.Behaviors.Add(new NumericValidationBehavior());
			gridDetails.Children.Add(this.EstDuration, 1, 1);

			gridDetails.Children.Add(new Label { Text = "Comments", Style = FindStyle("labelDesc") }, 0, 2);

			var notesEditor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges, VerticalOptions = LayoutOptions.Fill, Style = FindStyle("entry") };
			notesEditor.SetBinding(Editor.TextProperty, "Notes");
			gridDetails.Children.Add(notesEditor, 1, 2);

			detailStack.Children.Add(gridDetails);

			// Cancellation
			var gridCancellation = new Grid();
			gridCancellation.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridCancellation.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			gridCancellation.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			gridCancellation.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });

			this.lblCancellationReason = new Label { Text = "Cancel Reason", Style = FindStyle("labelDesc") };
			gridCancellation.Children.Add(this.lblCancellationReason, 0, 0);

			this.ddlCancellationReason = new Picker { ItemDisplayBinding = new Binding("Description"), Style = FindStyle("entry") };
			this.ddlCancellationReason.SetBinding(Picker.SelectedItemProperty, "SelectedCancellation");
			gridCancellation.Children.Add(this.ddlCancellationReason, 1, 0);

			this.imgCancellationReason = new Image { Source = ImageSource.FromFile("x.png") };
			gridCancellation.Children.Add(this.imgCancellationReason, 2, 0);

			detailStack.Children.Add(gridCancellation);

			// Buttons
			var buttonStack = new StackLayout();
			buttonStack.Padding = new Thickness(50, 20, 50, 20);
			buttonStack.BackgroundColor = Color.White;

			this.btnSave = new Button { Text = "Save", Style = FindStyle("buttonSave") };
			Grid.SetRow(this.btnSave, 0);
			Grid.SetColumn(this.btnSave, 1);
			buttonStack.Children.Add(this.btnSave);

			this.btnDispatch = new Button { Text = "Dispatch", Style = FindStyle("buttonSave") };
			Grid.SetRow(this.btnDispatch, 0);
			Grid.SetColumn(this.btnDispatch, 1);
			buttonStack.Children.Add(this.btnDispatch);

			this.btnDelete = new Button { Text = "Delete", Style = FindStyle("buttonDelete") };
			Grid.SetRow(this.btnDelete, 0);
			Grid.SetColumn(this.btnDelete, 1);
			buttonStack.Children.Add(this.btnDelete);

			detailStack.Children.Add(buttonStack);

			this.svSchedule.Content = detailStack;
			rootStack.Children.Add(this.svSchedule);
			pageLayout.Children.Add(rootStack);

			// Busy indicator
			var busyStack = new StackLayout();
			busyStack.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
			busyStack.Padding = new Thickness(12);
			AbsoluteLayout.SetLayoutFlags(busyStack, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(busyStack, new Rectangle(0.5, 0.5, -1, -1));

			var busyIndicator = new ActivityIndicator();
			busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
			busyStack.Children.Add(busyIndicator);

			busyStack.Children.Add(new Label { Text = "Loading...", HorizontalOptions = LayoutOptions.Center });

			pageLayout.Children.Add(busyStack);

			this.Content = pageLayout;
		}
	}
}
