/*
 * Checks that the app starts on the Login page with its controls, and that a sign-on name stored
 * in the application properties is filled in when the app starts again.
 */
using DalneRia.Device;
using Xamarin.Forms;
using Xunit;

namespace DalneRia.Tests
{
    public class StartTests : IClassFixture<Harness>
    {
        readonly Harness harness;
        public StartTests(Harness harness) { this.harness = harness; }

        [Fact]
        public void MainActivityShowsLoginWithTheSavedSignOn()
        {
            var phone = Phone.Start();
            Assert.IsType<Login>(phone.CurrentPage);
            foreach (var name in new[] { "LoginId", "Password", "swSavePassword", "btnLogin" })
                Assert.Contains(name + " ", phone.Screen());
            // Stored through OnLoop before quitting, so the next start can read it back.
            phone.OnLoop(() => Application.Current.Properties["signon"] = "pilot");
            phone.Run("quit");

            phone = Phone.Start();
            Assert.Equal("pilot", phone.Find<Entry>("LoginId").Text);
            phone.Dispose();
        }
    }
}
