/*
 * Lets the user pick a device calendar and sync events into it, with the choice optionally
 * remembered. LoadForm asks the platform ISyncCalendar service for access and shows either the
 * initialize grid or the configuration grid with the calendar list. The constructor restores the
 * saved switch and calendar from Application.Current.Properties under "synccalender" and
 * "calender". The sync button passes the selected calendar to the service, runs the shared sync
 * for the web user's party, and then saves or clears those two settings.
 */
using DalneRia.Classes;
using System;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncCalendar : ContentPage
    {
        bool AccessGranted = false;

        public SyncCalendar() {
            try {
                InitializeComponent();
                LoadForm();

                // Runs after LoadForm so calendars already has its list (when access was granted)
                // before the saved name is selected; the flag is stored as the string "true", not
                // a bool.
                if (Application.Current.Properties.ContainsKey("synccalender") && Application.Current.Properties["synccalender"].ToString() == "true")
                {
                    swKeepSynced.IsToggled = true;

                    if (Application.Current.Properties.ContainsKey("calender"))
                    {
                        calendars.SelectedItem = Application.Current.Properties["calender"];
                    }
                }
                
                // Handlers are attached only after the form and saved settings are loaded.
                btnSync.Clicked += btnSync_Clicked;
                btnInitialize.Clicked += btnInitialize_Clicked;
            } catch (Exception ex) {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
        
        private void LoadForm()
        {
            try {
                DependencyService.Get<ISyncCalendar>().GrantAccess();
                // Access is checked right after being requested, so a user who declines sees the
                // initialize grid and can retry through btnInitialize.
                if (DependencyService.Get<ISyncCalendar>().AccessGranted())
                {
                    //calendar menu//
                    calendars.ItemsSource = DependencyService.Get<ISyncCalendar>().GetCalendars();

                    grdInitialize.IsVisible = false;
                    grdConfiguration.IsVisible = true;
                }
                else
                {
                    grdInitialize.IsVisible = true;
                    grdConfiguration.IsVisible = false;
                }
            } catch (Exception ex) {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private async void btnInitialize_Clicked(object sender, EventArgs e)
        {
            LoadForm();
        }
        
        private async void btnSync_Clicked(object sender, EventArgs e)
        { 
            try {
                // Sync reads SelectedItem without a null check, so this guard must stay first.
                if (calendars.SelectedItem == null){
                    DisplayAlert("Wait", "Please Select a Calendar First", "OK");
                    return;
                }
                
                Sync((int)App.webUser.PartyID);
                                
                if (swKeepSynced.IsToggled)
                {
                    //store settings//
                    Application.Current.Properties["synccalender"] = "true";
                    // Stored with ToString, the same form Sync passes to SetCalendar.
                    Application.Current.Properties["calender"] = calendars.SelectedItem.ToString();
                }
                else
                {
                    Application.Current.Properties["synccalender"] = "false";
                    // With the flag "false", the constructor never reads this cleared calendar
                    // value.
                    Application.Current.Properties["calender"] = "";
                }
                
                DisplayAlert("Success", "Successfully Synced Calendar", "OK"); 
            } catch (Exception ex) {
                DisplayAlert("Error", ex.Message, "OK");
            }  
        }
        #region Sync all Events
        public void Sync(int partyID)
        {
            try {
                // The platform service gets the selected calendar before Classes.SyncCalendar.Sync
                // runs for partyID.
                string selectedCalender = calendars.SelectedItem.ToString();
                DependencyService.Get<ISyncCalendar>().SetCalendar(selectedCalender);
                Classes.SyncCalendar.Sync(partyID);
            } catch (Exception ex) {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
        #endregion
    }
}
