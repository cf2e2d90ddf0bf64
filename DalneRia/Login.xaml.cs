using System;
using Newtonsoft.Json.Linq;
using DalneRia.Classes;
using DalneRia.Controllers;
using DalneRia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage {
        public Login() {
            InitializeComponent();
            IsBusy = false;
            BindingContext = this;

            // The saved signon prefills the field even when no password was saved.
            if (Application.Current.Properties.ContainsKey("signon")) {                               //Load the last login id from local storage.  Local storage was the only way I could get it TO PERSIST.
                LoginId.Text = Application.Current.Properties["signon"].ToString();
            }

            // An empty stored password counts as not saved, so the switch stays off.
            if (Application.Current.Properties.ContainsKey("password") && Application.Current.Properties["password"].ToString() != "") {                                   //Load the last password from local storage. 
                Password.Text = Application.Current.Properties["password"].ToString();
                swSavePassword.IsToggled = true;
            }

            btnLogin.Clicked += btnLogin_Clicked;
        }

        /// <summary>
        /// With ntfnRequired the login button is disabled, so sign-in is blocked until the
        /// notification is confirmed on the website.
        /// </summary>
        public Login(bool ntfnRequired) {
            InitializeComponent();
            if (ntfnRequired) {
                Message.Text = "You have a pending notification, please login into the ZensaLio website to confirm before using this app.";
                btnLogin.IsEnabled = false;
            }
        }

        async void btnLogin_Clicked(object sender, EventArgs e) {                            //Everything needs to run on a separat thread otherwise we get no response from the app while it is working.
            // A fresh WebUser is set before the request, so a failed or rejected sign-in never
            // leaves the previous user's state in App.webUser.
            App.webUser = new Models.WebUser();
            try {
                BindingContext = this;
                IsBusy = true;
                dynamic signOnResult = await Controllers.WebUser.SignOn(LoginId.Text, Password.Text);
                // A null result means rejected credentials; thrown errors go to the alert instead.
                if (signOnResult != null) {
                    App.webUser.SignOnDateTime = DateTime.Now;
                    App.webUser.State = signOnResult;
                    // Only a successful sign-in overwrites the saved signon and password.
                    Application.Current.Properties["signon"] = LoginId.Text;                                       //Store signon in local storage for next login.
                    if (swSavePassword.IsToggled) {
                        Application.Current.Properties["password"] = Password.Text;                               //Store the password in local storage for next login.
                    }
                    else {
                        // With the switch off an empty string is written rather than the key
                        // removed, which the constructor reads as no saved password.
                        Application.Current.Properties["password"] = "";
                    }

                    // MultiUser and MultiLocation are read after State is assigned; either one
                    // leads to company selection, and parties are loaded only on the direct path.
                    if (App.webUser.MultiUser == 1) {
                        Application.Current.MainPage = new MultiUserSignOn {Title = "Select Company"};                                               //Based on the setting allowing multiple companies.
                    }
                    else if (App.webUser.MultiLocation) {
                        Application.Current.MainPage = new MultiUserSignOn {Title = "Select Company"};
                    }
                    else {
                        Utility.LoadPartys();
                        Application.Current.MainPage = new MasterDetailPage1();
                    }
                }
                else {
                    Message.Text = "Invalid credentials, please try again...";
                    Message.IsVisible = true;
                }
                IsBusy = false;
            }
            catch (Exception ex) {
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
