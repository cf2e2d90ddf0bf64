/*
 * Sets up the member home page. The constructor picks a title, then starts LoadData and calendar
 * syncing. LoadData fetches home-page JSON for the current web user and reads it as both company
 * data and a message list. It updates the side menu's message count, binds the company to the page
 * and may open the first active message modally. Calendar syncing depends on settings saved in the
 * application's Properties dictionary.
 */
using System;
using System.Threading.Tasks;
using DalneRia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using DalneRia.Classes;
using System.Runtime.CompilerServices;

namespace DalneRia.Pages
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home : ContentPage
    {
		/// <summary>
		/// Set only by LoadData, either from the first company in the response or as a blank
		/// Company when the response is null; it becomes the page's BindingContext.
		/// </summary>
		Company company;
        /// <summary>
        /// Parsed from the same JSON string as the company data; only its first message is ever
        /// checked.
        /// </summary>
        MessageRootObject messageList;

        public Home()
        {
            InitializeComponent();
			// Only an exactly empty short name falls back to the full company name.
			if (App.webUser.CompanyShortName != "")
			{
				Title = App.webUser.CompanyShortName;
			}
			else
			{
				Title = App.webUser.CompanyName;
			}

            // LoadData is async void and not awaited, so the constructor moves on to SyncCalendar
            // as soon as LoadData reaches its first await.
            LoadData();

            this.SyncCalendar();
        }

        public async void LoadData()
        {
            try
            {
                dynamic strJson = await Controllers.Company.GetHomePage(App.webUser.CompanyID, (int)App.webUser.PartyID,App.webUser.ID);
                if (strJson != null)
                {
                    // Convert the home page data into a Comapny Object
                    CompanyRootObject companyRoot = JsonConvert.DeserializeObject<CompanyRootObject>(strJson);
                    // Taking companys[0] needs at least one company; an empty list throws and ends
                    // up in the catch alert.
                    messageList = JsonConvert.DeserializeObject<MessageRootObject>(strJson);
                    company = companyRoot.companys[0];

                    // Update the message count for the home page.
                    var page = (MasterDetailPage1)(Application.Current as App).MainPage;
                    MasterDetailPage1Master masterPage = ((MasterDetailPage1Master)page.Master);
                    masterPage.messageCount = company.NotificationCount;
                    masterPage.RefreshMainMenu();

                    if (App.webUser.HeaderImage != "")
                    {
                        imgLogo.Source = "https://images.example/mobileapi/headerlogos/" + App.webUser.HeaderImage;
                        imgLogo.IsVisible = true;
                    }

                    // Set the default note for companies that have not set one
                    string strNote = "Welcome to " + App.webUser.CompanyName + ", tap the icon in the upper left to begin.";
                    // Empty notes get the welcome text; otherwise each literal "chr(13)" marker
                    // becomes a newline, e.g. "Hi chr(13)all" shows as two lines.
                    if (company.MemberNotes.Length == 0)
                    {
                        company.MemberNotes = strNote;
                    }
                    else
                    {
                        company.MemberNotes = company.MemberNotes.Replace("chr(13)", "\n");
                    }
                    company.IsBusy = false;
                    // Bind Home Page Data
                    BindingContext = company;
                    IsBusy = false;

                    // IsBusy is set to true again before the 500 ms delay and modal push, and this
                    // method does not clear it afterwards.
                    if (messageList.messages.Count > 0 && messageList.messages[0].Active)
                    {
                        IsBusy = true;
                        await Task.Delay(500);
                        var messagePage = new Message((int)messageList.messages[0].ID);
                        await Navigation.PushModalAsync(messagePage);
                    }
                }
                else
                {
                    // A null response still gets a blank company, so the page's bindings have an
                    // object to read.
                    company = new Company();
                    company.MemberNotes = "";
                    company.IsBusy = false;
                    BindingContext = company;
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private void SyncCalendar()
        {
            try
            {
                string strSyncCalendar;

                // The keys are spelled "synccalender" and "calender" here, and the flag must be
                // exactly the string "true".
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("synccalender"))
                {
                    strSyncCalendar = Xamarin.Forms.Application.Current.Properties["synccalender"].ToString();

                    // User has chosen to sync their calendar
                    if (strSyncCalendar == "true")
                    {
                        // Access is requested whenever syncing is on, even if no calendar id is
                        // stored yet.
                        DependencyService.Get<ISyncCalendar>().GrantAccess();

                        // Check for a calendar id then sync
                        if (Xamarin.Forms.Application.Current.Properties.ContainsKey("calender"))
                        {
                            if (Xamarin.Forms.Application.Current.Properties["calender"].ToString() != "")
                            {
                                DependencyService.Get<ISyncCalendar>().GetCalendars();
                                DependencyService.Get<ISyncCalendar>().SetCalendar(Xamarin.Forms.Application.Current.Properties["calender"].ToString());
                                Classes.SyncCalendar.Sync((int)App.webUser.PartyID);
                            }
                        }
                    }
                }
                // This clears IsBusy whether or not LoadData has finished.
                IsBusy = false;
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
