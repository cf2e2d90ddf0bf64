/*
 * Holds one dispatch record as a flat set of nullable properties, most of them plain storage for
 * values copied in from elsewhere. A few members work out their value on read. The date properties
 * keep the raw string they were given and reformat it through Convert.ToDateTime on every read.
 * The paired Time properties reread the same backing field in 24-hour form. TotalHobbs, TotalTach1
 * and PlaneDescription are computed from other properties. Nothing is cached, so setting DateOut
 * changes both DateOut and TimeOut on the next read, and a stored string that cannot be parsed
 * throws from every getter that reads it.
 */
using System;

namespace DalneRia.Models
{
    public class Dispatch
	{
        /// <summary>
        /// Backed by selectedInstructor. The setter writes only when the new value differs by the
        /// != operator and does nothing else on change, so assigning the same instance again leaves
        /// the field as it was.
        /// </summary>
        public Pilot SelectedInstructor
        {
            get { return selectedInstructor; }
            set
            {
                if (selectedInstructor != value)
                {
                    selectedInstructor = value;
                }
            }
        }

        Pilot selectedInstructor;

        /// <summary>
        /// Second instructor slot with its own backing field and the same compare-then-assign
        /// setter. Nothing in this class ties it to InstructorID2 or InstructorName2, so those must
        /// be kept in step by whoever sets them.
        /// </summary>
        public Pilot SelectedInstructor2
        {
            get { return selectedInstructor2; }
            set
            {
                if (selectedInstructor2 != value)
                {
                    selectedInstructor2 = value;
                }
            }
        }

        Pilot selectedInstructor2;

        public Resource Plane { get; set; }
        public Schedule Schedule { get; set; }
        public Pilot Pilot { get; set; }
        public Party Party { get; set; }
        public long? ID { get; set; }
        public long? DispatchHeaderID { get; set; }
        public long? DispatchID { get; set; }
        public int? TotalRecordCount { get; set; }
        public long? CompanyID { get; set; }
        public long? PlaneID { get; set; }
        public string PlaneNotes { get; set; }
        public long? InstructorID { get; set; }
        public long? InstructorID2 { get; set; }
        public long? PilotID { get; set; }
        public long? PilotID2 { get; set; }
        public string InsertDateTime { get; set; }
        public string UpdateDateTime { get; set; }
        public string InsertUser { get; set; }
        public int? InsertPartyID { get; set; }
        public string UpdateUser { get; set; }
        public int? UpdatePartyID { get; set; }
        public string OverrideUser { get; set; }
        public long? OverridePartyID { get; set; }
        public long? PilotPartyID { get; set; }
        public string PilotName { get; set; }
        public string PilotName2 { get; set; }
        public string CustomerName { get; set; }
        public string CustomerDisplayName { get; set; }
        public string CustomerTime { get; set; }
        public string PilotNotes { get; set; }
        public decimal? PilotTime { get; set; }
        public decimal? TotalTime { get; set; }
        public decimal? PilotTimeTach { get; set; }
        public string ScheduleNotes { get; set; }
        public string InstructorName { get; set; }
        public string InstructorName2 { get; set; }
        public string PICName { get; set; }
        public string SICName { get; set; }
        public decimal? BeginHobbs { get; set; }
        public decimal? EndHobbs { get; set; }
        public decimal? BeginAPU { get; set; }
        public decimal? EndAPU { get; set; }
        public long? FromAirportID { get; set; }
        public string FromAirport { get; set; }
        public long? ToAirportID { get; set; }
        public string ToAirport { get; set; }
        public int? MaintenanceTrigger { get; set; }
        public decimal? AirframeTotalTime { get; set; }
        public decimal? AirframeTotalTimeDelta { get; set; }
        public decimal? HoursUntilMaintenance { get; set; }
        public decimal? BeginTach1 { get; set; }
        public decimal? EndTach1 { get; set; }
        public decimal? BeginTach2 { get; set; }
        public decimal? EndTach2 { get; set; }
        public int? BeginCycles { get; set; }
        public int? Cycles { get; set; }
        public int? BeginCycles2 { get; set; }
        public int? Cycles2 { get; set; }
        public int? BeginAPUCycles { get; set; }
        public int? APUCycles { get; set; }
        public int? BeginLandings { get; set; }
        public int? Landings { get; set; }
        public int? NightLandings { get; set; }
        public int? PrecisionApproaches { get; set; }
        public int? NonPrecisionApproaches { get; set; }
        public decimal? NumberOfUnits { get; set; }
        /// <summary>
        /// Raw string as assigned. It is parsed on each read of DispatchDate rather than when set,
        /// so an unparseable value is stored without complaint and only throws once the getter
        /// runs.
        /// </summary>
        string dispatchDate;
        /// <summary>
        /// Returns the stored value reformatted as two-digit month, two-digit day and four-digit
        /// year, dropping any time part, or an empty string when nothing was stored.
        /// Convert.ToDateTime parses with the current culture, and the '/' in a custom format is
        /// replaced by that culture's date separator, so the same input can read differently under
        /// another culture.
        /// </summary>
        public string DispatchDate {
            get {
                if (dispatchDate != null)
                {
                    return (Convert.ToDateTime(dispatchDate).ToString("MM/dd/yyyy"));
                }
                return "";
            }
            set { dispatchDate = value; }
        }
        /// <summary>
        /// Backing field shared by DateOut and TimeOut; only DateOut's setter writes it.
        /// </summary>
        string dateOut;
        /// <summary>
        /// Uses a shorter pattern than the other Date properties: no leading zeros, a two-digit
        /// year, and a 12-hour clock with the AM/PM designator. In a culture using AM/PM, a stored
        /// time of 14:05 shows as "02:05 PM". Returns an empty string when unset.
        /// </summary>
        public string DateOut
        {
            get
            {
                if (dateOut != null)
                {
                    return (Convert.ToDateTime(dateOut).ToString("M/d/yy hh:mm tt"));
                }
                return "";
            }
            set { dateOut = value; }
        }
        /// <summary>
        /// Read-only 24-hour view of the same dateOut field, so a stored 14:05 gives "14:05". When
        /// dateOut is null it returns the TimeSpan string for noon, "12:00:00", which includes
        /// seconds while the parsed branch does not.
        /// </summary>
        public string TimeOut
        {
            get
            {
                if (dateOut != null)
                {
                    return (Convert.ToDateTime(dateOut).ToString("HH:mm"));
                }
                return new TimeSpan(12, 0, 0).ToString();
            }
        }
        /// <summary>
        /// Backing field shared by DateOff and TimeOff.
        /// </summary>
        string dateOff;
        /// <summary>
        /// Reformats with a four-digit year and 12-hour time, or returns an empty string when null.
        /// An assigned empty string is not null, so it still reaches Convert.ToDateTime, which
        /// throws FormatException for it.
        /// </summary>
        public string DateOff
        {
            get
            {
                if (dateOff != null)
                {
                    return (Convert.ToDateTime(dateOff).ToString("MM/dd/yyyy hh:mm tt"));
                }
                return "";
            }
            set { dateOff = value; }
        }
        
        /// <summary>
        /// Same pattern as TimeOut over dateOff: hour and minute on a 24-hour clock, or "12:00:00"
        /// when unset.
        /// </summary>
        public string TimeOff
        {
            get
            {
                if (dateOff != null)
                {
                    return (Convert.ToDateTime(dateOff).ToString("HH:mm"));
                }
                return new TimeSpan(12, 0, 0).ToString();
            }
        }
        /// <summary>
        /// Backing field shared by DateOn and TimeOn.
        /// </summary>
        string dateOn;
        /// <summary>
        /// Same full-date, 12-hour format as DateOff, and an empty string when null.
        /// </summary>
        public string DateOn
        {
            get
            {
                if (dateOn != null)
                {
                    return (Convert.ToDateTime(dateOn).ToString("MM/dd/yyyy hh:mm tt"));
                }
                return "";
            }
            set { dateOn = value; }
        }
        /// <summary>
        /// 24-hour hour and minute from dateOn, or the noon string "12:00:00" when unset.
        /// </summary>
        public string TimeOn
        {
            get
            {
                if (dateOn != null)
                {
                    return (Convert.ToDateTime(dateOn).ToString("HH:mm"));
                }
                return new TimeSpan(12, 0, 0).ToString();
            }
        }
        /// <summary>
        /// Backing field shared by DateIn and TimeIn; DateInReporting is a separate stored string
        /// and does not read it.
        /// </summary>
        string dateIn;
        public string DateIn
        {
            get
            {
                if (dateIn != null)
                {
                    return (Convert.ToDateTime(dateIn).ToString("MM/dd/yyyy hh:mm tt"));
                }
                return "";
            }
            set { dateIn = value; }
        }
        /// <summary>
        /// 24-hour hour and minute from dateIn, falling back to "12:00:00" like the other Time
        /// properties.
        /// </summary>
        public string TimeIn
        {
            get
            {
                if (dateIn != null)
                {
                    return (Convert.ToDateTime(dateIn).ToString("HH:mm"));
                }
                return new TimeSpan(12, 0, 0).ToString();
            }
        }

        public string DateInReporting { get; set; }
        public DateTime? BeginDuty { get; set; }
        public DateTime? EndDuty { get; set; }
        public string ScheduleEndDate { get; set; }
        public short? Closed { get; set; }
        public string AircraftIdentifier { get; set; }
        public string TailNumber { get; set; }
        public string ScheduleFunctionDescription { get; set; }
        public int? ScheduleFunctionID { get; set; }
        public int? ScheduleTypeID { get; set; }
        public int? CharterLegID { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }

        /// <summary>
        /// Joins three strings with single spaces. A null part concatenates as empty, so TailNumber
        /// "A1", Make null and Model "B" give "A1  B" with two spaces, and all three null give just
        /// two spaces.
        /// </summary>
        public string PlaneDescription
        {
            get { return TailNumber + " " + Make + " " + Model; }
        }
        public short? Twin { get; set; }
        public long? ScheduleID { get; set; }
        public long? EventID { get; set; }
        public long? DepartmentID { get; set; }
        public long? CharterID { get; set; }
        public int? Status { get; set; }
        public string ForeignKey { get; set; }
        public string EditSequence { get; set; }
        public long? TowPilotID { get; set; }
        public long? TowPlaneID { get; set; }
        public decimal? TowAltitude { get; set; }
        public string TowPilotName { get; set; }
        public string Description { get; set; }
        public decimal? CalculateTotalHobbs { get; set; }
        public decimal? CalculateTotalHobbsBlock { get; set; }
        public decimal? DispatchedHobbs { get; set; }
        /// <summary>
        /// Hobbs span for this record, computed on every read. The lifted &gt; comparison is false
        /// when either side is null, so a missing reading gives 0, and so do equal or decreasing
        /// meters. For example, BeginHobbs 1234.5 and EndHobbs 1236.0 give 1.5, while 1236.0 to
        /// 1234.5 gives 0 rather than a negative.
        /// </summary>
        public decimal? TotalHobbs
        {
            get
            {
                if (EndHobbs > BeginHobbs && (EndHobbs != null && BeginHobbs != null))
                {
                    return EndHobbs - BeginHobbs;
                }
                else
                {
                    return 0;
                }
            }
        }
        public decimal? HoursOutOfOperation { get; set; }
        public decimal? HoursAvailable { get; set; }
        public decimal? PercentUpTime { get; set; }
        public decimal? BilledHobbs { get; set; }
        /// <summary>
        /// Same rule as TotalHobbs applied to the first tachometer pair. TotalTach2, by contrast,
        /// is a stored property with no derivation from BeginTach2 and EndTach2.
        /// </summary>
        public decimal? TotalTach1
        {
            get
            {
                if (EndTach1 > BeginTach1 && (EndTach1 != null && BeginTach1 != null))
                {
                    return EndTach1 - BeginTach1;
                }
                else
                {
                    return 0;
                }
            }
        }
        public decimal? TotalTach2 { get; set; }
        public decimal? TotalNumberOfUnits { get; set; }
        public decimal? UnitPrice { get; set; }
        public int? CategoryID { get; set; }
        public string TransDate { get; set; }
        public string Owner { get; set; }
        public decimal? InsuranceRate { get; set; }
        public decimal? TieDownRate { get; set; }
        public decimal? TotalRevenue { get; set; }
        public decimal? TotalBasicInstructionRevenue { get; set; }
        public decimal? TotalExpense { get; set; }
        public decimal? TotalCredits { get; set; }
        public decimal? TotalAdvancedInstructionRevenue { get; set; }
        public decimal? TotalNonRevHours { get; set; }
        public decimal? TotalFuelCharge { get; set; }
        public decimal? TotalTax { get; set; }
        public decimal? InstructorTime { get; set; }
        public decimal? DutyTime { get; set; }
        public decimal? InstructorTotalTime { get; set; }
        public decimal? BilledInstructorTime { get; set; }
        public decimal? InstructorGroundTime { get; set; }
        public decimal? InstructorEventTime { get; set; }
        public decimal? InstrumentTime { get; set; }
        public decimal? NightTime { get; set; }
        public decimal? FuelBegin { get; set; }
        public decimal? FuelUsed { get; set; }
        public decimal? GallonsAdded { get; set; }
        public decimal? GrossTakeOffWeight { get; set; }
        public decimal? MaxGrossTakeOffWeight { get; set; }
        public decimal? CG { get; set; }
        public decimal? ForwardCG { get; set; }
        public decimal? AftCG { get; set; }
        public decimal? ResourceTime { get; set; }
        public long? OrderID { get; set; }
        public string Notes { get; set; }
        public string ScheduleStartDateTime { get; set; }
        public string ScheduleEndDateTime { get; set; }
        public int? Duration { get; set; }
        public decimal? PayRate { get; set; }
        public decimal? AdvPayRate { get; set; }
        public decimal? Pay { get; set; }
        public decimal? Revenue { get; set; }
        public decimal? TotalLeaseBackCharge { get; set; }
        public decimal? TotalNetTotal { get; set; }
        public decimal? LeaseBackCharge { get; set; }
        public decimal? LeaseBackRate { get; set; }
        public decimal? NetTotal { get; set; }
        public long? OrderItemTypeID { get; set; }
        public short? OrderItemTypeDiscount { get; set; }
        public decimal? OrderItemNumberOfUnits { get; set; }
        public decimal? Hour100InspectHobbs { get; set; }
        public decimal? Hour100Overage { get; set; }
        public decimal? Hour50InspectHobbs { get; set; }
        public decimal? Hour25InspectHobbs { get; set; }
        public decimal? Hour25NotApplicable { get; set; }
        public decimal? Hour50NotApplicable { get; set; }
        public decimal? Hour100NotApplicable { get; set; }
        public short? IndependentResource { get; set; }
        public decimal? AccountBalance { get; set; }
        public decimal? CalculatedBalance { get; set; }
        public short? UpdateLogBook { get; set; }
        public short? SquawksCount { get; set; }
        public string ListIconAircraft { get; set; }
        public string ListIconInstructor { get; set; }
        public bool IsBusy { get; set; }
        public string WebUserID { get; set; }
    }
}
