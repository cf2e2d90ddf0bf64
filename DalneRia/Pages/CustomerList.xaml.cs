/*
 * Searches customers as the user types and opens a detail page for a tapped result. Text longer
 * than two characters marks the page busy and starts a fetch from Controllers.Customer with the
 * signed-in user's ID. The JSON reply fills the list. Tapping a row pushes a Customer page built
 * from that row.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DalneRia.Controllers;
using DalneRia.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerList : ContentPage
    {
        public CustomerList()
        {
            InitializeComponent();
            // Binding the page to itself lets the XAML bind to page properties such as IsBusy.
            this.BindingContext = this;

            txtSearch.TextChanged += txtSearch_TextChanged;
            listCustomers.ItemTapped += ListView_ItemSelected;
        }

        void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // For example, "ab" starts no search, while "abc" does.
            if (txtSearch.Text.Length > 2)
            {
                this.IsBusy = true;
                GetCustomersBySearchString();
            }
        }

        /// <summary>
        /// Maps the reply's "Table" array onto the customers list.
        /// </summary>
        public class RootObject
        {
            [JsonProperty("Table")]
            public List<Models.Customer> customers { get; set; }
        }

        /// <summary>
        /// Being async void, it cannot be awaited, so each keystroke past two characters starts its
        /// own request.
        /// </summary>
        public async void GetCustomersBySearchString()
        {
            try
            {
                dynamic json = await Controllers.Customer.GetCustomersBySearchString(txtSearch.Text, App.webUser.ID);
                if (json != null)
                {
                    var result = JsonConvert.DeserializeObject<RootObject>(json);
                    listCustomers.ItemsSource = result.customers;
                    listCustomers.IsVisible = true;
                    this.IsBusy = false;
                }

            }
            catch (Exception e)
            {
                DisplayAlert("Error", e.Message, "OK");
            }

        }

        void ListView_ItemSelected(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var item = e.Item as Models.Customer;
                if (item == null)
                    return;

                // The row's ID is converted to an int for the page's constructor.
                Customer customer = new Customer(Convert.ToInt32(item.ID));
                customer.Title = item.DisplayName;
                Navigation.PushAsync(customer);
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }

        }
    }
}
