/*
 * Fills a collection view with 31 entries labelled "0" to "30", preselects the one labelled "29",
 * and scrolls it to the top when the page appears; OnAppearing depends on the constructor having
 * set that selection.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Test : ContentPage
    {
        public ObservableCollection<ScheduleDate> colDates { get; set; }
        public Test()
        {
            InitializeComponent();
            
            colDates = new ObservableCollection<ScheduleDate>();

            for (int i = 0; i < 31; i++)
            {
                ScheduleDate sc = new ScheduleDate();
                sc.Description = i.ToString();
                colDates.Add(sc);
            }
            this.cvDate.ItemsSource = colDates;

            // Index 29 is in range only because the loop above adds exactly 31 items.
            this.cvDate.SelectedItem = this.colDates[29];
        }

        protected override void OnAppearing()
        {
            // Passing null as the group scrolls the ungrouped list, and false jumps without
            // animation.
            this.cvDate.ScrollTo(cvDate.SelectedItem, null, ScrollToPosition.Start, false);
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
        }
    }

    public class ScheduleDate
    {
        public String Description { get; set; }
    }
}
