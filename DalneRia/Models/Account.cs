/*
 * Holds one account's balance and related details as read from JSON, with read-only properties
 * that turn the stored values into display text and a color. AccountItems is filled from the
 * "AccountItem" key, so the account and its line items arrive in one payload. The computed
 * properties read the stored values on each access and keep no state of their own.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class Account
    {
        public long ID { get; set; }
        public decimal Balance { get; set; }
        /// <summary>
        /// Puts '$' in front of the decimal's default string, so a balance of -5.50 reads "$-5.50",
        /// not "-$5.50".
        /// </summary>
        public string BalanceString
        {
            get
            {
                return '$' + Balance.ToString();
            }
        }
        public long PartyID { get; set; }

        /// <summary>
        /// Zero counts as non-negative, so a balance of exactly 0 shows in Black.
        /// </summary>
        public string TextColor
        {
            get
            {
                if (Balance >= 0)
                   return "Black";
                else
                   return "Red";
            }
        }
        public string PilotName { get; set; }
        public string SquadronDescription { get; set; }
        public string OrganizationDescription { get; set; }
        public string CustomerName { get; set; }
        public int TotalRecordCount { get; set; }
        public decimal PositiveBalance { get; set; }
        public decimal NegativeBalance { get; set; }
        public decimal? LastDepositAmount { get; set; }
        /// <summary>
        /// When LastDepositAmount is null, the nullable's ToString gives an empty string, so this
        /// returns just "$".
        /// </summary>
        public string LastDepositAmountString
        {
            get
            {
                return '$' + LastDepositAmount.ToString();
            }
        }
        public string InvoiceNumber { get; set; }
        public string NextInvoiceNumber { get; set; }
        [JsonProperty("AccountItem")]
        public List<AccountItem> AccountItems { get; set; }
		public bool? IsBusy { get; set; }
    }
}
