/*
 * A page that shows the account items for one party. The constructor picks the mode. Staff, or
 * users holding the pending-order deposit permission, search for a pilot by name. Other users load
 * their own PartyID at once. Choosing a pilot sets PartyID and calls LoadData, which fetches one
 * JSON response, merges its rows and binds them to the page. Tapping a bound item opens its order.
 * IsBusy doubles as a guard against starting a search while a request is running.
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
    public partial class Account : ContentPage
    {
        /// <summary>
        /// These fields are filled by LoadData, each deserialized from the same response.
        /// </summary>
        public AccountRootObject accountList;
        public PilotRootObject pilotList;
        public AccountItemRootObject accountItemList;
        public PartyRootObject partyList;
        public Models.Account account;
        public AccountItem accountItem;
        public int PartyID;
        public string PilotName;

        /// <summary>
        /// Maps the "Table" array of the pilot search response onto a list of pilots.
        /// </summary>
        public class RootObject
        {
            [JsonProperty("Table")]
            public List<Models.Pilot> pilots { get; set; }
        }

        public Account()
        {
            InitializeComponent();
            // The page binds to itself until LoadData finds an account, and then it binds to that
            // account.
            BindingContext = this;
            IsBusy = true;
            if (App.webUser.IsFrontDeskOrAbove() || App.webUser.CheckPermission((int)Classes.enumPermissions.eDepositPendingOrder))
            {
                // A PartyID of 0 means no party has been chosen yet, so the check below skips
                // LoadData until a pilot is picked.
                PartyID = 0;
                lblPilot.IsVisible = true;
                txtSearch.IsVisible = true;
                listAccountItems.IsVisible = false;
                IsBusy = false;
                txtSearch.TextChanged += txtSearch_TextChanged;
                listPilots.ItemSelected += listPilots_ItemSelected;
            }
            else
            {
                PartyID = (int)App.webUser.PartyID;
            }

            if (PartyID > 0)
                LoadData();
            listAccountItems.ItemTapped += ListView_ItemSelected;
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the search box hides the item list, which lets a new search run.
            if (txtSearch.Text.Length == 0 && listAccountItems.IsVisible)
                listAccountItems.IsVisible = false;
            // A search needs at least three characters. It does not run while a request is in
            // flight or while a pilot's items are showing.
            if (txtSearch.Text.Length > 2 && !listAccountItems.IsVisible && !IsBusy)
            {
                IsBusy = true;
                GetPilotsBySearchString();
            }
        }

        public async void GetPilotsBySearchString()
        {
            try
            {
                // The text may have been cleared by the time the search starts, so the method
                // releases IsBusy and stops.
                if (txtSearch.Text.Length == 0)
                {
                    IsBusy = false;
                    return;
                }
                dynamic json = await Controllers.Pilot.GetPilotsBySearchString(txtSearch.Text, App.webUser.ID);
                if (json != null)
                {
                    RootObject rootObject = JsonConvert.DeserializeObject<RootObject>(json);
                    listPilots.ItemsSource = rootObject.pilots;
                    listPilots.IsVisible = true;
                }
                // IsBusy is released even when the response is null, so typing can trigger another
                // search.
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }

        }

        private void listPilots_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var itemPilot = e.SelectedItem as Models.Pilot;

                if (itemPilot == null)
                    return;
                IsBusy = true;
                listPilots.IsVisible = false;
                // The item list is made visible before the text is set below, so the TextChanged
                // handler that fires does not start a new search.
                listAccountItems.IsVisible = true;
                txtSearch.Text = itemPilot.LastName + ", " + itemPilot.FirstName;
                PartyID = Convert.ToInt32(itemPilot.PartyID);
                LoadData();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private async void LoadData()
        {
            try
            {
                dynamic accountListAll = await Controllers.Account.GetAccountAccountItems(PartyID.ToString(), App.webUser.ID);
                if (accountListAll != null)
                {
                    // All three root types read the same JSON, and each picks out its own part of
                    // it.
                    accountList = JsonConvert.DeserializeObject<AccountRootObject>(accountListAll);
                    pilotList = JsonConvert.DeserializeObject<PilotRootObject>(accountListAll);
                    accountItemList = JsonConvert.DeserializeObject<AccountItemRootObject>(accountListAll);

                    // Consecutive items with the same OrderID are merged into one row, and iCount
                    // advances only when neighbours differ. For OrderIDs [5,5,7], item 0 takes
                    // item 1's TransAmount as its payment amount, and item 1 is removed. That
                    // leaves [5,7], which ends the loop. In a run of three, the last item's amount
                    // is kept. An empty list gives a bound of -1, so the loop does not run.
                    for (int iCount = 0; iCount < accountItemList.accountItems.Count - 1;)
                    {
                        if (accountItemList.accountItems[iCount].OrderID == accountItemList.accountItems[iCount + 1].OrderID)
                        {
                            accountItemList.accountItems[iCount].TransAmountPayment = accountItemList.accountItems[iCount + 1].TransAmount;
                            accountItemList.accountItems[iCount].PaymentTypeDescription = "Payments";
                            accountItemList.accountItems[iCount].ListIconPayment = "myaccount.png";
                            accountItemList.accountItems.RemoveAt(iCount + 1);
                        }
                        else
                            iCount++;
                    }
                    if (accountList != null && accountList.accounts.Count > 0)
                    {
                        // Takes only the first account row; with none, no account is shown.
                        account = accountList.accounts[0];
                        account.AccountItems = accountItemList.accountItems;
                        account.IsBusy = false;
                        listAccountItems.ItemsSource = account.AccountItems;
                        // From here, page bindings resolve against the account rather than the
                        // page.
                        BindingContext = account;                    
                    }
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
        
        void ListView_ItemSelected(object sender, ItemTappedEventArgs e)
        {
            var selectedItem = e.Item as AccountItem;

            // Items without an OrderID ignore taps.
            if (selectedItem == null || selectedItem.OrderID == null)
                return;
            Order order = new Order(Convert.ToInt32(selectedItem.OrderID)); 
            // The order page is titled with its order number.
            order.Title = selectedItem.OrderID.ToString();
            Navigation.PushAsync(order);
        }
    }
}
