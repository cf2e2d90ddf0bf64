/*
 * Lists a plane's squawks: the constructor turns on the busy indicator and starts an async fetch
 * for that plane and the current web user. The fetch deserializes the JSON reply, copies each
 * entry into a new list, binds it to listSquawks and clears the busy flag; errors end in an alert.
 */
using Newtonsoft.Json;
using DalneRia.Controllers;
using DalneRia.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SquawkList : ContentPage
    {
        /// <summary>
        /// Matches the reply's JSON shape, whose "Table" array holds the squawk records.
        /// </summary>
        public class RootObject
        {
            [JsonProperty("Table")]
            public List<Squawk> squawks { get; set; }
        }
        public SquawkList(int planeId)
        {
            try
            {
                InitializeComponent();
                //This is needed for the {Binding IsBusy} bindings so that
                //the activity indicator spins and then the list is shown
                this.BindingContext = this;
                IsBusy = true;
                GetSquawks(planeId);
            }
            catch(Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Being async void, this is not awaited by the constructor, so the list fills after the
        /// page is built.
        /// </summary>
        public async void GetSquawks(int planeId)
        {
            try
            { 
                dynamic response = await Controllers.Resource.GetSquawks(planeId, App.webUser.ID);
                List<Squawk> squawks = new List<Squawk>();
                if (response != null)
                {
                    // If the reply lacks "Table", squawks stays null and the loop throws into the
                    // catch.
                    RootObject rootObject = JsonConvert.DeserializeObject<RootObject>(response);
                    foreach (Squawk item in rootObject.squawks)
                    {
                        // Only the date and description are carried into the bound items.
                        Squawk squawk = new Squawk();
                        squawk.SquawkDate = item.SquawkDate;
                        squawk.Description = item.Description;
                        squawks.Add(squawk);
                    }
                    listSquawks.ItemsSource = squawks;
                    IsBusy = false;
                }
            }
            catch(Exception e)
            {
                IsBusy = false;
                await DisplayAlert("Error", e.Message, "OK");
            }
        }
    }
}
