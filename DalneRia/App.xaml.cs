using DalneRia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalneRia.Classes;

namespace DalneRia
{
	public partial class App : Application
	{
        public static WebUser webUser;
        public static PilotRootObject pilotList;
        public static ResourceRootObject resourceList;
        public static ScheduleFunctionRootObject scheduleFunctionList;
        public static CancellationRootObject cancellationList;

        public static bool IsPartysLoaded { get; set; }
        public static bool RefreshSelf { get; set; }
        public static int CustomViewID { get; set; }
        public static int WeeklyPartyID { get; set; }
        public static int WeeklyPartyTypeID { get; set; }
        public static string WeeklyPartyDesc { get; set; }
        public static string ResourceDesc { get; set; }
        public static string InstructorDesc { get; set; }
        public static string ClientDesc { get; set; }

        public App ()
		{
			InitializeComponent ();
		}

		protected override void OnStart ()
		{
            // Every launch starts at the login page with no parties loaded.
            MainPage = new Login();
            RefreshSelf = false;
            IsPartysLoaded = false;
        }

		protected override void OnSleep ()
        {
        }

        protected override void OnResume()
        {
            // The key is spelled "calender" and must match wherever the chosen calendar is saved;
            // an empty value means none was chosen, so nothing syncs. Nor does a user with no
            // sign-on row yet (before sign-in, or after a failed attempt).
            if (webUser != null && webUser.State != "" && Application.Current.Properties.ContainsKey("calender") && Application.Current.Properties["calender"].ToString() != "")
            {
                SyncCalendar.Sync((int)webUser.PartyID);
            }
        }
	}
}
