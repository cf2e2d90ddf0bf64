/*
 * Holds one pilot record that Json.NET fills from the service's JSON and writes back out, with
 * each property tied to its key by a JsonProperty attribute. Most date fields keep the received
 * text in a private string and reformat it on every read. The getter parses it with
 * Convert.ToDateTime in the current culture and returns either a short date or a fixed
 * "MM/dd/yyyy" pattern. With nothing stored it returns "", or null for LastSoloDate. Because the
 * serializer also reads through these getters, a record that is loaded and sent back carries
 * reformatted dates rather than the original text. Non-nullable bool flags mostly use
 * NullValueHandling.Ignore to survive JSON nulls, while IDs, counts and money use nullable types,
 * so an absent value stays null.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DalneRia.Models
{
    /// <summary>
    /// JSON model of a pilot's profile, exchanged with the web service. Every public property,
    /// including the read-only PilotImage and IsBusy, is serialized unless it is marked otherwise.
    /// </summary>
    public class Pilot
    {
        /// <summary>
        /// Parameterless constructor that Json.NET uses to create the object before it fills in the
        /// properties.
        /// </summary>
        public Pilot()
        {
        }

        /// <summary>
        /// Json.NET builds a User from the nested JSON object. If the key is missing or the value
        /// is null, this stays null, so callers must check it before reaching into it.
        /// </summary>
        [JsonProperty("User")]
        public User User { get; set; }

        [JsonProperty("WebUserID")]
        public string WebUserID { get; set; }

        /// <summary>
        /// ID is kept as text, unlike the numeric PilotID below. PilotImage reads it on every
        /// access, so changing ID changes the image path the next time the path is read.
        /// </summary>
        [JsonProperty("ID")]
        public string ID { get; set; }

        [JsonProperty("PartyID")]
        public string PartyID { get; set; }

        [JsonProperty("LastName")]
        public string LastName { get; set; }

        [JsonProperty("FirstName")]
        public string FirstName { get; set; }

        [JsonProperty("MiddleInitial")]
        public string MiddleInitial { get; set; }

        /// <summary>
        /// Nullable, so a JSON null or a missing key leaves it null instead of 0. The same holds
        /// for every int?, decimal? and bool? property in this class, which never need a
        /// NullValueHandling setting.
        /// </summary>
        [JsonProperty("InstructorID")]
        public int? InstructorID { get; set; }

        [JsonProperty("PilotID")]
        public int? PilotID { get; set; }

        [JsonProperty("LockCreditCardExpired")]
        public int? LockCreditCardExpired { get; set; }

        [JsonProperty("PilotName")]
        public string PilotName { get; set; }

        [JsonProperty("StudentName")]
        public string StudentName { get; set; }

        [JsonProperty("InstructorName")]
        public string InstructorName { get; set; }

        [JsonProperty("PilotRatingID")]
        public int? PilotRatingID { get; set; }

        [JsonProperty("PilotRating")]
        public string PilotRating { get; set; }

        [JsonProperty("Instructor")]
        public int? Instructor { get; set; }

        [JsonProperty("InstructorTypeID")]
        public int? InstructorTypeID { get; set; }

        [JsonProperty("InstructorDescription")]
        public string InstructorDescription { get; set; }

        [JsonProperty("ScheduleAccessTypeID")]
        public int? ScheduleAccessTypeID { get; set; }

        [JsonProperty("ScheduleBuffer")]
        public int? ScheduleBuffer { get; set; }

        [JsonProperty("Address1")]
        public string Address1 { get; set; }

        [JsonProperty("Address2")]
        public string Address2 { get; set; }

        [JsonProperty("City")]
        public string City { get; set; }

        /// <summary>
        /// The JSON key is "State", but the property is AddressState.
        /// </summary>
        [JsonProperty("State")]
        public string AddressState { get; set; }

        [JsonProperty("Zip")]
        public string Zip { get; set; }

        /// <summary>
        /// A plain auto-property with no getter logic, so the login stamp keeps the exact text the
        /// service sent and is never parsed here.
        /// </summary>
        [JsonProperty("LastLoginDate")]
        public string LastLoginDate { get; set; }

        [JsonProperty("HomeNumber")]
        public string HomeNumber { get; set; }

        [JsonProperty("WorkNumber")]
        public string WorkNumber { get; set; }

        [JsonProperty("CellPagerNumber")]
        public string CellPagerNumber { get; set; }

        [JsonProperty("MobileCarrierID")]
        public int? MobileCarrierID { get; set; }

        [JsonProperty("PICEmailAddress")]
        public string PICEmailAddress { get; set; }

        [JsonProperty("SICEmailAddress")]
        public string SICEmailAddress { get; set; }

        /// <summary>
        /// Holds the text exactly as it was set, whether by Json.NET or by other code. Only the
        /// getter reformats it, and the stored string itself is never changed.
        /// </summary>
        private string lastMedicalDate;
        /// <summary>
        /// Json.NET reads through the getter when it serializes. A stored date therefore goes back
        /// out as a short date string in the current culture, not as the text that came in. A null
        /// date goes out as "".
        /// </summary>
        [JsonProperty("LastMedicalDate")]
        public string LastMedicalDate {
            // The null check matters: Convert.ToDateTime(null) returns DateTime.MinValue instead
            // of throwing, so without the check an unset date would read as that minimum date
            // rather than "". An empty or unparsable string is not guarded and throws
            // FormatException. Because the serializer reads this getter, that failure also stops
            // serialization of the whole object, and Json.NET reports it as a
            // JsonSerializationException.
            get
            {
                // Any non-null value is parsed with Convert.ToDateTime in the current culture. For
                // example, "2019-03-05T00:00:00" reads as "3/5/2019" under en-US.
                if (lastMedicalDate != null)
                    return Convert.ToDateTime(lastMedicalDate).ToShortDateString();
                else return "";
            }
            // The setter does no parsing, so a bad value is stored silently and shows up only on
            // the next read of the property.
            set { lastMedicalDate = value; }
        }

        /// <summary>
        /// Same storage pattern as lastMedicalDate: the raw text is kept and is reformatted only
        /// when read.
        /// </summary>
        private string lastOnlineMedClassDate;
        [JsonProperty("LastOnlineMedClassDate")]
        public string LastOnlineMedClassDate
        {
            get
            {
                // Any time of day in the stored text is dropped by ToShortDateString. Text with a
                // UTC marker is first converted to local time by Convert.ToDateTime, which can
                // move the shown day.
                if (lastOnlineMedClassDate != null)
                    return Convert.ToDateTime(lastOnlineMedClassDate).ToShortDateString();
                else return "";
            }
            set { lastOnlineMedClassDate = value; }
        }

        /// <summary>
        /// Backing text for LastBiAnnualDate. The CurrentBiAnnual flag further down is a separate
        /// property and is not computed from this date.
        /// </summary>
        private string lastBiAnnualDate;
        [JsonProperty("LastBiAnnualDate")]
        public string LastBiAnnualDate
        {
            get
            {
                if (lastBiAnnualDate != null)
                    return Convert.ToDateTime(lastBiAnnualDate).ToShortDateString();
                else return "";
            }
            set { lastBiAnnualDate = value; }
        }

        private string last141AnnualDate;
        [JsonProperty("Last141AnnualDate")]
        public string Last141AnnualDate {
            get
            {
                // Same rule as the other short-date getters: null gives "", and any other text,
                // including "", is handed to Convert.ToDateTime.
                if (last141AnnualDate != null)
                    return Convert.ToDateTime(last141AnnualDate).ToShortDateString();
                else return "";
            }
            set { last141AnnualDate = value; }
        }

        /// <summary>
        /// This property has no field next to it. Its backing field is strLastSoloDate, declared
        /// near the end of the class.
        /// </summary>
        [JsonProperty("LastSoloDate")]
        public string LastSoloDate // nullable
        {
            // Only null is treated as no date. An empty string still reaches Convert.ToDateTime
            // and throws, exactly as in the "" returning getters.
            get
            {
                if (strLastSoloDate != null)
                    return Convert.ToDateTime(strLastSoloDate).ToShortDateString();
                // Unlike the other date getters, this one returns null rather than "" when there
                // is no date. Callers must handle null, and the key is written as null when
                // serialized.
                return null;
            }
            set { strLastSoloDate = value; }
        }

        private string lastFlightDate;
        /// <summary>
        /// Unlike the short-date getters, this one formats with a fixed pattern. Under a culture
        /// whose short date puts the day first, LastMedicalDate and LastFlightDate therefore show
        /// their dates in different orders.
        /// </summary>
        [JsonProperty("LastFlightDate")]
        public string LastFlightDate
        {
            get
            {
                // This getter uses the fixed pattern "MM/dd/yyyy" instead of the culture's short
                // date, so the month and day always come first. The "/" is still the current
                // culture's date separator. For example, 5 March 2019 gives "03/05/2019" under
                // en-US.
                if (lastFlightDate != null)
                    return Convert.ToDateTime(lastFlightDate).ToString("MM/dd/yyyy");
                else
                    return "";
            }
            // Setting "" makes the next read throw, because the getter guards only null.
            // LastFlightInType is the date property that tolerates empty text.
            set { lastFlightDate = value; }
        }

        /// <summary>
        /// This one is a plain pass-through, so it keeps the service's text unchanged.
        /// </summary>
        [JsonProperty("LastScheduleDate")]
        public string LastScheduleDate { get; set; }

        /// <summary>
        /// Raw text for LastFlightInType. It shares the fixed month-first format with
        /// LastFlightDate but adds an empty-string check.
        /// </summary>
        private string lastFlightInType;
        [JsonProperty("LastFlightInType")]
        public string LastFlightInType {
            get
            {
                // Here both null and "" give "". Only non-empty text is parsed, with the same
                // "MM/dd/yyyy" pattern as LastFlightDate.
                if (lastFlightInType != null)
                {
                    // This inner check stops "" from reaching Convert.ToDateTime, where it would
                    // throw FormatException. Whitespace-only text is not caught here.
                    if (lastFlightInType != "")
                    return Convert.ToDateTime(lastFlightInType).ToString("MM/dd/yyyy");
                    else
                        return "";
                }
                else
                    return "";
            }
            set { lastFlightInType = value; }
        }

        /// <summary>
        /// Same short-date pattern. Null gives "", and "" or unparsable text throws on read.
        /// </summary>
        private string lastCustomAnnualDate;
        [JsonProperty("LastCustomAnnualDate")]
        public string LastCustomAnnualDate {
            get
            {
                if (lastCustomAnnualDate != null)
                    return Convert.ToDateTime(lastCustomAnnualDate).ToShortDateString();
                else return "";
            }
            set { lastCustomAnnualDate = value; }
        }

        /// <summary>
        /// Backing text for LastInsuranceDate. The CurrentInsurance flag below is stored separately
        /// and not derived from it here.
        /// </summary>
        private string lastInsuranceDate;
        [JsonProperty("LastInsuranceDate")]
        public string LastInsuranceDate
        {
            get
            {
                if (lastInsuranceDate != null)
                    return Convert.ToDateTime(lastInsuranceDate).ToShortDateString();
                else return "";
            }
            set { lastInsuranceDate = value; }
        }

        /// <summary>
        /// The currency flags are bool?, so null means the service sent no value, which is kept
        /// distinct from false. Nothing in this class computes them from the matching date fields.
        /// </summary>
        [JsonProperty("CurrentBiAnnual")]
        public bool? CurrentBiAnnual { get; set; }

        [JsonProperty("CurrentSolo")]
        public bool? CurrentSolo { get; set; }

        [JsonProperty("CurrentAnnual")]
        public bool? CurrentAnnual { get; set; }

        [JsonProperty("CurrentInsurance")]
        public bool? CurrentInsurance { get; set; }

        /// <summary>
        /// An integer flag rather than a bool, so whatever number the service sends is kept as it
        /// is. Nothing here limits it to 0 or 1.
        /// </summary>
        [JsonProperty("HideSensitiveInfo")]
        public int? HideSensitiveInfo { get; set; } 

        [JsonProperty("AccountID")]
        public int? AccountID { get; set; }

        /// <summary>
        /// The JSON key "Balance" maps to AccountBalance.
        /// </summary>
        [JsonProperty("Balance")]
        public decimal? AccountBalance { get; set; }

        /// <summary>
        /// A nullable bool, unlike MedicalClass further down, which is a plain int with no null
        /// handling.
        /// </summary>
        [JsonProperty("CurrentMedical")]
        public bool? CurrentMedical { get; set; }

        /// <summary>
        /// Current90Day, Current90Night, CurrentIFRApproaches and CurrentIFRHours are nullable
        /// counts. Null means no value was sent, which is different from a real count of 0.
        /// </summary>
        [JsonProperty("Current90Day")]
        public int? Current90Day { get; set; }

        [JsonProperty("Current90Night")]
        public int? Current90Night { get; set; }

        [JsonProperty("CurrentIFRApproaches")]
        public int? CurrentIFRApproaches { get; set; }

        [JsonProperty("CurrentIFRHours")]
        public int? CurrentIFRHours { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null for this non-nullable bool is skipped and the
        /// property stays false. Without it, deserialization fails. The same rule holds for every
        /// bool flag marked this way.
        /// </summary>
        [JsonProperty("InstrumentRated", NullValueHandling = NullValueHandling.Ignore)]
        public bool InstrumentRated { get; set; }

        /// <summary>
        /// Ignore only acts on nulls. On output a non-nullable bool is never null, so CFI is always
        /// written, false included.
        /// </summary>
        [JsonProperty("CFI", NullValueHandling = NullValueHandling.Ignore)]
        public bool CFI { get; set; }

        [JsonProperty("CFII", NullValueHandling = NullValueHandling.Ignore)]
        public bool CFII { get; set; }

        [JsonProperty("MEI", NullValueHandling = NullValueHandling.Ignore)]
        public bool MEI { get; set; }

        /// <summary>
        /// Expiration dates go through the same culture-formatted read as the issue dates. To
        /// compare or sort them, parse the returned text back to DateTime in the same culture
        /// instead of comparing the strings.
        /// </summary>
        private string cfiExpDate;
        [JsonProperty("CFIExpDate")]
        public string CFIExpDate
        {
            get
            {
                if (cfiExpDate != null)
                    return Convert.ToDateTime(cfiExpDate).ToShortDateString();
                else return "";
            }
            set { cfiExpDate = value; }
        }

        private string cfiiExpDate;
        [JsonProperty("CFIIExpDate")]
        public string CFIIExpDate
        {
            get
            {
                // Null gives "". Any other text, including "", is parsed, and any time part is
                // dropped.
                if (cfiiExpDate != null)
                    return Convert.ToDateTime(cfiiExpDate).ToShortDateString();
                else return "";
            }
            set { cfiiExpDate = value; }
        }

        private string meiExpDate;
        [JsonProperty("MEIExpDate")]
        public string MEIExpDate
        {
            get
            {
                if (meiExpDate != null)
                    return Convert.ToDateTime(meiExpDate).ToShortDateString();
                else return "";
            }
            set { meiExpDate = value; }
        }

        /// <summary>
        /// The date of birth is returned as culture-formatted text. Code that needs a DateTime must
        /// parse the result again, in the same culture the getter used.
        /// </summary>
        private string dob;
        [JsonProperty("DOB")]
        public string DOB {
            get
            {
                if (dob != null)
                    return Convert.ToDateTime(dob).ToShortDateString();
                else return "";
            }
            set { dob = value; }
        }

        /// <summary>
        /// MedicalClass is a non-nullable int with no NullValueHandling setting. A JSON null here
        /// fails deserialization, and a missing key leaves it at 0.
        /// </summary>
        [JsonProperty("MedicalClass")]
        public int MedicalClass { get; set; }

        /// <summary>
        /// SEL and MEL follow the same null-to-false rule as InstrumentRated.
        /// </summary>
        [JsonProperty("SEL", NullValueHandling = NullValueHandling.Ignore)]
        public bool SEL { get; set; }

        /// <summary>
        /// Same null-to-false rule as SEL. A missing key also leaves it false, because false is the
        /// default for a bool.
        /// </summary>
        [JsonProperty("MEL", NullValueHandling = NullValueHandling.Ignore)]
        public bool MEL { get; set; }

        [JsonProperty("LicenseNumber")]
        public string LicenseNumber { get; set; }

        /// <summary>
        /// A numeric flag. Nothing in this class ties it to the credit card fields further down.
        /// </summary>
        [JsonProperty("CreditCardOnFile")]
        public int? CreditCardOnFile { get; set; }

        [JsonProperty("UseBillToAddress")]
        public int? UseBillToAddress { get; set; }

        [JsonProperty("BillToAddress1")]
        public string BillToAddress1 { get; set; }

        [JsonProperty("BillToAddress2")]
        public string BillToAddress2 { get; set; }

        [JsonProperty("BillToCity")]
        public string BillToCity { get; set; }

        [JsonProperty("BillToAddressState")]
        public string BillToAddressState { get; set; }

        [JsonProperty("BillToZip")]
        public string BillToZip { get; set; }

        [JsonProperty("BillToCountry")]
        public string BillToCountry { get; set; }

        /// <summary>
        /// An int flag kept apart from PilotImage. The image path is built whether or not this is
        /// set.
        /// </summary>
        [JsonProperty("Image1Loaded")]
        public int? Image1Loaded { get; set; }

        [JsonProperty("AdditionalPilot")]
        public int? AdditionalPilot { get; set; }

        /// <summary>
        /// No access modifier, so this field is private by default, like the explicitly private
        /// backing fields.
        /// </summary>
        string strPrivateDate;
        [JsonProperty("PrivateDate")]
        public string PrivateDate
        {
            get
            {
                // Identical guard to the other short-date getters. Only null is mapped to "".
                if (strPrivateDate != null)
                    return Convert.ToDateTime(strPrivateDate).ToShortDateString();
                else return "";
            }
            set { strPrivateDate = value; }
        }

        /// <summary>
        /// Raw text for CommercialDate, reformatted on read exactly like strPrivateDate.
        /// </summary>
        string strCommercialDate;
        [JsonProperty("CommercialDate")]
        public string CommercialDate {
            get
            {
                if (strCommercialDate != null)
                    return Convert.ToDateTime(strCommercialDate).ToShortDateString();
                else return "";
            }
            set { strCommercialDate = value; }
        }

        string strATPDate;
        [JsonProperty("ATPDate")]
        public string ATPDate {
            get
            {
                if (strATPDate != null)
                    return Convert.ToDateTime(strATPDate).ToShortDateString();
                else return "";
            }
            set { strATPDate = value; }
        }

        /// <summary>
        /// Backing text for InstrumentDate. The InstrumentRated flag is a separate bool and is not
        /// set from this date.
        /// </summary>
        private string instrumentDate;
        [JsonProperty("InstrumentDate")]
        public string InstrumentDate {
            get
            {
                if (instrumentDate != null)
                    return Convert.ToDateTime(instrumentDate).ToShortDateString();
                else return "";
            }
            set { instrumentDate = value; }
        }

        /// <summary>
        /// Each rating flag from here on is paired with a date string that follows it. The code
        /// does not link the two, so a true flag with no stored date reads its date as "".
        /// </summary>
        [JsonProperty("HighPerformance", NullValueHandling = NullValueHandling.Ignore)]
        public bool HighPerformance { get; set; }

        private string highPerformanceDate;
        [JsonProperty("HighPerformanceDate")]
        public string HighPerformanceDate
        {
            get
            {
                if (highPerformanceDate != null)
                    return Convert.ToDateTime(highPerformanceDate).ToShortDateString();
                else return "";
            }
            set { highPerformanceDate = value; }
        }

        [JsonProperty("Complex", NullValueHandling = NullValueHandling.Ignore)]
        public bool Complex { get; set; }

        /// <summary>
        /// Backing text for ComplexDate, handled like highPerformanceDate.
        /// </summary>
        private string complexDate;
        [JsonProperty("ComplexDate")]
        public string ComplexDate
        {
            get
            {
                if (complexDate != null)
                    return Convert.ToDateTime(complexDate).ToShortDateString();
                else return "";
            }
            set { complexDate = value; }
        }

        /// <summary>
        /// Same null-to-false rule as the other rating flags. A false value is still written on
        /// output.
        /// </summary>
        [JsonProperty("Tailwheel", NullValueHandling = NullValueHandling.Ignore)]
        public bool Tailwheel { get; set; }

        private string tailwheelDate;
        [JsonProperty("TailwheelDate")]
        public string TailwheelDate
        {
            get
            {
                if (tailwheelDate != null)
                    return Convert.ToDateTime(tailwheelDate).ToShortDateString();
                else return "";
            }
            set { tailwheelDate = value; }
        }

        /// <summary>
        /// No access modifier, so this is private by default. It holds raw text for SportDate.
        /// </summary>
        string strSportDate;
        [JsonProperty("SportDate")]
        public string SportDate {
            get
            {
                if (strSportDate != null)
                    return Convert.ToDateTime(strSportDate).ToShortDateString();
                else return "";
            }
            set { strSportDate = value; }
        }

        private string selDate;
        [JsonProperty("SELDate")]
        public string SELDate
        {
            get
            {
                if (selDate != null)
                    return Convert.ToDateTime(selDate).ToShortDateString();
                else return "";
            }
            set { selDate = value; }
        }

        /// <summary>
        /// Backing text for MELDate. The MEL flag above stays independent of it.
        /// </summary>
        private string melDate;
        [JsonProperty("MELDate")]
        public string MELDate
        {
            get
            {
                if (melDate != null)
                    return Convert.ToDateTime(melDate).ToShortDateString();
                else return "";
            }
            set { melDate = value; }
        }

        /// <summary>
        /// CFIDate is a different key from CFIExpDate. Each has its own backing field and the same
        /// short-date read.
        /// </summary>
        private string cfiDate;
        [JsonProperty("CFIDate")]
        public string CFIDate
        {
            get
            {
                if (cfiDate != null)
                    return Convert.ToDateTime(cfiDate).ToShortDateString();
                else return "";
            }
            set { cfiDate = value; }
        }

        private string cfiiDate;
        [JsonProperty("CFIIDate")]
        public string CFIIDate
        {
            get
            {
                if (cfiiDate != null)
                    return Convert.ToDateTime(cfiiDate).ToShortDateString();
                else return "";
            }
            set { cfiiDate = value; }
        }

        /// <summary>
        /// Backing text for MEIDate, separate from meiExpDate.
        /// </summary>
        private string meiDate;
        [JsonProperty("MEIDate")]
        public string MEIDate
        {
            get
            {
                if (meiDate != null)
                    return Convert.ToDateTime(meiDate).ToShortDateString();
                else return "";
            }
            set { meiDate = value; }
        }

        [JsonProperty("CreditCardType")]
        public string CreditCardType { get; set; }

        /// <summary>
        /// Kept as raw text with no date parsing, unlike the rating dates above. The exact string
        /// the service sent is what goes back.
        /// </summary>
        [JsonProperty("CreditCardExpirationDate")]
        public string CreditCardExpirationDate { get; set; }

        [JsonProperty("CreditCardNumber")]
        public string CreditCardNumber { get; set; }

        [JsonProperty("CreditCardToken")]
        public string CreditCardToken { get; set; }

        [JsonProperty("CreditCardFirstName")]
        public string CreditCardFirstName { get; set; }

        [JsonProperty("CreditCardLastName")]
        public string CreditCardLastName { get; set; }

        [JsonProperty("CreditCardSecurityCode")]
        public string CreditCardSecurityCode { get; set; }

        [JsonProperty("Notes")]
        public string Notes { get; set; }

        /// <summary>
        /// Declared without private but still private by default. Its getter maps null to "", so
        /// the Ignore setting on RotorcraftDate never drops it on output.
        /// </summary>
        string rotorcraftDate;
        /// <summary>
        /// NullValueHandling.Ignore also drops this key on output when the getter returns null.
        /// This getter never returns null, though: a missing date serializes as "".
        /// </summary>
        [JsonProperty("RotorcraftDate", NullValueHandling = NullValueHandling.Ignore)]
        public string RotorcraftDate { 
            get
            {
                if (rotorcraftDate != null)
                    return Convert.ToDateTime(rotorcraftDate).ToShortDateString();
                else return "";
            }
            set { rotorcraftDate = value; }
        }

        /// <summary>
        /// If the service sends null for Locked, it reads as false.
        /// </summary>
        [JsonProperty("Locked", NullValueHandling = NullValueHandling.Ignore)]
        public bool Locked { get; set; }

        /// <summary>
        /// Being bool?, this accepts a JSON null directly and needs no NullValueHandling setting.
        /// Compare Locked just above, which is a plain bool.
        /// </summary>
        [JsonProperty("TSAClearanceRequired")]
        public bool? TSAClearanceRequired { get; set; }

        [JsonProperty("NoFly")]
        public bool? NoFly { get; set; }

        [JsonProperty("ApplyIndividualCreditLimit")]
        public bool? ApplyIndividualCreditLimit { get; set; }

        [JsonProperty("FFToken")]
        public string FFToken { get; set; }

        [JsonProperty("FFLogbookLink")]
        public bool? FFLogbookLink { get; set; }

        [JsonProperty("FFLogbookEnabled")]
        public bool? FFLogbookEnabled { get; set; }

        [JsonProperty("FFLogbookAutoSync")]
        public bool? FFLogbookAutoSync { get; set; }

        [JsonProperty("TaxExempt")]
        public bool? TaxExempt { get; set; }

        [JsonProperty("SevisClearanceRequired")]
        public bool? SevisClearanceRequired { get; set; }

        [JsonProperty("EmergencyContactName")]
        public string EmergencyContactName { get; set; }

        [JsonProperty("EmergencyContactPhoneNumber")]
        public string EmergencyContactPhoneNumber { get; set; }

        [JsonProperty("SSN")]
        public string SSN { get; set; }

        [JsonProperty("Country")]
        public string Country { get; set; }

        [JsonProperty("Citizenship")]
        public string Citizenship { get; set; }

        /// <summary>
        /// ImageSmall and ImageMedium are plain strings from the service. Nothing here connects
        /// them to the computed PilotImage.
        /// </summary>
        [JsonProperty("ImageSmall")]
        public string ImageSmall { get; set; }

        [JsonProperty("ImageMedium")]
        public string ImageMedium { get; set; }

        /// <summary>
        /// Same null-to-false rule as the other rating flags. Its date is stored in RotorcraftDate,
        /// declared earlier.
        /// </summary>
        [JsonProperty("Rotorcraft", NullValueHandling = NullValueHandling.Ignore)]
        public bool Rotorcraft { get; set; }

        [JsonProperty("PassportNumber")]
        public string PassportNumber { get; set; }

        /// <summary>
        /// PassportExpDate and VisaExpDate are stored and returned as raw strings, with no date
        /// parsing or reformatting.
        /// </summary>
        [JsonProperty("PassportExpDate")]
        public string PassportExpDate { get; set; }

        [JsonProperty("VisaNumber")]
        public string VisaNumber { get; set; }

        [JsonProperty("VisaExpDate")]
        public string VisaExpDate { get; set; }

        [JsonProperty("StateIssuedID")]
        public string StateIssuedID { get; set; }

        [JsonProperty("StateIssuedIDNumber")]
        public string StateIssuedIDNumber { get; set; }

        /// <summary>
        /// PayRate, PayRate2, AdvPayRate and CreditLimit are decimal?, so an absent amount stays
        /// null rather than 0. Values are held in base ten, not as binary floating point.
        /// </summary>
        [JsonProperty("PayRate")]
        public decimal? PayRate { get; set; }

        [JsonProperty("PayRate2")]
        public decimal? PayRate2 { get; set; }

        [JsonProperty("AdvPayRate")]
        public decimal? AdvPayRate { get; set; }

        [JsonProperty("CreditLimit")]
        public decimal? CreditLimit { get; set; }

        /// <summary>
        /// EmailNotify, EmailReminder, TextMessageNotify and SyncOutlook read a JSON null as false.
        /// </summary>
        [JsonProperty("EmailNotify", NullValueHandling = NullValueHandling.Ignore)]
        public bool EmailNotify { get; set; }

        [JsonProperty("EmailReminder", NullValueHandling = NullValueHandling.Ignore)]
        public bool EmailReminder { get; set; }

        /// <summary>
        /// This bool has no NullValueHandling.Ignore, unlike the other notification flags. A JSON
        /// null here fails deserialization instead of becoming false.
        /// </summary>
        [JsonProperty("EmailNotifyZensaLio")]
        public bool EmailNotifyZensaLio { get; set; }

        [JsonProperty("TextMessageNotify", NullValueHandling = NullValueHandling.Ignore)]
        public bool TextMessageNotify { get; set; }

        [JsonProperty("SyncOutlook", NullValueHandling = NullValueHandling.Ignore)]
        public bool SyncOutlook { get; set; }

        /// <summary>
        /// The default IDs below are nullable ints copied to and from JSON. This class does no
        /// lookup or validation on them.
        /// </summary>
        [JsonProperty("DefaultPaymentMethodID")]
        public int? DefaultPaymentMethodID { get; set; }

        [JsonProperty("SchedulePriority")]
        public int? SchedulePriority { get; set; }

        [JsonProperty("PaymentAccountTypeID")]
        public int? PaymentAccountTypeID { get; set; }

        /// <summary>
        /// Stored as an int, so the model keeps whatever value the service sends. Nothing in this
        /// class filters records by it.
        /// </summary>
        [JsonProperty("Deleted")]
        public int? Deleted { get; set; }

        /// <summary>
        /// InsertDateTime and UpdateDateTime are raw strings passed through without reformatting.
        /// </summary>
        [JsonProperty("InsertDateTime")]
        public string InsertDateTime { get; set; }

        [JsonProperty("UpdateDateTime")]
        public string UpdateDateTime { get; set; }

        [JsonProperty("ForeignKey")]
        public string ForeignKey { get; set; }

        /// <summary>
        /// EditSequence is kept as opaque text and sent back exactly as received.
        /// </summary>
        [JsonProperty("EditSequence")]
        public string EditSequence { get; set; }

        [JsonProperty("Pending")]
        public int? Pending { get; set; }

        [JsonProperty("OverrideReadOnly")]
        public int? OverrideReadOnly { get; set; }

        [JsonProperty("IDVerified")]
        public int? IDVerified { get; set; }

        [JsonProperty("ConcurrentScheduling")]
        public int? ConcurrentScheduling { get; set; }

        [JsonProperty("NotCurrent")]
        public int? NotCurrent { get; set; }

        [JsonProperty("TotalFBOLocationID")]
        public int? TotalFBOLocationID { get; set; }

        [JsonProperty("SquadronID")]
        public int? SquadronID { get; set; }

        /// <summary>
        /// These default order item type values are plain nullable ints. Each is read and written
        /// under its own key with no relation checked between them.
        /// </summary>
        [JsonProperty("DefaultOrderItemTypeFuelSurcharge")]
        public int? DefaultOrderItemTypeFuelSurcharge { get; set; }

        [JsonProperty("DefaultOrderItemTypeJetASurcharge")]
        public int? DefaultOrderItemTypeJetASurcharge { get; set; }

        [JsonProperty("DefaultOrderItemTypeInsuranceSurcharge")]
        public int? DefaultOrderItemTypeInsuranceSurcharge { get; set; }

        [JsonProperty("DefaultOrderItemTypeAircraft")]
        public int? DefaultOrderItemTypeAircraft { get; set; }

        [JsonProperty("DefaultOrderItemTypeInstructor")]
        public int? DefaultOrderItemTypeInstructor { get; set; }

        [JsonProperty("DefaultOrderItemTypeMultiInstructor")]
        public int? DefaultOrderItemTypeMultiInstructor { get; set; }

        [JsonProperty("DefaultOrderItemTypeGroundInstructor")]
        public int? DefaultOrderItemTypeGroundInstructor { get; set; }

        [JsonProperty("DefaultOrderItemTypeDefaultGroupID")]
        public int? DefaultOrderItemTypeDefaultGroupID { get; set; }

        /// <summary>
        /// DefaultPlaneID is numeric while DefaultPlaneIdentifier below is text. They are set
        /// independently, and this class does not check that they agree.
        /// </summary>
        [JsonProperty("DefaultPlaneID")]
        public int? DefaultPlaneID { get; set; }

        [JsonProperty("DefaultPlaneIdentifier")]
        public string DefaultPlaneIdentifier { get; set; }

        [JsonProperty("Weight")]
        public int? Weight { get; set; }

        [JsonProperty("OrganizationDescription")]
        public string OrganizationDescription { get; set; }

        [JsonProperty("OrganizationID")]
        public int? OrganizationID { get; set; }

        [JsonProperty("AECode")]
        public string AECode { get; set; }

        [JsonProperty("InstructorRating")]
        public string InstructorRating { get; set; }

        /// <summary>
        /// UserDef1 to UserDef5 are strings, while UserDef6 to UserDef10 are int?. The slot number
        /// therefore decides the JSON type the service must send. Each slot also has a Label and an
        /// Editable property below.
        /// </summary>
        [JsonProperty("UserDef1")]
        public string UserDef1 { get; set; }

        [JsonProperty("UserDef2")]
        public string UserDef2 { get; set; }

        [JsonProperty("UserDef3")]
        public string UserDef3 { get; set; }

        [JsonProperty("UserDef4")]
        public string UserDef4 { get; set; }

        [JsonProperty("UserDef5")]
        public string UserDef5 { get; set; }

        /// <summary>
        /// A numeric slot. A JSON string holding a number may be converted, but text that is not a
        /// number fails deserialization of the whole record.
        /// </summary>
        [JsonProperty("UserDef6")]
        public int? UserDef6 { get; set; }

        [JsonProperty("UserDef7")]
        public int? UserDef7 { get; set; }

        [JsonProperty("UserDef8")]
        public int? UserDef8 { get; set; }

        [JsonProperty("UserDef9")]
        public int? UserDef9 { get; set; }

        [JsonProperty("UserDef10")]
        public int? UserDef10 { get; set; }

        /// <summary>
        /// Labels are strings for all ten slots, including the numeric ones.
        /// </summary>
        [JsonProperty("UserDef1Label")]
        public string UserDef1Label { get; set; }

        [JsonProperty("UserDef2Label")]
        public string UserDef2Label { get; set; }

        [JsonProperty("UserDef3Label")]
        public string UserDef3Label { get; set; }

        [JsonProperty("UserDef4Label")]
        public string UserDef4Label { get; set; }

        [JsonProperty("UserDef5Label")]
        public string UserDef5Label { get; set; }

        [JsonProperty("UserDef6Label")]
        public string UserDef6Label { get; set; }

        [JsonProperty("UserDef7Label")]
        public string UserDef7Label { get; set; }

        [JsonProperty("UserDef8Label")]
        public string UserDef8Label { get; set; }

        [JsonProperty("UserDef9Label")]
        public string UserDef9Label { get; set; }

        [JsonProperty("UserDef10Label")]
        public string UserDef10Label { get; set; }

        /// <summary>
        /// Editable markers are int? for every slot rather than bool, so values other than 0 and 1
        /// are kept as sent.
        /// </summary>
        [JsonProperty("UserDef1Editable")]
        public int? UserDef1Editable { get; set; }

        [JsonProperty("UserDef2Editable")]
        public int? UserDef2Editable { get; set; }

        [JsonProperty("UserDef3Editable")]
        public int? UserDef3Editable { get; set; }

        [JsonProperty("UserDef4Editable")]
        public int? UserDef4Editable { get; set; }

        [JsonProperty("UserDef5Editable")]
        public int? UserDef5Editable { get; set; }

        [JsonProperty("UserDef6Editable")]
        public int? UserDef6Editable { get; set; }

        [JsonProperty("UserDef7Editable")]
        public int? UserDef7Editable { get; set; }

        [JsonProperty("UserDef8Editable")]
        public int? UserDef8Editable { get; set; }

        [JsonProperty("UserDef9Editable")]
        public int? UserDef9Editable { get; set; }

        [JsonProperty("UserDef10Editable")]
        public int? UserDef10Editable { get; set; }

        /// <summary>
        /// Login and Password are plain pass-through strings like the other text fields, with no
        /// getter logic.
        /// </summary>
        [JsonProperty("Login")]
        public string Login { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }

        /// <summary>
        /// This is the backing field for LastSoloDate, whose getter can return null.
        /// </summary>
        string strLastSoloDate;

        /// <summary>
        /// Default REST image path
        /// </summary>
        public string PilotImage
        {
            // The picture path is built from ID with "-1.jpg" appended. If ID is null, that part
            // of the path is empty. The value is computed on every read and is also written out
            // when the object is serialized.
            get { return "https://www.zensalio.com/mobileapi/pilot/"+ID+"-1.jpg"; }
        }

        /// <summary>
        /// Used for loading indicators
        /// </summary>
        public bool IsBusy { get; set; }
    }
}
