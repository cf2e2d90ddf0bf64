/*
 * Shows one order by id: the constructor binds a busy placeholder and starts LoadData without
 * awaiting it. LoadData fetches the order JSON for the current web user and parses that one string
 * into five root types. It then assembles one Models.Order from them and makes it the page's
 * BindingContext.
 */
using DalneRia.Controllers;
using DalneRia.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalneRia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Order : ContentPage
	{
        /// <summary>
        /// Hold the parsed roots after a load; they stay null until LoadData succeeds.
        /// </summary>
        public OrderRootObject orderList;
        public OrderItemRootObject orderItemList;
        public PilotRootObject pilotList;
        public AccountRootObject accountList;
        public AccountItemRootObject accountItemList;
        public Models.Order order;
        public OrderItem orderItem;
        public Models.Pilot pilot;
        public Models.Account account;
        public AccountItem accountItem;

        public Order (int Id)
		{
            InitializeComponent ();
            // The placeholder lets bindings show the loading state before any data arrives.
            BindingContext = new Models.Order() { IsBusy = true };
            IsBusy = true;
            // Not awaited, so the constructor returns at once and the page fills in later.
            LoadData(Id);
        }

        /// <summary>
        /// async void, so an exception is shown here as an alert; if the result is null the
        /// placeholder keeps the loading overlay showing.
        /// </summary>
        private async void LoadData(int Id)
        {
            try
            {
               // The id is sent as a string together with the signed-in user's ID.
               dynamic result = await Controllers.Order.GetById(Id.ToString(), App.webUser.ID);

                if (result != null)
                {
                    // The same JSON text is parsed five times; each root type reads only its own
                    // top-level array.
                    orderList = Newtonsoft.Json.JsonConvert.DeserializeObject<OrderRootObject>(result);
                    orderItemList = Newtonsoft.Json.JsonConvert.DeserializeObject<OrderItemRootObject>(result);
                    pilotList = Newtonsoft.Json.JsonConvert.DeserializeObject<PilotRootObject>(result);
                    accountList = Newtonsoft.Json.JsonConvert.DeserializeObject<AccountRootObject>(result);
                    accountItemList = Newtonsoft.Json.JsonConvert.DeserializeObject<AccountItemRootObject>(result);

                    // If this is null, nothing is bound and both busy flags stay set.
                    if (orderList != null)
                    {
                        // Only the first order, pilot and account are used; an order with no pilot
                        // or account row leaves those parts empty.
                        order = orderList.orders[0];
                        order.OrderItems = orderItemList.orderItems;
                        order.Pilot = pilotList.pilots.FirstOrDefault();
                        order.Account = accountList.accounts.FirstOrDefault();
                        order.AccountItems = accountItemList.accountItems;
                        order.IsBusy = false;
                        // The two lists get their sources directly, alongside the new
                        // BindingContext.
                        listOrderItems.ItemsSource = order.OrderItems;
                        listAccountItems.ItemsSource = order.AccountItems;
                        BindingContext = order;
                        IsBusy = false;

                    }
                }

            }
            catch (Exception ex)
            {
                // Only the page's flag is cleared here, before the alert is shown.
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
