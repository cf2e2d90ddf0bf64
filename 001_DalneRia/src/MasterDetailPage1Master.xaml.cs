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
        public int messageCount;

        public MasterDetailPage1Master()
        {
            InitializeComponent();
            App.ResourceDesc = App.webUser.ResourceDescriptor;
            App.InstructorDesc = App.webUser.InstructorDescriptor;
            App.ClientDesc = App.webUser.ClientDescriptor;
            ListView = MenuItemsListView;
            ListView.ItemsSource = new ObservableCollection<ListViewMenuItem>
            {
                new ListViewMenuItem { Id = 0, Title = "Home", TargetType = typeof(Pages.Home) },
                new ListViewMenuItem { Id = 99, Title = "Logout", TargetType = typeof(Login) },
            };
        }

        /// <summary>
        /// Shows the notification count that Home reads from the company.
        /// </summary>
        public void RefreshMainMenu()
        {
            lblMessageCount.Text = messageCount + " Notification" + (messageCount == 1 ? "" : "s");
            lblMessageCount.IsVisible = messageCount > 0;
        }
    }
}
