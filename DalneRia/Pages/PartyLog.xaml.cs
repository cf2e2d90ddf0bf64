/*
 * Shows one party's journal entries in a list, adds new entries from a date picker and text field,
 * and deletes entries the current user is allowed to remove. GetPartyLog fetches the entries
 * through the controller, deserializes the JSON reply into RootObject, copies each entry and binds
 * the copies to listPartyLog. btnAdd_Clicked runs IsValid, builds a model from the form, saves it
 * and then reloads the list. ListView_Delete checks the user's role, asks for confirmation,
 * deletes the entry and reloads. Adding and deleting both rely on m_partyId, which the constructor
 * sets, to know which party's list to reload.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;
using DalneRia.Classes;
using DalneRia.Controllers;
using DalneRia.Models;

namespace DalneRia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PartyLog : ContentPage
	{
        /// <summary>
        /// btnAdd_Clicked sets this to the entry being saved, and replaces its ID with the new
        /// row's ID when the reply is positive.
        /// </summary>
        public DalneRia.Models.PartyLog partyLog;

        /// <summary>
        /// This is the party whose journal is shown: it becomes the PartyID of new entries and is
        /// the party reloaded after an add or delete.
        /// </summary>
        public int m_partyId;

        /// <summary>
        /// This is the shape of the JSON reply, where the entries sit in an array under the "Table"
        /// key.
        /// </summary>
        public class RootObject
        {
            [JsonProperty("Table")]
            public List<DalneRia.Models.PartyLog> partyLogs { get; set; }
        }

        public PartyLog (int partyId)
		{
			try
			{
				InitializeComponent ();
                // Binding to the page itself lets the XAML bind to IsBusy and to this class's
                // members.
                BindingContext = this;

                btnAdd.Clicked += btnAdd_Clicked;

				IsBusy = true;
				// GetPartyLog is async void, so the constructor doesn't wait for it and the list
				// fills when the reply arrives; partyId is passed in directly rather than read
				// from m_partyId.
				GetPartyLog(partyId);
                m_partyId = partyId;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

        public async void GetPartyLog(int partyId)
        {
            try
            {
                // The reply goes to JsonConvert as a string; a null reply leaves the list as it
                // was.
                dynamic dynObj = await Controllers.PartyLog.GetPartyLog(partyId, App.webUser.ID);

                List<DalneRia.Models.PartyLog> partyLogs = new List<DalneRia.Models.PartyLog>();
                if (dynObj != null)
                {
                    RootObject root = JsonConvert.DeserializeObject<RootObject>(dynObj);
                    // Each entry is copied field by field into a new model, so any field not
                    // listed here, such as WebUserID, keeps its default value.
                    foreach (DalneRia.Models.PartyLog partyLog in root.partyLogs)
                    {
                        DalneRia.Models.PartyLog newPartyLog = new DalneRia.Models.PartyLog();
                        newPartyLog.ID = partyLog.ID;
                        newPartyLog.PartyID = partyLog.PartyID;
                        newPartyLog.CompanyID = partyLog.CompanyID;
                        newPartyLog.LogEntry = partyLog.LogEntry;
                        newPartyLog.LogEntryDate = partyLog.LogEntryDate;
                        newPartyLog.InstructorName = partyLog.InstructorName;
                        newPartyLog.InsertPartyID = partyLog.InsertPartyID;
                        newPartyLog.InsertDateTime = partyLog.InsertDateTime;
                        newPartyLog.UpdatePartyID = partyLog.UpdatePartyID;
                        newPartyLog.UpdateDateTime = partyLog.UpdateDateTime;
                        partyLogs.Add(newPartyLog);
                    }
                    // Assigning a new list to ItemsSource redraws the whole ListView.
                    listPartyLog.ItemsSource = partyLogs;

                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                // This method is async void, so an exception would reach no caller's try block;
                // it is shown here.
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

		/// <summary>
		/// lblMessage is rebuilt from scratch on each call, with the header label first and then
		/// one label for each failed check, and it is shown only when a check fails.
		/// </summary>
		private bool		IsValid()
		{
			var isValid = true;

			lblMessage.Children.Clear();
			lblMessage.Children.Add(new Label() { Text = "Please Correct the Following Errors:", Style = (Xamarin.Forms.Style)Xamarin.Forms.Application.Current.Resources["labelError"] });

			if (dpLogEntryDate.Date.ToString().Length == 0)
			{
				lblMessage.Children.Add(new Label() { Text = "Invalid Journal Date", Style = (Xamarin.Forms.Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
				isValid = false;
				dpLogEntryDate.Focus();
			}
			
			// A null or empty entry fails this check, while text made only of whitespace passes.
			if (string.IsNullOrEmpty(txtLogEntry.Text))
			{
				lblMessage.Children.Add(new Label() { Text = "Invalid Journal Entry", Style = (Xamarin.Forms.Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
				isValid = false;
				// When both checks fail, focus ends on the entry field because this call runs
				// last.
				txtLogEntry.Focus();
			}

			if (!isValid)
				lblMessage.IsVisible = true;
			else
				lblMessage.IsVisible = false;

			return isValid;	
		}

        /// <summary>
        /// The MenuItem's CommandParameter carries the model of the row it was opened on.
        /// </summary>
        public async void ListView_Delete(Object sender, EventArgs e)
        {
            // Get the selected entry
            var m = (MenuItem)sender;
            Models.PartyLog partyLog = (Models.PartyLog)m.CommandParameter;

            // Front desk or above may delete any entry, while an instructor (Instructor == 1) may
            // delete only entries whose InsertPartyID matches their own PartyID.
            if (App.webUser.IsFrontDeskOrAbove() || (App.webUser.Instructor == 1 && App.webUser.PartyID == partyLog.InsertPartyID))
            {
                bool canDelete = await DisplayAlert("Confirm", "Delete Record", "OK", "Cancel");
                if (canDelete)
                {
                    IsBusy = true;
                    try
                    {
                        dynamic dynObj = await Controllers.PartyLog.DeletePartyLog(partyLog.ID, App.webUser.ID);
                        // Whatever the reply, the page is not left busy.
                        IsBusy = false;
                        if (dynObj != null)
                        {
                            // The reply is read as the number of rows deleted, and a count of zero
                            // shows no message and doesn't reload.
                            int rowsDeleted = Convert.ToInt32(dynObj);
                            if (rowsDeleted > 0)
                            {
                                // The reload isn't awaited, so the success alert can appear before
                                // the list refreshes.
                                GetPartyLog(m_partyId);
                                await DisplayAlert("Success", "Deleted Record", "OK");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        await DisplayAlert("Error", ex.Message, "OK");
                    }
                }
            }
            else
            {
                await DisplayAlert("Error", "You don't have permissions to Delete this entry.", "OK");
            }
        }

        private async void btnAdd_Clicked(Object sender, EventArgs e)
        {
            try
            {
                if (IsValid())
                {
                    // Disabling the button stops a second tap from sending the same entry again
                    // while the save is still pending.
                    btnAdd.IsEnabled = false;
                    IsBusy = true;

                    partyLog = new DalneRia.Models.PartyLog();
                    // The ID starts at -1 and is replaced below only when the reply is positive.
                    partyLog.ID = -1;
                    partyLog.PartyID = m_partyId;
                    partyLog.CompanyID = App.webUser.CompanyID;
                    // Dates go into the model as short date strings in the device's current
                    // culture.
                    partyLog.LogEntryDate = dpLogEntryDate.Date.ToShortDateString();
                    partyLog.LogEntry = txtLogEntry.Text;
                    partyLog.InsertPartyID = Convert.ToInt32(App.webUser.PartyID);
                    // Building the DateTime from year, month and day gives today at midnight, so
                    // the insert and update stamps carry no time of day.
                    partyLog.InsertDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).ToShortDateString();
                    partyLog.UpdatePartyID = Convert.ToInt32(App.webUser.PartyID);
                    partyLog.UpdateDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).ToShortDateString();
                    partyLog.WebUserID = App.webUser.ID;

                    dynamic dynObj = await Controllers.PartyLog.SavePartyLog(partyLog);
                    if (dynObj != null)
                    {
                        // A positive reply is the new row's ID; zero or a negative value leaves
                        // the form filled.
                        int newID = Convert.ToInt32(dynObj);
                        if (newID > 0)
                        {
                            partyLog.ID = newID;

                            // This resets the form to today's date with empty text, ready for the
                            // next entry.
                            dpLogEntryDate.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                            txtLogEntry.Text = "";

                            GetPartyLog(m_partyId);

                            btnAdd.IsEnabled = true;

                            await DisplayAlert("Success", "Saved Record", "OK");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in validation, in the save call or in converting the reply all land
                // here.
                DisplayAlert("Error", ex.Message, "OK");
            }
            finally
            {
                // Whatever the reply, the page is not left busy and the entry can be sent again.
                btnAdd.IsEnabled = true;
                IsBusy = false;
            }
        }
    }
}
