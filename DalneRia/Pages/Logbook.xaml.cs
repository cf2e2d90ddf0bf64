/*
 * Shows and edits one pilot logbook entry. The constructor binds a busy placeholder, wires the
 * Save and Delete buttons, and starts LoadData. LoadData either fetches an existing entry and its
 * pilot through the controller, or builds a blank entry for the given pilot. Save converts each
 * text box into the shared logbook model, sends it to the controller and pops the page. Delete
 * asks for confirmation, removes the entry by its ID and pops the page. Both handlers act on
 * whichever model the logbook field holds when they are clicked.
 */
using Newtonsoft.Json;
using DalneRia.Controllers;
using DalneRia.Models;
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Logbook : ContentPage
    {
        public LogbookRootObject logbookList;
        public PilotRootObject pilotList;
        /// <summary>
        /// The bound model. LoadData replaces this object once loading finishes, and the handlers
        /// always read it from this field.
        /// </summary>
        public Models.Logbook logbook; 
        /// <summary>
        /// Used only when a new entry is created; an existing entry keeps the pilot returned by the
        /// server.
        /// </summary>
        int PilotID;

        public Logbook(int id, int pilotId)
        {
            try
            {
                InitializeComponent();
                // The placeholder keeps the page marked busy until LoadData binds the real entry.
                logbook = new Models.Logbook() { IsBusy = true };
                PilotID = pilotId;
                BindingContext = logbook;
                btnSave.Clicked += btnSave_Clicked;
                btnDelete.Clicked += btnDelete_Clicked;
                // A positive id means an existing record, so only then is Delete made visible.
                if (id > 0)
                {
                    btnDelete.IsVisible = true;
                }
                // LoadData is async void, so the constructor returns before any data arrives.
                LoadData(id);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Always passes. Bad input is caught only by the conversion exceptions in Save.
        /// </summary>
        private bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Runs as async void, so its exceptions are shown here rather than returned to the
        /// caller.
        /// </summary>
        async void LoadData(int id)
        {
            try
            {
                if (id > 0)
                {
                    // The same response text is deserialized twice below, once as logbooks and
                    // once as pilots.
                    dynamic response = await DalneRia.Controllers.Logbook.GetLogbook(id, App.webUser.ID);
                    if (response != null)
                    {
                        logbookList = JsonConvert.DeserializeObject<LogbookRootObject>(response);
                        pilotList = JsonConvert.DeserializeObject<PilotRootObject>(response);
                        if (logbookList != null)
                        {
                            // Only the first entry and first pilot are used; an empty list throws
                            // here and is shown as an error.
                            logbook = logbookList.logbooks[0];
                            logbook.Pilot = pilotList.pilots[0];
                            // Users below front desk do not see the pilot labels.
                            if (!App.webUser.IsFrontDeskOrAbove())
                            {
                                lblPilot.IsVisible = false;
                                lblPilotDesc.IsVisible = false;
                            }

                            logbook.IsBusy = false;
                            // Rebinding is needed because logbook now refers to a different object
                            // than the placeholder.
                            BindingContext = logbook;

                        }
                    }
                }
                else
                {
                    // An ID of -1 marks an entry that has not been saved yet. The date is today's
                    // date in the device's short date format.
                    logbook = new Models.Logbook();
                    logbook.ID = -1;
                    logbook.IsBusy = false;
                    logbook.LogDate = DateTime.Now.ToShortDateString();
                    logbook.PilotID = PilotID;
                    lblPilotDesc.IsVisible = false;
                    lblPilot.IsVisible = false;
                    BindingContext = logbook;
                }
            }
            catch(Exception ex)
            {
                // Clears the busy state on whichever model is current, which may still be the
                // placeholder.
                logbook.IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (IsValid())
                {
                    // Both buttons stay disabled while the save is awaited, which stops a second
                    // click from sending another request.
                    btnSave.IsEnabled = false;
                    btnDelete.IsEnabled = false;

                    logbook.IsBusy = true;
                    logbook.WebUserID = App.webUser.ID;

                    // Convert.ToInt16 returns zero for null text but throws on empty or
                    // non-numeric text or values outside -32768 to 32767; the catch then lets the
                    // user correct the field and save again.
                    logbook.NumOfApproaches = Convert.ToInt16(txtNumOfApproaches.Text);
                    logbook.NumOfNonPrecApproaches = Convert.ToInt16(txtNumOfNonPrecApproaches.Text);
                    logbook.NumOfDayLandings = Convert.ToInt16(txtNumOfDayLandings.Text);
                    logbook.NumOfNightLandings = Convert.ToInt16(txtNumOfNightLandings.Text);
                    // Convert.ToDecimal follows the same rules as ToInt16 above: null text gives
                    // 0, while empty or unparsable text throws. Parsing uses the current culture,
                    // so for example "1,5" and "1.5" read differently per locale.
                    logbook.AircraftSEL = Convert.ToDecimal(txtAircraftSEL.Text);
                    logbook.AircraftMEL = Convert.ToDecimal(txtAircraftMEL.Text);
                    logbook.HighPerf = Convert.ToDecimal(txtHighPerf.Text);
                    logbook.Complex = Convert.ToDecimal(txtComplex.Text);
                    logbook.AircraftOther = Convert.ToDecimal(txtAircraftOther.Text);
                    logbook.CrossCountry = Convert.ToDecimal(txtCrossCountry.Text);
                    logbook.HelicopterRecip = Convert.ToDecimal(txtHelicopterReciprocating.Text);
                    logbook.HelicopterTurbine = Convert.ToDecimal(txtHelicopterTurbine.Text);

                    logbook.Day = Convert.ToDecimal(txtDay.Text);
                    logbook.Night = Convert.ToDecimal(txtNight.Text);
                    logbook.ActualInstrument = Convert.ToDecimal(txtActualInstrument.Text);
                    logbook.SimulatedInstrument = Convert.ToDecimal(txtSimulatedInstrument.Text);
                    logbook.Simulator = Convert.ToDecimal(txtSimulator.Text);
                    logbook.SoloSimulator = Convert.ToDecimal(txtSoloSimulator.Text);
                    logbook.DualReceived = Convert.ToDecimal(txtDualReceived.Text);
                    logbook.SoloTime = Convert.ToDecimal(txtSolo.Text);
                    logbook.OtherTime = Convert.ToDecimal(txtOtherTime.Text);
                    logbook.PilotInCommand = Convert.ToDecimal(txtPilotInCommand.Text);
                    logbook.SecondInCommand = Convert.ToDecimal(txtSecondInCommand.Text);
                    logbook.DutyTime = Convert.ToDecimal(txtDutyTime.Text);
                    logbook.DualGivenSEL = Convert.ToDecimal(txtDualGivenSEL.Text);
                    logbook.DualGivenMEL = Convert.ToDecimal(txtDualGivenMEL.Text);
                    logbook.BriefTime = Convert.ToDecimal(txtBriefTime.Text);
                    logbook.DualGivenHeliRecip = Convert.ToDecimal(txtDualGivenHelicopterReciprocating.Text);
                    logbook.DualGivenHeliTurbine = Convert.ToDecimal(txtDualGivenHelicopterTurbine.Text);

                    // Total time is taken as typed. It is not computed from the fields above.
                    logbook.TotalTime = Convert.ToDecimal(txtTotalTime.Text);

                    await DalneRia.Controllers.Logbook.SaveLogbook(logbook);
                    // The flag is raised only after the controller call returns without throwing.
                    App.RefreshSelf = true;
                    logbook.IsBusy = false;
                    // PopAsync is not awaited, so the success alert is requested while the page is
                    // already leaving.
                    Navigation.PopAsync();
                    await DisplayAlert("Success", "Saved Logbook Record", "OK");
                }
            }
            catch(Exception ex)
            {
                // After a failure the buttons come back on, so the user can correct the field and
                // try again.
                btnSave.IsEnabled = true;
                btnDelete.IsEnabled = true;
                logbook.IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        async void btnDelete_Clicked(object sender, EventArgs e)
        {
            // Returns true only when the user taps OK.
            bool confirm = await this.DisplayAlert("Confirm", "Delete Record", "OK", "Cancel");
            if (confirm)
            {
                btnSave.IsEnabled = false;
                btnDelete.IsEnabled = false;

                logbook.IsBusy = true;
                // ID is nullable. Delete is shown only for records loaded with a positive id.
                await DalneRia.Controllers.Logbook.DeleteLogbook(logbook.ID.Value, App.webUser.ID);
                App.RefreshSelf = true;
                logbook.IsBusy = false;
                Navigation.PopAsync();
            }
        }        
    }
}
