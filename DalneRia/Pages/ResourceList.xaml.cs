/*
 * Loads the current web user's resources into a list and opens a detail page for a tapped item.
 * The constructor binds the page to itself, sets IsBusy, then starts GetResources without awaiting
 * it. GetResources fetches JSON for App.webUser.ID, reads its "Table" array, copies each entry
 * into a display model, binds the list, clears IsBusy and attaches the tap handler.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using DalneRia.Controllers;
using DalneRia.Models;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResourceList : ContentPage
    {
        public ResourceList()
        {
            try
            {
                InitializeComponent();
                this.BindingContext = this;
                IsBusy = true;
                // GetResources is async void, so the constructor returns before any data arrives,
                // and the method's errors are handled inside it.
                GetResources();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async void GetResources()
        {
            try
            {
                dynamic response = await Controllers.Resource.GetResources(App.webUser.ID);
                List<Models.Resource> resources = new List<Models.Resource>();
                if (response != null)
                {
                    foreach (Models.Resource item in ((RootObject)JsonConvert.DeserializeObject<RootObject>(response)).resources)
                    {
                        Models.Resource res = new Models.Resource();
                        res.ID = item.ID;
                        // Make and Model are joined with a space, so "A" and "B" give "A B".
                        res.Make = item.Make + " " + item.Model;
                        res.TailNumber = item.TailNumber;
                        res.AircraftIdentifier = item.AircraftIdentifier;
                        res.Year = item.Year;
                        res.Equipment = item.Equipment;
                        // The image path comes from the item's ID, so ID 7 ends in "7-1.jpg".
                        res.ResourceImage = "https://www.fleetbooking.example/mobileapi/aircraft/" + item.ID + "-1.jpg";
                        resources.Add(res);
                    }
                    listResources.ItemsSource = resources;
                    IsBusy = false;
                }
                // This runs whether or not the response was null, but an exception before it skips
                // it.
                listResources.ItemTapped += ListView_ItemSelected;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private void ListView_ItemSelected(object sender, ItemTappedEventArgs e)
        {
            var selResource = e.Item as Models.Resource;
            if (selResource == null) return;
            // Convert.ToInt32 throws if the ID can't be converted.
            Resource page = new Resource(Convert.ToInt32(selResource.ID));
            page.Title = selResource.TailNumber + " " + selResource.Make;
            Navigation.PushAsync(page);

        }

        public class RootObject
        {
            /// <summary>
            /// Maps the JSON "Table" array onto this list.
            /// </summary>
            [JsonProperty(PropertyName = "Table")]
            public List<Models.Resource> resources { get; set; }
        }
    }
}
