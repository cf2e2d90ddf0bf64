/*
 * Builds the app's master-detail shell around the shared App.webUser. The constructor shows a Home
 * page titled with the company name inside a navigation bar tinted with the user's header colour,
 * then hooks the menu list's selection event. Each menu selection re-reads that colour and sends a
 * timed-out user to Login. Otherwise it creates the chosen item's target page, picks its title by
 * case, and swaps it in as the new Detail.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Web;
using Newtonsoft.Json;
using System.Drawing;
using DalneRia.Pages;



namespace DalneRia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPage1 : MasterDetailPage
    {
        /// <summary>
        /// Set from App.webUser.ColorDescHeader in the constructor and again on every menu
        /// selection, so a new detail bar uses the current value.
        /// </summary>
        System.Drawing.Color headerColor;

        public MasterDetailPage1()
        {
            try
            {
                InitializeComponent();

                //Header color
                headerColor = System.Drawing.Color.FromName(App.webUser.ColorDescHeader);

                
                Type page = typeof(Pages.Home);
                
                // Activator.CreateInstance needs Home to have a public parameterless constructor
                // and throws if it does not.
                Page view = (Page)Activator.CreateInstance(page);
                // An empty short name falls back to the full company name; a null short name is
                // not equal to "" and is used as the title.
                if (App.webUser.CompanyShortName != "")
                    view.Title = App.webUser.CompanyShortName;
                else
                    view.Title = App.webUser.CompanyName;
              

                // Only R, G and B are copied from the System.Drawing colour, so the bar is fully
                // opaque whatever the source alpha.
                Detail = new NavigationPage(view)
                {
                    BarBackgroundColor = Xamarin.Forms.Color.FromRgb(headerColor.R, headerColor.G, headerColor.B),
                    BarTextColor = Xamarin.Forms.Color.White
                };


                IsPresented = false;


                // Menu taps reach ListView_ItemSelected only through this subscription.
                MasterPage.ListView.ItemSelected += ListView_ItemSelected;
            }
            catch (Exception e)
            {

                throw e;
            }
         
          


        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            try
            {

                //Header color
                headerColor = System.Drawing.Color.FromName(App.webUser.ColorDescHeader);

                // The timeout check runs before the selection is read, so any tap after a timeout
                // replaces the whole MainPage with Login.
                if (App.webUser.TimedOut)
                {
                    Application.Current.MainPage = new Login();
                }
                else
                {
                    var item = e.SelectedItem as Classes.ListViewMenuItem;

                    // Clearing SelectedItem at the end raises this event again with a null item;
                    // returning here ignores that second call.
                    if (item == null)
                        return;

                    // The page is created before the Login case is checked, so for a Login item
                    // this instance is built and then dropped.
                    Page view = (Page)Activator.CreateInstance(item.TargetType);

                    // For example, the "Daily Schedule" item gets today's date as its title in the
                    // current culture's short date format.
                    if (item.Title == "Daily Schedule")
                    {
                        view.Title = DateTime.Now.ToShortDateString();
                    }
                    else if (item.TargetType == typeof(DalneRia.Pages.WeeklySchedule2))
                    {
                        if (Application.Current.Properties.ContainsKey("partyId"))
                        {
                            // This assumes "desc" holds a string whenever "partyId" is stored.
                            view.Title = (string)Application.Current.Properties["desc"];
                        }
                        else
                        {
                            view.Title = "   Weekly";
                        }
                    }
                    else if (item.TargetType == typeof(DalneRia.Pages.DispatchList))
                    {
                        view.Title = "Dispatch";
                    }
                    else
                    {
                        if (item.TargetType == typeof(Login))
                        {
                            // Login replaces MainPage rather than Detail, and the return skips
                            // clearing the menu selection.
                            Application.Current.MainPage = new Login();
                            return;
                        }
                        else
                            view.Title = item.Title;
                    }

                    Detail = new NavigationPage(view)
                    {
                        BarBackgroundColor = Xamarin.Forms.Color.FromRgb(headerColor.R, headerColor.G, headerColor.B),
                        BarTextColor = Xamarin.Forms.Color.White
                    };

                    // This hides the menu so the new detail page is shown.
                    IsPresented = false;

                    //This line of code wipes out any highlighting that was in the menu item. 
                    MasterPage.ListView.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }
    }
}
