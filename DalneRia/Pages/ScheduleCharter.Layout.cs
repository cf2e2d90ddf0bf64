/*
 * Builds the charter schedule form in code, with a centered loading overlay shown while IsBusy.
 */
using System;
using DalneRia.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
        public partial class ScheduleCharter : ContentPage
    {
        /// <summary>
        /// Style keys must exist in application resources, or lookup throws.
        /// </summary>
        private void InitializeComponent()
        {
            Func<string, Style> style = key => (Style)Application.Current.Resources[key];

            var root = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainStack = new StackLayout();
            AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainStack, new Rectangle(0.0, 0.0, 1.0, 1.0));

            lblMessage = new StackLayout
            {
                IsVisible = false,
                Padding = new Thickness(10.0)
            };
            mainStack.Children.Add(lblMessage);

            var detailStack = new StackLayout { Style = style("detailPage") };

            // Customer search
            GridCustomer = new Grid { IsVisible = false };
            GridCustomer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            GridCustomer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            GridCustomer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            lblCustomer = new Label { Text = "Customer", Style = style("labelDesc") };
            GridCustomer.Children.Add(lblCustomer, 0, 0);
            txtSearch = new Entry { Text = "", Style = style("entry") };
            GridCustomer.Children.Add(txtSearch, 1, 0);
            detailStack.Children.Add(GridCustomer);

            listCustomers = new ListView
            {
                IsVisible = false,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true
            };
            listCustomers.ItemTemplate = CreateCustomerItemTemplate();
            detailStack.Children.Add(listCustomers);

            // Dates
            var gridDates = new Grid();
            gridDates.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridDates.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridDates.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            gridDates.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
            gridDates.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            gridDates.Children.Add(new Label { Text = "Start", Style = style("labelDesc") }, 0, 0);
            dpStartDate = new DatePicker { Style = style("entry") };
            dpStartDate.SetBinding(DatePicker.DateProperty, "StartDate");
            gridDates.Children.Add(dpStartDate, 1, 0);
            gridDates.Children.Add(new Label { Text = "End", Style = style("labelDesc") }, 0, 1);
            dpEndDate = new DatePicker { Style = style("entry") };
            dpEndDate.SetBinding(DatePicker.DateProperty, "EndDate");
            gridDates.Children.Add(dpEndDate, 1, 1);
            detailStack.Children.Add(gridDates);

            // Aircraft
            lblAircraft = new Label { Text = "Aircraft", Style = style("labelHeader") };
            Grid.SetRow(lblAircraft, 0);
            Grid.SetColumnSpan(lblAircraft, 2);
            detailStack.Children.Add(lblAircraft);

            grdAircraft = new Grid();
            grdAircraft.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdAircraft.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdAircraft.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdAircraft.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grdAircraft.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
            grdAircraft.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            grdAircraft.Children.Add(new Label { Text = "Aircraft", Style = style("labelDesc") }, 0, 0);
            lstAircraft = new Picker { Title = "Select", ItemDisplayBinding = new Binding("FullDescription"), Style = style("entry") };
            lstAircraft.SetBinding(Picker.SelectedItemProperty, "SelectedResource");
            grdAircraft.Children.Add(lstAircraft, 1, 0);
            imgAircraft = new Image { Source = "remove.png" };
            grdAircraft.Children.Add(imgAircraft, 2, 0);
            grdAircraft.Children.Add(new Label { Text = "Start", Style = style("labelDesc") }, 0, 1);
            ddlStartTime = new Picker { Title = "Select", Style = style("entry") };
            ddlStartTime.SetBinding(Picker.SelectedItemProperty, "StartTime");
            grdAircraft.Children.Add(ddlStartTime, 1, 1);
            grdAircraft.Children.Add(new Label { Text = "End", Style = style("labelDesc") }, 0, 2);
            ddlEndTime = new Picker { Title = "Select", Style = style("entry") };
            ddlEndTime.SetBinding(Picker.SelectedItemProperty, "EndTime");
            grdAircraft.Children.Add(ddlEndTime, 1, 2);
            detailStack.Children.Add(grdAircraft);

            // Pilots
            lblPIC = new Label { Text = "Pilots", Style = style("labelHeader") };
            Grid.SetRow(lblPIC, 0);
            Grid.SetColumnSpan(lblPIC, 2);
            detailStack.Children.Add(lblPIC);

            var gridPilots = new Grid();
            gridPilots.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridPilots.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridPilots.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridPilots.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridPilots.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            gridPilots.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
            gridPilots.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            gridPilots.Children.Add(new Label { Text = "PIC", Style = style("labelDesc") }, 0, 0);
            lstPilot1 = new Picker { Title = "Select", ItemDisplayBinding = new Binding("PilotName"), Style = style("entry") };
            lstPilot1.SetBinding(Picker.SelectedItemProperty, "SelectedInstructor");
            gridPilots.Children.Add(lstPilot1, 1, 0);
            imgPilot1 = new Image { Source = "remove.png" };
            gridPilots.Children.Add(imgPilot1, 2, 0);
            gridPilots.Children.Add(new Label { Text = "SIC", Style = style("labelDesc") }, 0, 1);
            lstPilot2 = new Picker { Title = "Select", ItemDisplayBinding = new Binding("PilotName"), Style = style("entry") };
            lstPilot2.SetBinding(Picker.SelectedItemProperty, "SelectedInstructor2");
            gridPilots.Children.Add(lstPilot2, 1, 1);
            imgPilot2 = new Image { Source = "remove.png" };
            gridPilots.Children.Add(imgPilot2, 2, 1);
            gridPilots.Children.Add(new Label { Text = "Start", Style = style("labelDesc") }, 0, 2);
            ddlStartTime2 = new Picker { Title = "Select", Style = style("entry") };
            ddlStartTime2.SetBinding(Picker.SelectedItemProperty, "StartTime2");
            gridPilots.Children.Add(ddlStartTime2, 1, 2);
            gridPilots.Children.Add(new Label { Text = "End", Style = style("labelDesc") }, 0, 3);
            ddlEndTime2 = new Picker { Title = "Select", Style = style("entry") };
            ddlEndTime2.SetBinding(Picker.SelectedItemProperty, "EndTime2");
            gridPilots.Children.Add(ddlEndTime2, 1, 3);
            detailStack.Children.Add(gridPilots);

            // Type, hours and comments
            var gridDetails = new Grid();
            gridDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            gridDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
            gridDetails.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            gridDetails.Children.Add(new Label { Text = "Type", Style = style("labelDesc") }, 0, 0);
            ddlScheduleType = new Picker { ItemDisplayBinding = new Binding("Description"), Style = style("entry") };
            ddlScheduleType.SetBinding(Picker.SelectedItemProperty, "SelectedScheduledFunction");
            gridDetails.Children.Add(ddlScheduleType, 1, 0);
            imgScheduleType = new Image { Source = "x.png" };
            gridDetails.Children.Add(imgScheduleType, 2, 0);
            gridDetails.Children.Add(new Label { Text = "Est Flight Hours", Style = style("labelDesc") }, 0, 1);
            EstDuration = new Entry { Keyboard = Keyboard.Numeric, Style = style("entry") };
            EstDuration.SetBinding(Entry.TextProperty, "EstDuration");
            EstDuration.Behaviors.Add(new NumericValidationBehavior());
            gridDetails.Children.Add(EstDuration, 1, 1);
            gridDetails.Children.Add(new Label { Text = "Comments", Style = style("labelDesc") }, 0, 2);
            var notesEditor = new Editor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                VerticalOptions = LayoutOptions.Fill,
                Style = style("entry")
            };
            notesEditor.SetBinding(Editor.TextProperty, "Notes");
            gridDetails.Children.Add(notesEditor, 1, 2);
            detailStack.Children.Add(gridDetails);

            // Cancellation
            var gridCancel = new Grid();
            gridCancel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridCancel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            gridCancel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            gridCancel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            lblCancellationReason = new Label { Text = "Cancel Reason", Style = style("labelDesc") };
            gridCancel.Children.Add(lblCancellationReason, 0, 0);
            ddlCancellationReason = new Picker { ItemDisplayBinding = new Binding("Description"), Style = style("entry") };
            ddlCancellationReason.SetBinding(Picker.SelectedItemProperty, "SelectedCancellation");
            gridCancel.Children.Add(ddlCancellationReason, 1, 0);
            imgCancellationReason = new Image { Source = "x.png" };
            gridCancel.Children.Add(imgCancellationReason, 2, 0);
            detailStack.Children.Add(gridCancel);

            // Buttons
            var buttonStack = new StackLayout
            {
                Padding = new Thickness(20.0, 20.0, 20.0, 20.0),
                BackgroundColor = Color.White
            };
            btnSave = new Button { Text = "Save", Style = style("buttonSave") };
            buttonStack.Children.Add(btnSave);
            btnDispatch = new Button { Text = "Dispatch", Style = style("buttonSave") };
            buttonStack.Children.Add(btnDispatch);
            btnDelete = new Button { Text = "Delete", Style = style("buttonDelete") };
            buttonStack.Children.Add(btnDelete);
            detailStack.Children.Add(buttonStack);

            svSchedule = new ScrollView { Content = detailStack };
            mainStack.Children.Add(svSchedule);
            root.Children.Add(mainStack);

            // Busy indicator
            var busyStack = new StackLayout { Padding = new Thickness(12.0) };
            busyStack.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            AbsoluteLayout.SetLayoutFlags(busyStack, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(busyStack, new Rectangle(0.5, 0.5, -1, -1));
            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyStack.Children.Add(busyIndicator);
            busyStack.Children.Add(new Label { Text = "Loading...", HorizontalOptions = LayoutOptions.Center });
            root.Children.Add(busyStack);

            Content = root;
        }
    }
}
