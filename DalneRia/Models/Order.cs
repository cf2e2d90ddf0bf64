/*
 * Holds order records read from JSON with Newtonsoft.Json. OrderRootObject takes the "Order"
 * array. Each Order carries flat scalar fields plus nested order items, pilot, account and account
 * items, mapped by their JsonProperty names. Most numbers are nullable so absent JSON values stay
 * null, while the short flags and AccountBalance fall back to zero. A few read-only properties
 * derive display values on each read: a reformatted order date, a dollar-prefixed balance and a
 * text colour chosen from the balance sign.
 */
using System;
using System.Collections.Generic;

namespace DalneRia.Models
{
    /// <summary>
    /// Orders tables
    /// </summary>
    public class  OrderRootObject
    {
        /// <summary>
        /// Maps the JSON array named "Order".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Order")]
        public List<Order> orders { set; get; }
    }
    /// <summary>
    /// Order csharp to json mapping file
    /// </summary>
    public class Order
    {
        /// <summary>
        /// Keeps the raw text exactly as it was set; parsing and formatting happen only in the
        /// OrderDate getter, on every read.
        /// </summary>
        private string orderDate;
	
        public long? ID { get; set; }
        public long? LinkedOrderID { get; set; }
        /// <summary>
        /// Shown as the current culture's short date, or an empty string when unset; unparseable
        /// text throws.
        /// </summary>
        public string OrderDate
        {
            get
            {
                if (orderDate != null)
                {
                    return Convert.ToDateTime(orderDate).ToShortDateString();
                }
                else
                {
                    return "";
                }
            }
            // The setter does no checking, so bad text is stored without error and fails only when
            // OrderDate is later read, including when the serializer reads this getter to write
            // the object back to JSON.
            set
            {
                orderDate = value;
            }
        }
        public long? DispatchID { get; set; }
        public long? EventPartyID { get; set; }
        public long? CharterID { get; set; }
        /// <summary>
        /// The short flags below are not nullable, so a missing JSON value becomes 0.
        /// </summary>
        public short TypeID { get; set; }
        public long? DepartmentID { get; set; }
        /// <summary>
        /// Nullable so an order missing a money value keeps null instead of looking like a zero
        /// amount.
        /// </summary>
        public decimal? Total { get; set; }
        public decimal? Cost { get; set; }
        public decimal? TaxTotal { get; set; }
        public decimal? AmountPaid { get; set; }
        public short Paid { get; set; }
        public short AutoApplyPayments { get; set; }
        public short SplitOrder { get; set; }
        public short Reconciled { get; set; }
        public short ProcessCreditCards { get; set; }
        public string ResponseCode { get; set; }
        public string ResponseText { get; set; }
        public string PilotName { get; set; }
        /// <summary>
        /// Unlike Total or AmountPaid, this amount stays text, so no numeric parsing or check is
        /// done on it.
        /// </summary>
        public string TransAmount { get; set; }
        public short PilotCreditCardOnFile { get; set; }
        public string ItemDescription { get; set; }
        public string OrderItemTypeDescription { get; set; }
        public string TaxDescription { get; set; }
        public string PaymentTypeDescription { get; set; }
        /// <summary>
        /// Kept as plain text and not reformatted the way OrderDate is.
        /// </summary>
        public string TransDate { get; set; }
        public string TransDescription { get; set; }
        public string TransNumber { get; set; }
        public decimal? NumberOfUnits { get; set; }
        public decimal? UnitPrice { get; set; }
        public string InstructorName { get; set; }
        public decimal? TotalHobbs { get; set; }
        public decimal? PlaneRate { get; set; }
        public decimal? PlaneBlockRate { get; set; }
        public short CustomerAccounting { get; set; }
        public short BlockRates { get; set; }
        public decimal? BlockRateThreshold { get; set; }
        /// <summary>
        /// Not nullable, so a missing balance reads as 0, which AccountBalanceString shows as "$0"
        /// and TextColor shows as Black.
        /// </summary>
        public decimal AccountBalance { get; set; }
        /// <summary>
        /// Uses the default decimal format with a dollar sign in front, so -12.50 shows as
        /// "$-12.50", not "-$12.50".
        /// </summary>
        public string AccountBalanceString { get { return "$" + AccountBalance.ToString();  } }
        public long? AccountID { get; set; }
        public decimal? BasicInstructionRate { get; set; }
        public decimal? AdvancedInstructionRate { get; set; }
        public string ForeignKey { get; set; }
        public string EditSequence { get; set; }
        public decimal? TaxRate { get; set; }
        public decimal? TaxRate2 { get; set; }
        public decimal? InstructorTime { get; set; }
        public long? PartyID { get; set; }
        public int? PartyTypeID { get; set; }
        public long? PilotID { get; set; }
        public string InvoiceNumber { get; set; }
        public string NextInvoiceNumber { get; set; }
        public long? InstructorPartyID { get; set; }
        public long? PlanePartyID { get; set; }
        public long? EventID { get; set; }
        public string Title { get; set; }
        public decimal? Price { get; set; }
        public string PilotNotes { get; set; }
        public string InsertUser { get; set; }
        public string UpdateUser { get; set; }
        public string InsertDateTime { get; set; }
        public string UpdateDateTime { get; set; }
        public long? InsertPartyID { get; set; }
        public long? UpdatePartyID { get; set; }
        public string Notes { get; set; }

        /// <summary>
        /// JSON field name is singular ("OrderItem") while the property holds a list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("OrderItem")]
        public List<OrderItem> OrderItems { get; set; }

        /// <summary>
        /// Maps the nested JSON "Pilot" object and stays null when that field is absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Pilot")]
        public Pilot Pilot { get; set; }


        [Newtonsoft.Json.JsonProperty("Account")]
        public Models.Account Account { get; set; }

        /// <summary>
        /// As with OrderItem, the JSON name is singular while the property holds a list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("AccountItem")]
        public List<Models.AccountItem> AccountItems { get; set; }
        /// <summary>
        /// Computed from AccountBalance on each read and has no setter; for example, a balance of
        /// -0.01 gives Red and a balance of 0 gives Black.
        /// </summary>
        public string TextColor {
            get {
                // Zero or above shows black; any negative balance shows red.
                if (AccountBalance >= 0)
                {
                    return "Black";
                }
                else
                {
                    return "Red";
                }

            }
        }

        public bool? IsBusy { get; set; }
    }
}
