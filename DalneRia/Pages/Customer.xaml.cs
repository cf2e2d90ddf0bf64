/*
 * Shows one customer record. The constructor loads the XAML, binds a busy Pilot placeholder and
 * starts LoadData without waiting for it. LoadData fetches the record for the id and current web
 * user, parses the one response three ways, links the first user to the first customer and binds
 * that customer.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalneRia.Models;
using Xamarin.Forms.Internals;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Customer : ContentPage
    {
        /// <summary>
        /// These stay null until LoadData reaches its parse step.
        /// </summary>
        public CustomerRootObject customerList = null;
        public UserRootObject userList = null;
        public PartyRootObject partyList = null;
        public Models.Customer customer = null;
        public User user = null;
        public Party party = null;

        public Customer(int Id)
        {
            try
            {
                // inherited functions - initilized page with XAML items
                InitializeComponent();
                // The busy Pilot stays bound if loading fails or returns nothing.
                BindingContext = new Models.Pilot
                {
                    IsBusy = true
                };

                // LoadData is async void and is not awaited, so the constructor returns before
                // loading finishes; it shows its own exceptions.
                LoadData(Id);
            }
            catch (Exception ex)
            {
                // Constructors cannot await, so this alert's task is dropped.
                DisplayAlert("Error", ex.Message, "OK");
            }
        }

        async private void LoadData(int id)
        {
            try
            {
                dynamic response = await Controllers.Customer.GetCustomer(id, App.webUser.ID);
                if (response != null)
                {
                    // The same response is parsed three times, once for each root type.
                    customerList = Newtonsoft.Json.JsonConvert.DeserializeObject<CustomerRootObject>(response);
                    userList = Newtonsoft.Json.JsonConvert.DeserializeObject<UserRootObject>(response);
                    partyList = Newtonsoft.Json.JsonConvert.DeserializeObject<PartyRootObject>(response);

                    if (customerList != null)
                    {
                        // Only customerList is null-checked; an empty list here throws, which the
                        // catch below shows as an alert.
                        customer = customerList.customers[0];
                        user = userList.user[0];
                        party = partyList.party[0];

                        // Linking the user lets bindings reach user fields through the customer.
                        customer.User = user;

                        BindingContext = customer;
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
