/*
 * Shows a party's resource rates as a list of text lines. The constructor builds the UI, marks the
 * page busy and starts LoadData without waiting. LoadData fetches the rates for the party and the
 * current web user, deserializes the JSON, formats each item as a title line, binds the list and
 * then clears busy.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalneRia.Classes;
using DalneRia.Controllers;
using DalneRia.Models;
using Newtonsoft.Json;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResourceRates : ContentPage
	{
        #region declarations
        #endregion declarations

        #region wrapper classes
        /// <summary>
        /// Maps the JSON's "PartyRate" array onto orderItems.
        /// </summary>
        public class RootObject
        {
            [JsonProperty(PropertyName = "PartyRate")]
            public List<Models.OrderItemType> orderItems { get; set; }
        }
        #endregion wrapper classes

		public ResourceRates (int partyId)
		{
            try
            {
                InitializeComponent();

                IsBusy = true;

                LoadData(partyId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region methods
        /// <summary>
        /// Runs as async void from the constructor, so the page shows before rates arrive and any
        /// exception here is shown as an alert, not returned to the constructor's try.
        /// </summary>
        private async void LoadData(int partyId)
        {
            try
            {
                // The dynamic result is handed to DeserializeObject<RootObject>, so at run time it
                // must be JSON text.
                dynamic result = await Controllers.OrderItemType.GetPartyRates(partyId, App.webUser.ID);

                List<ListViewMenuItem> rates = new List<ListViewMenuItem>();

                // On a null result or null rootObject, nothing is bound and IsBusy is left true.
                if (result != null)
                {
                    RootObject rootObject = JsonConvert.DeserializeObject<RootObject>(result);
                    if (rootObject != null)
                    {
                        // A missing "PartyRate" array leaves orderItems null, so this loop throws
                        // and the catch below shows the alert.
                        foreach (Models.OrderItemType orderItemType in rootObject.orderItems)
                        {
                            // Description "Labour" with Rate 45 gives the title "Labour    $45",
                            // with four spaces before the dollar sign and the rate in its default
                            // string form.
                            ListViewMenuItem rate = new ListViewMenuItem
                            {
                                Title = orderItemType.Description + "    $" + orderItemType.Rate
                            };

                            rates.Add(rate);
                        }

                        listOrderItems.ItemsSource = rates;

                        IsBusy = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Busy is cleared before the alert is awaited so the indicator stops while the
                // message shows.
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
        #endregion methods
    }
}
