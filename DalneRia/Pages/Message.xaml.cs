/*
 * Shows one message fetched by id for the signed-in web user and records the user's
 * acknowledgement of it. The constructor binds a busy placeholder, starts LoadData, and wires the
 * button. LoadData keeps the first returned message in a field, binds it and labels the button
 * from AgreeToTerm. The click handler saves a MessageParty built from that message and
 * App.webUser, then closes the page by a normal or modal pop depending on Notification.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Message : ContentPage
    {
        public Models.Message message;
        public Models.MessageParty messageParty;
        public class RootObject
        {
            /// <summary>
            /// Maps the JSON key "Message" to this list, so the response must be an object holding
            /// an array under that key.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("Message")]
            public List<Models.Message> messages { get; set; }

        }
        public Message(int id)
        {
            try
            {
                InitializeComponent();
                BindingContext = new Models.Message { IsBusy = true };
                // LoadData is not awaited; it returns at its first await, so the page shows the
                // busy placeholder until the data arrives.
                LoadData(id);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            btnDismiss.Clicked += btnDismiss_Clicked;
        }
        private async void LoadData(int id)
        {
            try
            {
                dynamic json = await Controllers.Message.GetMessage(id, App.webUser.ID);
                // A null response leaves the busy placeholder bound and shows no alert.
                if (json != null)
                {
                    RootObject result = Newtonsoft.Json.JsonConvert.DeserializeObject<RootObject>(json);
                    if (result != null)
                    {
                        // Only the first entry is used; an empty "Message" list throws here, and
                        // that exception is shown as an error.
                        this.message = result.messages[0];
                        if(message.AgreeToTerm)
                        {
                            this.btnDismiss.Text = "I Agree";
                        }
                        else
                        {
                            this.btnDismiss.Text = "Dismiss";
                        }
                        // Replacing the binding context drops the IsBusy placeholder set in the
                        // constructor.
                        this.BindingContext = this.message;
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Uses message, which stays null until LoadData finishes, so a press before then does
        /// nothing.
        /// </summary>
        private async void btnDismiss_Clicked(object sender, EventArgs e)
        {
            if (message == null)
                return;
            messageParty = new Models.MessageParty();
            messageParty.MessageID = message.ID;
            messageParty.PartyID = App.webUser.PartyID;
            // Local time, formatted as text by the current culture.
            messageParty.InsertDateTime = DateTime.Now.ToString();
            messageParty.WebUserID = App.webUser.ID;
            var result = await Controllers.Message.Save(this.messageParty);
            // A null save result leaves the page open with no message.
            if(result != null)
            {
                if (message.Notification)
                {
                    // Set before popping, so the flag is already true when the page is removed.
                    App.RefreshSelf = true;
                    await Navigation.PopAsync();
                }
                else
                {
                    await Navigation.PopModalAsync();
                }
                await DisplayAlert("Success", "Saved Record", "OK");
            }
        }
    }
}
