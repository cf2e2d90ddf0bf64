/*
 * These xUnit tests share one Harness fixture across the class. Each test signs on as a named
 * login, drives the app with text commands through Phone.Run, and checks both the returned screen
 * text and controls found by name. Customer search, aircraft rates and squawks, and the pilot's
 * account with its order are checked against the harness's seeded data. Two theories first rebuild
 * account 90 in the shared Store through OpenAccount, then check how account items merge into rows
 * and how the balance is signed and coloured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalneRia.Api;
using DalneRia.Device;
using DalneRia.Stubs;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace DalneRia.Tests
{
    public class AccountTests : IClassFixture<Harness>
    {
        readonly Harness harness;
        public AccountTests(Harness harness) { this.harness = harness; }

        [Fact]
        public void CustomerSearchOpensTheCustomerWithContactAndSignOn()
        {
            using var phone = harness.SignOn("charter");
            phone.Run("menu Customers");
            Assert.Contains("[0] Traveller, Lina", phone.Run("type txtSearch Trav"));
            var screen = phone.Run("row listCustomers 0");
            Assert.Contains("== Traveller, Lina [Customer] ==", screen);
            Assert.Contains("\"lina@mail.example\"", screen);
            Assert.Contains("\"555-0312\"", screen);
            Assert.Equal(("Lina Traveller", "lina", "lina"),
                (phone.Find<Entry>("txtFullName").Text, phone.Find<Entry>("txtSignOn").Text, phone.Find<Entry>("txtPassword").Text));
            phone.Run("back");
            Assert.Contains("== Traveller, Lina [Customer] ==", phone.Run("row listCustomers 0"));   // the row already selected
        }

        [Fact]
        public void AircraftListOpensTheAircraftWithItsRatesAndSquawks()
        {
            using var phone = harness.SignOn("staff");
            Assert.Contains("[2] N103DR", phone.Run("menu Aircraft"));
            Assert.Contains("== N101DR Dalnair DT-4 [Resource] ==", phone.Run("row listResources 0"));
            var rates = phone.Run("tap btnRates");
            Assert.Contains("[0] Rental (wet)    $145.00", rates);
            Assert.Contains("[1] Block rental (10 h)    $135.00", rates);
            phone.Run("back");
            var squawks = phone.Run("tap btnSquawks");
            Assert.Contains("listSquawks ListView 1 rows", squawks);
            Assert.Contains("Left landing light inoperative", squawks);
        }

        [Fact]
        public void PilotSeesHisAccountAndATapOpensTheOrder()
        {
            using var phone = harness.SignOn("pilot");
            // Clears what the pilot is shown right after sign-on and answers the dialog that
            // follows, so the menu command reaches the flyout.
            phone.Run("tap btnDismiss");
            phone.Run("answer OK");
            var screen = phone.Run("menu My Account");
            Assert.Contains("\"$440.00\"", screen);
            Assert.Contains("\"$500.00\"", screen);
            // The expected date uses the current culture's short date format, so this matches on
            // any culture as long as the row is formatted the same way.
            Assert.Contains("[0] 1 | " + DateTime.Today.AddDays(-1).ToShortDateString() + " | Flight N101DR | $304.50 | Payments | $304.50", screen);
            Assert.Contains("listAccountItems ListView 3 rows", screen);
            Assert.Contains("[Account] ==", phone.Run("row listAccountItems 2"));   // the deposit has no order
            var order = phone.Run("row listAccountItems 0");
            Assert.Contains("== 1 [Order] ==", order);
            Assert.Contains("[0] Aircraft rental | N101DR Dalnair DT-4 | Unit Price | Units | Total | 145.00 | 2.1 | 304.50", order);
            Assert.Contains("[0] Credit Card | $304.50 | " + DateTime.Today.AddDays(-1).ToShortDateString() + " | CC-5521 | Card payment", order);
        }

        /// <summary>
        /// Gives Sam Student an account with the items "orderId:transTypeId:amount" (orderId "-" for none), all of
        /// yesterday, and opens it as staff do: search, then pick the pilot.
        /// </summary>
        Phone OpenAccount(string items)
        {
            var store = harness.Store;
            // The Store is shared by every test in the class, so account 90 and its items are
            // removed first; otherwise a second theory case would also see the first case's items.
            store.T("Account").RemoveAll(a => (int)a["ID"] == 90);
            store.T("AccountItem").RemoveAll(i => (int)i["AccountID"] == 90);
            store.T("Account").Add(new JObject { ["ID"] = 90, ["PartyID"] = 14, ["CompanyID"] = 1 });
            // Item IDs start at 901 because the counter is pre-incremented.
            int id = 900;
            // Each space-separated entry is "order:type:amount". For example, "91:2:40.00" gives
            // OrderID 91, TransTypeID 2, amount 40.00 and description "Check", because only type
            // "1" is labelled "Charge". An order of "-" stores a null OrderID.
            foreach (var f in items.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(i => i.Split(':')))
                store.T("AccountItem").Add(new JObject
                {
                    ["ID"] = ++id, ["AccountID"] = 90, ["OrderID"] = f[0] == "-" ? null : (int?)int.Parse(f[0]), ["TransTypeID"] = int.Parse(f[1]),
                    ["TransDate"] = Store.Iso(DateTime.Today.AddDays(-1)), ["TransDescription"] = "Item " + id, ["TransAmount"] = decimal.Parse(f[2]),
                    ["PaymentTypeDescription"] = f[1] == "1" ? "Charge" : "Check",
                });
            // A new staff session is opened after the store is changed, and Sam is reached through
            // the pilot search, as staff would do it.
            var phone = harness.SignOn("staff");
            phone.Run("menu My Account");
            phone.Run("type txtSearch Sam");
            phone.Run("row listPilots 0");
            return phone;
        }

        /// <summary>
        /// The expected rows come from these cases. Two items of order 91 become one row showing
        /// the payment ($40.00). With two payments in a row, the row shows $60.00, the last one,
        /// not their sum. Different orders stay as separate rows with no payment amount. Items
        /// without an order also merge into one row, which has a blank OrderID.
        /// </summary>
        [Theory]
        [InlineData("91:1:100.00 91:2:40.00", "91 Payments $40.00")]
        [InlineData("91:1:100.00 91:2:40.00 91:2:60.00", "91 Payments $60.00")]
        [InlineData("91:1:100.00 92:1:30.00", "91 Charge , 92 Charge ")]
        [InlineData("-:2:50.00 -:2:70.00", " Payments $70.00")]
        public void AdjacentItemsOfOneOrderMergeIntoOneRow(string items, string rows)
        {
            using var phone = OpenAccount(items);
            var list = phone.Find<ListView>("listAccountItems");
            // ItemsSource is read on the loop thread, which owns the page's objects.
            var shown = phone.OnLoop(() => ((IEnumerable<Models.AccountItem>)list.ItemsSource).Select(i => $"{i.OrderID} {i.PaymentTypeDescription} {i.TransAmountPayment}").ToList());
            Assert.Equal(rows, string.Join(", ", shown));
        }

        /// <summary>
        /// In the first case, a single 120.00 charge gives a balance of "$-120.00" in red and an
        /// empty deposit text. In the second, a 500.00 deposit less a 200.00 charge gives "$300.00"
        /// in black, with $500.00 as the last deposit.
        /// </summary>
        [Theory]
        [InlineData("91:1:120.00", "$-120.00", "$", "Red")]
        [InlineData("-:2:500.00 91:1:200.00", "$300.00", "$500.00", "Black")]
        public void BalanceShowsItsSignInTextAndColour(string items, string balance, string deposit, string colour)
        {
            using var phone = OpenAccount(items);
            var screen = phone.Screen();
            // The three labels must appear on consecutive screen lines: the balance, then "Last
            // Deposit", then the deposit value.
            Assert.Contains($"- Label \"{balance}\"\n- Label \"Last Deposit\"\n- Label \"{deposit}\"", screen);
            var page = phone.CurrentPage;
            // Single fails the test if no label, or more than one label, shows the balance text.
            var label = phone.OnLoop(() => HeadlessPlatform.Descendants(page).OfType<Label>().Single(l => l.Text == balance));
            Assert.Equal(colour == "Red" ? Color.Red : Color.Black, label.TextColor);
        }
    }
}
