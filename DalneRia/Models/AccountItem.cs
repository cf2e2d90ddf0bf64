/*
 * Holds one account transaction as read from JSON. Computed properties turn the stored values into
 * display text: a debit or credit label and color from TransTypeID, a short date from a stored
 * date string, and a '$'-prefixed amount. Almost every field is nullable, so keys missing from the
 * payload stay null.
 */
using System;

namespace DalneRia.Models
{
    public class AccountItem
    {
        public long? ID { get; set; }
        public int? AccountID { get; set; }
        public int? OrderID { get; set; }
        public int? ApplyToPartyID { get; set; }
        public int? SquadronID { get; set; }
        public string ResponseCode { get; set; }
        public string ResponseText { get; set; }
        public string ForeignKey { get; set; }
        public string EditSequence { get; set; }
        public short? TransTypeID { get; set; }
        /// <summary>
        /// Only TransTypeID 1 is treated as a debit. Every other value, including null, reads as
        /// "Credit".
        /// </summary>
        public string TransTypeDescription
        {
            get
            {
                if (TransTypeID == 1)
                {
                    return "Debit";
                }
                else
                {
                    return "Credit";
                }
            }
        }
        /// <summary>
        /// Uses the same split as TransTypeDescription: type 1 shows Black, and every other value,
        /// null included, shows Red.
        /// </summary>
        public string TextColor
        {
            get
            {
                if (TransTypeID == 1)
                {
                    return "Black";
                }
                else
                {
                    return "Red";
                }
            }
        }
        private string transDate;
        /// <summary>
        /// The raw string is kept as set, and each read parses it with Convert.ToDateTime under the
        /// current culture and returns a short date. Null reads as "". An unparseable string fails
        /// on read, not when set.
        /// </summary>
        public string TransDate
        {
            get
            {
                if (transDate != null)
                {
                    return Convert.ToDateTime(transDate).ToShortDateString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                transDate = value;
            }
        }
        public string TransNumber { get; set; }
        public string TransDescription { get; set; }

        private string transAmount;
        /// <summary>
        /// A read does not return the stored value: a stored "12.50" reads "$12.50", and a null
        /// reads "$". Writing a read value back therefore adds a second '$'.
        /// </summary>
        public string TransAmount
        {
            get
            {
                return '$' + transAmount;
            }
            set
            {
                transAmount = value;
            }
        }

        private string transAmountPayment;
        /// <summary>
        /// Unlike TransAmount, this property returns the stored string unchanged, with no '$'
        /// prefix.
        /// </summary>
        public string TransAmountPayment
        {
            get
            {
                return transAmountPayment;
            }
            set
            {
                transAmountPayment = value;
            }
        }
        public short? PaymentTypeID { get; set; }
        public short? MerchantProcessed { get; set; }
        public short? Reconciled { get; set; }
        public string CreditCardNumber { get; set; }
        public long? DepartmentID { get; set; }
        public string InsertDateTime { get; set; }
        public string UpdateDateTime { get; set; }
        public int? InsertPartyID { get; set; }
        public int? UpdatePartyID { get; set; }
        public string PaymentTypeDescription { get; set; }
        public string PilotName { get; set; }
        public decimal Balance { get; set; }
        public short? Paid { get; set; }
        public string ListIconPayment { get; set; }
		public bool? IsBusy { get; set; }
    }
}
