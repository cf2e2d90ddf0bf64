using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using DalneRia.Models;

namespace DalneRia.Pages
{
    /// <summary>
    /// One aircraft, opened from ResourceList; leads to its rates and squawks.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Resource : ContentPage
    {
        public Models.Resource resource;

        public Resource(int id)
        {
            InitializeComponent();

            // Placeholder context with IsBusy set, so the loading overlay shows until LoadData
            // binds the aircraft.
            BindingContext = new Models.Resource { IsBusy = true };

            LoadData(id);
        }

        async void LoadData(int id)
        {
            try
            {
                // The aircraft row comes under the "Plane" key.
                dynamic response = await Controllers.Resource.GetResource(id, App.webUser.ID);
                if (response != null)
                {
                    ResourceRootObject resourceList = JsonConvert.DeserializeObject<ResourceRootObject>(response);
                    resource = resourceList.resources[0];
                    BindingContext = resource;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        void btnRates_Clicked(object sender, EventArgs e)
        {
            // Rates are kept by the aircraft's party key, not its plane ID.
            ResourceRates page = new ResourceRates(Convert.ToInt32(resource.PartyID));
            page.Title = "Rates";
            Navigation.PushAsync(page);
        }

        void btnSquawks_Clicked(object sender, EventArgs e)
        {
            SquawkList page = new SquawkList(Convert.ToInt32(resource.ID));
            page.Title = "Squawks";
            Navigation.PushAsync(page);
        }
    }
}
