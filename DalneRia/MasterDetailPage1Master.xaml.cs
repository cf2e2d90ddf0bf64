/*
 * Menu page of the master-detail shell. On construction it copies the web user's resource,
 * instructor and client descriptors into App. It then fills the menu list with 17 entries, each
 * pairing an Id and a title with the page type to open. The public ListView field gives the holder
 * of this page that list. RefreshMainMenu turns messageCount, which is set from outside, into the
 * notification label.
 */
using System.Collections.ObjectModel;
using DalneRia.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPage1Master : ContentPage
    {
        public ListView ListView;
        /// <summary>
        /// Setting this alone changes nothing on screen; RefreshMainMenu must be called afterwards.
        /// </summary>
        public int messageCount;

        public MasterDetailPage1Master()
        {
            InitializeComponent();
            // App.webUser must already be set when this page is constructed, or these reads throw.
            App.ResourceDesc = App.webUser.ResourceDescriptor;
            App.InstructorDesc = App.webUser.InstructorDescriptor;
            App.ClientDesc = App.webUser.ClientDescriptor;
            // Public alias of the list named MenuItemsListView in the XAML.
            ListView = MenuItemsListView;
            // Ids follow list order from 0 to 16. Dispatch opens DispatchListCharter when the
            // user's AppTypeID is eCharter and DispatchList otherwise. Logout maps to the Login
            // page type.
            ListView.ItemsSource = new ObservableCollection<ListViewMenuItem>
            {
                new ListViewMenuItem { Id = 0, Title = "Home", TargetType = typeof(Pages.Home) },
                new ListViewMenuItem { Id = 1, Title = "My Schedule", TargetType = typeof(Pages.MySchedule) },
                new ListViewMenuItem { Id = 2, Title = "Daily Schedule", TargetType = typeof(Pages.EntireSchedule2) },
                new ListViewMenuItem { Id = 3, Title = "Weekly Schedule", TargetType = typeof(Pages.WeeklySchedule2) },
                new ListViewMenuItem { Id = 4, Title = "Instructor Schedule", TargetType = typeof(Pages.InstructorSchedule2) },
                new ListViewMenuItem { Id = 5, Title = "Aircraft Schedule", TargetType = typeof(Pages.AircraftSchedule2) },
                new ListViewMenuItem { Id = 6, Title = "Custom Schedule", TargetType = typeof(Pages.CustomSchedule2) },
                new ListViewMenuItem { Id = 7, Title = "Schedule By Party", TargetType = typeof(Pages.ScheduleByParty) },
                new ListViewMenuItem { Id = 8, Title = "Dispatch", TargetType = App.webUser.AppTypeID == (int)enumAppTypeID.eCharter ? typeof(Pages.DispatchListCharter) : typeof(Pages.DispatchList) },
                new ListViewMenuItem { Id = 9, Title = "Pilots", TargetType = typeof(Pages.PilotList) },
                new ListViewMenuItem { Id = 10, Title = "Customers", TargetType = typeof(Pages.CustomerList) },
                new ListViewMenuItem { Id = 11, Title = "Aircraft", TargetType = typeof(Pages.ResourceList) },
                new ListViewMenuItem { Id = 12, Title = "Logbook", TargetType = typeof(Pages.LogbookList) },
                new ListViewMenuItem { Id = 13, Title = "My Account", TargetType = typeof(Pages.Account) },
                new ListViewMenuItem { Id = 14, Title = "My Profile", TargetType = typeof(Pages.Pilot) },
                new ListViewMenuItem { Id = 15, Title = "Sync Calendar", TargetType = typeof(Pages.SyncCalendar) },
                new ListViewMenuItem { Id = 16, Title = "Logout", TargetType = typeof(Login) },
            };
        }

        /// <summary>
        /// Shows the notification count that Home reads from the company.
        /// </summary>
        public void RefreshMainMenu()
        {
            // With 1 the text is "1 Notification" and with 3 it is "3 Notifications". With 0 the
            // text reads "0 Notifications", but the next line hides the label.
            lblMessageCount.Text = messageCount + " Notification" + (messageCount == 1 ? "" : "s");
            lblMessageCount.IsVisible = messageCount > 0;
        }
    }
}
