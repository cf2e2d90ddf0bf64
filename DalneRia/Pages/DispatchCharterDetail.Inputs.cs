/*
 * Drives the inputs of the charter dispatch page: airport search and selection for the From and To
 * fields, normalizing of the four time fields to HH:MM, clearing of fields and instructor pickers,
 * autofill buttons for times, and a check before the dispatch is accepted. Each search sends the
 * text typed so far with the signed-in user's ID, deserializes the JSON reply and shows the
 * matches in a list under the field. Picking a match hides that list, writes the airport
 * identifier into the text box and stores the numeric ID on the shared dispatch object. IsValid
 * later reads those two IDs, so an airport counts only once it has been picked from a list.
 */
using System;
using Xamarin.Forms;

using Newtonsoft.Json;

using DalneRia.Models;
using DalneRia.Controllers;

namespace DalneRia.Pages
{
	public partial class DispatchCharterDetail : ContentPage
	{
        //From
        void listFrom_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {         
            // Exceptions are shown in an alert and go no further, so a failure here never escapes
            // the event handler.
            try
            {
                var selectedAirport = e.SelectedItem as Models.Airport;

                // A null or non-Airport selection returns at once and leaves the text box and the
                // stored ID as they were.
                if (selectedAirport == null)
                {
                    return;
                }

                // SurpressEvent is true only while the identifier is written into the text box, so
                // anything that checks it can tell this change was made by code and not typed.
                SurpressEvent = true;
                listFrom.IsVisible = false;
                txtFrom.Text = selectedAirport.Identifier;
                // Convert.ToInt32 throws on a value it cannot convert, and that lands in the catch
                // block below.
                dispatch.FromAirportID = Convert.ToInt32(selectedAirport.ID);
                SurpressEvent = false;
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        //To
        void listTo_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            try
            {
                // Same steps as the From handler, applied to listTo, txtTo and
                // dispatch.ToAirportID.
                var selectedAirport = e.SelectedItem as Models.Airport;

                if (selectedAirport == null)
                {
                    return;
                }

                SurpressEvent = true;
                listTo.IsVisible = false;
                txtTo.Text = selectedAirport.Identifier;
                dispatch.ToAirportID = Convert.ToInt32(selectedAirport.ID);
                SurpressEvent = false;
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        

        //Autocomplete

        //From
        public async void GetFromAirportsBySearchString()
        {
            try
            {
                // The search uses the current text of txtFrom. The reply is a JSON string that is
                // passed as a dynamic into DeserializeObject. A null reply leaves the list and its
                // visibility unchanged.
                dynamic jsonAirports = await Controllers.Airport.GetAirportsBySearchString(txtFrom.Text, App.webUser.ID);
                
                if (jsonAirports != null)
                {
                    var rootObject = JsonConvert.DeserializeObject<AirportRootObject>(jsonAirports);
                    
                    // The deserialized airports replace the list's previous matches in one step,
                    // and the list is then made visible so the user can pick one.
                    listFrom.ItemsSource = rootObject.airports;

                    listFrom.IsVisible = true;

                    // IsBusy is cleared only on this path, when a reply has arrived.
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        //To
        public async void GetToAirportsBySearchString()
        {
            try
            {
                // Same flow as the From search, driven by txtTo and filling listTo.
                dynamic jsonAirports = await Controllers.Airport.GetAirportsBySearchString(txtTo.Text, App.webUser.ID);
                
                if (jsonAirports != null)
                {
                    var rootObject = JsonConvert.DeserializeObject<AirportRootObject>(jsonAirports);
                    
                    listTo.ItemsSource = rootObject.airports;

                    listTo.IsVisible = true;

                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        //Format time fields
        private void SetTimeFormat(string txt)
        {
            // The text is normalized to HH:MM by its length alone, so its digits are never
            // checked. The string argument names the field; any other name does nothing.
            switch (txt)
            {
                case "txtOut":
                    // Examples for txtOut: "9" becomes "09:00" and "13" becomes "13:00".
                    switch (txtOut.Text.Length)
                    {
                        case 1:
                            this.txtOut.Text = "0" + this.txtOut.Text + ":00";
                            break;
                        case 2:
                            this.txtOut.Text = this.txtOut.Text + ":00";
                            break;
                        // Three digits are split as H:MM with a leading zero: "930" becomes
                        // "09:30".
                        case 3:
                            this.txtOut.Text = "0" + this.txtOut.Text.Substring(0, 1) + ":" + this.txtOut.Text.Substring(1, 2);
                            break;
                        // Four digits are split as HH:MM: "1345" becomes "13:45"; "9:30" only
                        // gains the leading zero.
                        case 4:
                            this.txtOut.Text = this.txtOut.Text.Contains(":") ? "0" + this.txtOut.Text : this.txtOut.Text.Substring(0, 2) + ":" + this.txtOut.Text.Substring(2, 2);
                            break;
                        // Five characters are taken to be HH:MM already and are left alone.
                        case 5:
                            break;
                        // An empty text or one longer than five characters is replaced with
                        // "00:00".
                        default:
                            this.txtOut.Text = "00:00";
                            break;
                    }
                    break;

                // Same rules by length as txtOut, applied to txtOff.
                case "txtOff":
                    switch (txtOff.Text.Length)
                    {
                        case 1:
                            this.txtOff.Text = "0" + this.txtOff.Text + ":00";
                            break;
                        case 2:
                            this.txtOff.Text = this.txtOff.Text + ":00";
                            break;
                        case 3:
                            this.txtOff.Text = "0" + this.txtOff.Text.Substring(0, 1) + ":" + this.txtOff.Text.Substring(1, 2);
                            break;
                        case 4:
                            this.txtOff.Text = this.txtOff.Text.Contains(":") ? "0" + this.txtOff.Text : this.txtOff.Text.Substring(0, 2) + ":" + this.txtOff.Text.Substring(2, 2);
                            break;
                        case 5:
                            break;
                        default:
                            this.txtOff.Text = "00:00";
                            break;
                    }
                    break;

                // Same rules by length, applied to txtOn.
                case "txtOn":
                    switch (txtOn.Text.Length)
                    {
                        case 1:
                            this.txtOn.Text = "0" + this.txtOn.Text + ":00";
                            break;
                        case 2:
                            this.txtOn.Text = this.txtOn.Text + ":00";
                            break;
                        case 3:
                            this.txtOn.Text = "0" + this.txtOn.Text.Substring(0, 1) + ":" + this.txtOn.Text.Substring(1, 2);
                            break;
                        case 4:
                            this.txtOn.Text = this.txtOn.Text.Contains(":") ? "0" + this.txtOn.Text : this.txtOn.Text.Substring(0, 2) + ":" + this.txtOn.Text.Substring(2, 2);
                            break;
                        case 5:
                            break;
                        default:
                            this.txtOn.Text = "00:00";
                            break;
                    }
                    break;

                // Same rules by length, applied to txtIn.
                case "txtIn":
                    switch (txtIn.Text.Length)
                    {
                        case 1:
                            this.txtIn.Text = "0" + this.txtIn.Text + ":00";
                            break;
                        case 2:
                            this.txtIn.Text = this.txtIn.Text + ":00";
                            break;
                        case 3:
                            this.txtIn.Text = "0" + this.txtIn.Text.Substring(0, 1) + ":" + this.txtIn.Text.Substring(1, 2);
                            break;
                        case 4:
                            this.txtIn.Text = this.txtIn.Text.Contains(":") ? "0" + this.txtIn.Text : this.txtIn.Text.Substring(0, 2) + ":" + this.txtIn.Text.Substring(2, 2);
                            break;
                        case 5:
                            break;
                        default:
                            this.txtIn.Text = "00:00";
                            break;
                    }
                    break;

            }

        }       

        //Instructors and Safety Pilots
        private void ClearDropDown(string ddl)
        {
            // Clearing a picker hides its icon, drops the instructor stored on the dispatch, and
            // sets SelectedIndex to -1, which leaves the picker with nothing selected. Names other
            // than the two shown do nothing.
            switch (ddl)
            {
                case "Instructor":
                    imgInstructor.IsVisible = false;
                    dispatch.SelectedInstructor = null;
                    lstInstructors.SelectedIndex = -1;
                    break;
                case "Instructor2":
                    imgInstructor2.IsVisible = false;
                    dispatch.SelectedInstructor2 = null;
                    lstInstructors2.SelectedIndex = -1;
                    break;
            }
        }

        /// <summary>
        /// The four time fields also blank their autofill button's text. The Hobbs, fuel and
        /// gallons fields only blank their own text. An unmatched name has no effect.
        /// </summary>
        private void ClearTime(string txt)
        {
            switch (txt)
            {
                case "txtOut":
                    this.txtOut.Text = "";
                    btnOutAutoFill.Text = "";
                    break;
                case "txtOff":
                    this.txtOff.Text = "";
                    btnOffAutoFill.Text = "";
                    break;
                case "txtOn":
                    this.txtOn.Text = "";
                    btnOnAutoFill.Text = "";
                    break;
                case "txtIn":
                    this.txtIn.Text = "";
                    btnInAutoFill.Text = "";
                    break;
                case "txtBeginHobbs":
                    this.txtBeginHobbs.Text = "";
                    break;
                case "txtEndHobbs":
                    this.txtEndHobbs.Text = "";
                    break;
                case "txFuelBegin":
                    this.txFuelBegin.Text = "";
                    break;
                case "txFuelUsed":
                    this.txFuelUsed.Text = "";
                    break;
                case "txtGalAdded":
                    this.txtGalAdded.Text = "";
                    break;
            }
        }

        private void BtnOutAutoFill_Clicked(object sender, EventArgs e)
        {
            // The first four characters of the button text are dropped and the rest becomes the
            // time. For example, a button text of "Out 09:30" yields "09:30", which is written to
            // the field and to dispatch.DateOut.
            this.txtOut.Text = btnOutAutoFill.Text.Substring(4,btnOutAutoFill.Text.Length - 4);
            dispatch.DateOut = txtOut.Text;
            // The button is hidden once its value has been used.
            this.btnOutAutoFill.IsVisible = false;
        }

        private void BtnOffAutoFill_Clicked(object sender, EventArgs e)
        {
            // Same as the Out button, feeding txtOff and dispatch.DateOff.
            this.txtOff.Text = btnOffAutoFill.Text.Substring(4, btnOffAutoFill.Text.Length - 4);
            dispatch.DateOff = txtOff.Text;
            this.btnOffAutoFill.IsVisible = false;
        }

        private void BtnOnAutoFill_Clicked(object sender, EventArgs e)
        {
            // Same as the Out button, feeding txtOn and dispatch.DateOn.
            this.txtOn.Text = btnOnAutoFill.Text.Substring(4, btnOnAutoFill.Text.Length - 4);
            dispatch.DateOn = txtOn.Text;
            this.btnOnAutoFill.IsVisible = false;
        }

        private void BtnInAutoFill_Clicked(object sender, EventArgs e)
        {
            // Same as the Out button, feeding txtIn and dispatch.DateIn.
            this.txtIn.Text = btnInAutoFill.Text.Substring(4, btnInAutoFill.Text.Length - 4);
            dispatch.DateIn = txtIn.Text;
            this.btnInAutoFill.IsVisible = false;
        }

        /// <summary>
        /// Returns true only when both airports have been picked, because only a picked list item
        /// sets an ID and text typed into the box alone sets none. Any exception shows an alert and
        /// counts as invalid.
        /// </summary>
        public bool IsValid()
        {
            bool valid = true;

            try
            {

                // Messages from an earlier call are removed first, so repeated checks never stack
                // duplicate errors.
                lblMessage.Children.Clear();

                // The header is added on every call. The panel is made visible only when at least
                // one error follows it.
                lblMessage.Children.Add(new Label { Text = "Please Correct the Following Errors:", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                

                // One label is added for each missing airport, so with both missing the panel
                // shows the header plus two errors.
                if (!dispatch.FromAirportID.HasValue)
                {
                    lblMessage.Children.Add(new Label { Text = "You must select From Airport.", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                    valid = false;
                }
                if (!dispatch.ToAirportID.HasValue)
                {
                    lblMessage.Children.Add(new Label { Text = "You must select To Airport.", Style = (Style)Xamarin.Forms.Application.Current.Resources["labelError"] });
                    valid = false;
                }               

                // When valid, the panel's visibility is not changed here.
                if (!valid)
                    lblMessage.IsVisible = true;

                return valid;
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
                // A failure while building the messages is reported as invalid, so the caller does
                // not go on.
                return false;
            }
        }
    }
}
