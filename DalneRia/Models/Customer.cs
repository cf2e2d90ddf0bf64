/*
 * Holds a customer's profile as read from JSON: contact details, short-valued flags, ten
 * user-defined slots and a nested User read from the "User" key. Nearly every member is nullable,
 * so keys missing from a payload stay null instead of taking a default. IsBusy is the exception
 * and starts as false.
 */
using Newtonsoft.Json;

namespace DalneRia.Models
{
    public class Customer
    {
        /// <summary>
        /// The nested object is filled from the JSON "User" key. It stays null if the payload has
        /// no such key.
        /// </summary>
        [JsonProperty("User")]
        public User User { get; set; }
        public long? ID { get; set; }
        public long? PartyID { get; set; }
        public string CompanyName { get; set; }
        public string FullName { get; set; }
        public string DisplayName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string AddressState { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string HomeNumber { get; set; }
        public string WorkNumber { get; set; }
        public string MobileNumber { get; set; }
        public string FaxNumber { get; set; }
        public string Notes { get; set; }
        public string URL { get; set; }
        public string EmailAddress { get; set; }
        /// <summary>
        /// These flags are short? values, not bool, so code reading them compares numbers and must
        /// handle null.
        /// </summary>
        public short? EmailNotify { get; set; }
        public short? EmailNotifyZensaLio { get; set; }
        public short? SyncOutlook { get; set; }
        public short? Locked { get; set; }
        public short? OverrideReadOnly { get; set; }
        public short? Deleted { get; set; }
        public short? IsPaxOnly { get; set; }
        public int? Weight { get; set; }
        public short? ScheduleCanOverlap { get; set; }
        /// <summary>
        /// Slots 1 to 5 hold strings and slots 6 to 10 hold short? values. Each slot N pairs with
        /// UserDefNLabel and UserDefNEditable, so adding or removing a slot means changing all
        /// three.
        /// </summary>
        public string UserDef1 { get; set; }
        public string UserDef2 { get; set; }
        public string UserDef3 { get; set; }
        public string UserDef4 { get; set; }
        public string UserDef5 { get; set; }
        public short? UserDef6 { get; set; }
        public short? UserDef7 { get; set; }
        public short? UserDef8 { get; set; }
        public short? UserDef9 { get; set; }
        public short? UserDef10 { get; set; }
        public string UserDef1Label { get; set; }
        public string UserDef2Label { get; set; }
        public string UserDef3Label { get; set; }
        public string UserDef4Label { get; set; }
        public string UserDef5Label { get; set; }
        public string UserDef6Label { get; set; }
        public string UserDef7Label { get; set; }
        public string UserDef8Label { get; set; }
        public string UserDef9Label { get; set; }
        public string UserDef10Label { get; set; }
        public short? UserDef1Editable { get; set; }
        public short? UserDef2Editable { get; set; }
        public short? UserDef3Editable { get; set; }
        public short? UserDef4Editable { get; set; }
        public short? UserDef5Editable { get; set; }
        public short? UserDef6Editable { get; set; }
        public short? UserDef7Editable { get; set; }
        public short? UserDef8Editable { get; set; }
        public short? UserDef9Editable { get; set; }
        public short? UserDef10Editable { get; set; }
        public string LastLoginDate { get; set; }
        /// <summary>
        /// Not nullable, unlike the fields above, so it reads false unless set.
        /// </summary>
        public bool IsBusy { get; set; }
    }
}
