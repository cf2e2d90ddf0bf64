/*
 * Covers sign-on from the login page through to the app shell: bad credentials, a saved password,
 * choosing a company or location, the active message on Home, logout, and a session from an
 * earlier day. harness.SignOn gives a phone that is already signed on, while Phone.Start begins at
 * the login page. Where a test restarts the app, the phone variable is reassigned, so it is
 * disposed by hand rather than with using.
 */
using System;
using System.Linq;
using DalneRia.Device;
using Xamarin.Forms;
using Xunit;

namespace DalneRia.Tests
{
    public class SignOnTests : IClassFixture<Harness>
    {
        readonly Harness harness;
        public SignOnTests(Harness harness) { this.harness = harness; }

        [Fact]
        public void GoodCredentialsOpenTheShellAndHome()
        {
            using var phone = harness.SignOn("staff");
            Assert.IsType<MasterDetailPage1>(phone.App.MainPage);
            Assert.IsType<Pages.Home>(phone.CurrentPage);
            // The front-desk text must appear in what the harness recorded last during sign-on.
            Assert.Contains("Front desk: 555-0100", harness.Last);
            Assert.Equal("Aircraft", App.ResourceDesc);
        }

        [Fact]
        public void BadCredentialsSayInvalid()
        {
            // A phone started without the harness begins on the Login page.
            using var phone = Phone.Start();
            phone.Run("type LoginId pilot");
            phone.Run("type Password wrong");
            phone.Run("tap btnLogin");
            Assert.IsType<Login>(phone.CurrentPage);
            Assert.Equal("Invalid credentials, please try again...", phone.Find<Label>("Message").Text);
        }

        [Fact]
        public void SavedPasswordIsFilledInAtTheNextStart()
        {
            // This is not a using declaration because the variable is replaced after the quit
            // below.
            var phone = Phone.Start();
            phone.Run("type LoginId staff");
            phone.Run("type Password staff");
            phone.Run("toggle swSavePassword");
            phone.Run("tap btnLogin");
            phone.Run("quit");
            // The second start must fill in the password saved by the first and turn the switch
            // back on.
            phone = Phone.Start();
            Assert.Equal("staff", phone.Find<Entry>("Password").Text);
            Assert.True(phone.Find<Switch>("swSavePassword").IsToggled);
            phone.Dispose();
        }

        [Fact]
        public void MultiUserChoosesACompany()
        {
            // A login that belongs to several companies stops on the company chooser instead of
            // Home.
            using var phone = harness.SignOn("multi");
            Assert.IsType<MultiUserSignOn>(phone.CurrentPage);
            var user = harness.Store.ById("User", 7);
            user["Deleted"] = 1;   // no sign-on for the second company: nothing opens under the first one
            Assert.Contains("alert \"Error\": \"Invalid credentials, please try again...\"", phone.Run("row listCompanys 1"));
            phone.Run("answer OK");
            Assert.IsType<MultiUserSignOn>(phone.CurrentPage);
            user["Deleted"] = 0;
            var screen = phone.Run("row listCompanys 1");
            Assert.Contains("== Ria Air [Home] ==", screen);
            // Row 1 stands for company 2; after signing on, the app's user carries that company
            // and its AppTypeID 3.
            Assert.Equal(2, App.webUser.CompanyID);
            Assert.Equal(3, App.webUser.AppTypeID);
        }

        [Fact]
        public void MultiLocationChoosesALocation()
        {
            // A login with several locations lists them to choose from, and row 1 gives LocationID
            // 2.
            using var phone = harness.SignOn("location");
            Assert.Contains("North Field", harness.Last);
            phone.Run("row listCompanys 1");
            Assert.Equal(2, App.webUser.LocationID);
            Assert.IsType<Pages.Home>(phone.CurrentPage);
            Assert.True(App.IsPartysLoaded);
        }

        [Fact]
        public void HomeOpensTheActiveMessageAndAgreeingSavesIt()
        {
            using var phone = harness.SignOn("pilot");
            // A pilot lands on the active message before Home.
            Assert.IsType<Pages.Message>(phone.CurrentPage);
            Assert.Contains("alert \"Success\": \"Saved Record\" [OK]", phone.Run("tap btnDismiss"));
            // Dismissing stores a MessageParty row that links message 1 to the pilot's party 11.
            Assert.Contains(harness.Store.T("MessageParty"), r => (int)r["MessageID"] == 1 && (int)r["PartyID"] == 11);
            var home = phone.Run("answer OK");
            Assert.Contains("Welcome to Dalne Flight School.\\nFront desk", home);
            phone.OnLoop(() => { new Pages.Message(1).FindByName<Button>("btnDismiss").SendClicked(); return 0; });   // a tap before it loads
            Assert.DoesNotContain("exception", phone.Run("screen"));
            // "menu" with no item name returns the menu screen, which counts notifications.
            Assert.Contains("lblMessageCount Label \"1 Notification\"", phone.Run("menu"));
        }

        [Fact]
        public void LogoutAndAnEarlierDaysSessionReturnToLogin()
        {
            // The same variable holds a second sign-on after logout, so it is disposed by hand at
            // the end.
            var phone = harness.SignOn("staff");
            phone.Run("menu Logout");
            Assert.IsType<Login>(phone.CurrentPage);

            phone = harness.SignOn("staff");
            // Moving the sign-on time back one day makes the next menu navigation return to Login.
            phone.OnLoop(() => App.webUser.SignOnDateTime = DateTime.Now.AddDays(-1));
            phone.Run("menu My Schedule");
            Assert.IsType<Login>(phone.CurrentPage);
            phone.Dispose();
        }
    }
}
