/*
 * Holds a signed-on user's identity and company settings as one XML row string (State), and
 * exposes each setting as a property that scans the first "<z:row" element of that string for a
 * named attribute. Getters parse the string again on every read and convert numeric attributes
 * with short, int, long or decimal Parse, so a missing attribute, which comes back as "", makes
 * those getters throw. Only PartyID and CompanyID keep a cached copy in fields. CheckPermission
 * and the Is...OrAbove methods combine PartyTypeID with the '|'-separated Permissions attribute to
 * answer access questions.
 */
using System;
using Newtonsoft.Json;

namespace DalneRia.Models
{
    public class WebUser
    {
        /// <summary>
        /// Cache behind PartyID, where 0 stands for not yet read, so while it is 0 every PartyID
        /// read parses State again.
        /// </summary>
        private long m_lngPartyID;
        /// <summary>
        /// Cache behind CompanyID, with the same rule that 0 means not yet read.
        /// </summary>
        private int m_intCompanyID;
        /// <summary>
        /// TimedOut compares only its day of month with the clock; until assigned it holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime SignOnDateTime;
        /// <summary>
        /// Plain field kept outside State, so replacing State leaves it unchanged.
        /// </summary>
        public int LocationID;
        /// <summary>
        /// The row text that every attribute-backed property reads; State gets and sets it
        /// directly.
        /// </summary>
        private string m_strXML = "";

        #region Default Constructor

        /// <summary>
        /// Starts with an empty row string, so until State is assigned every attribute-backed
        /// getter throws the "EOF" exception from GetDatarowField.
        /// </summary>
        public WebUser()
        {
            m_strXML = "";
            m_lngPartyID = 0;
            m_intCompanyID = 0;
        }

        #endregion
        #region Properties
        /// <summary>
        /// True when today's day of month differs from that of SignOnDateTime; for example a
        /// sign-on at 23:50 read at 00:10 the next day gives true, while a read later the same day
        /// gives false.
        /// </summary>
        public bool TimedOut
        {
            get
            {
                if (SignOnDateTime.Day != DateTime.Now.Day)
                {
                    return true;
                }

                return false;
            }
        }
        public string ID
        {
            get
            {
                //remove any leading or trailing spaces
                return GetDatarowField(ref m_strXML, "WebUserID").Trim();
            }
            set
            {
                SetDatarowField(ref m_strXML, "WebUserID", value);
            }
        }
        /// <summary>
        /// Like every numeric getter below, this parses on each read: "" from an absent attribute
        /// or non-numeric text makes short.Parse throw a FormatException, and a value outside
        /// -32768 to 32767 throws an OverflowException.
        /// </summary>
        public short AccessLevel
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "AccessLevel"));
            }
            set
            {
                SetDatarowField(ref m_strXML, "AccessLevel", value);
            }
        }
        /// <summary>
        /// Parsed as int, so values up to 2147483647 are accepted.
        /// </summary>
        public int AppUserID
        {
            get
            {
                return int.Parse(GetDatarowField(ref m_strXML, "AppUserID"));
            }
            set
            {
                SetDatarowField(ref m_strXML, "AppUserID", value);
            }
        }
        /// <summary>
        /// Lazily cached: the first read with the cache at 0 parses the PartyID attribute, so
        /// PartyID='42' caches 42. Later reads return 42 even if State changes, because the State
        /// setter does not reset this cache.
        /// </summary>
        public long PartyID
        {
            get
            {
                if (m_lngPartyID == 0)
                {
                    m_lngPartyID = long.Parse(GetDatarowField(ref m_strXML, "PartyID"));
                }
                return m_lngPartyID;
            }
            // Writes only the cache, not State; storing 0 makes the next read parse State again.
            set
            {
                m_lngPartyID = value;
            }
        }
        /// <summary>
        /// Parsed as long on every read, unlike PartyID, which is cached.
        /// </summary>
        public long PilotID
        {
            get
            {
                return long.Parse(GetDatarowField(ref m_strXML, "PilotID"));
            }
            set
            {
                SetDatarowField(ref m_strXML, "PilotID", value);
            }
        }
        public long CustomerID
        {
            get
            {
                return long.Parse(GetDatarowField(ref m_strXML, "CustomerID"));
            }
            set
            {
                SetDatarowField(ref m_strXML, "CustomerID", value);
            }
        }
        /// <summary>
        /// Drives CheckPermission and the Is...OrAbove checks; it is parsed again on each read, so
        /// replacing State changes those answers at once, unlike the cached PartyID.
        /// </summary>
        public short PartyTypeID
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "PartyTypeID"));
            }
            set
            {
                SetDatarowField(ref m_strXML, "PartyTypeID", value);
            }
        }
        /// <summary>
        /// Same caching as PartyID: it is read from State once while the cache is 0, then held
        /// until the setter changes it.
        /// </summary>
        public int CompanyID
        {
            get
            {
                if (m_intCompanyID == 0)
                {
                    m_intCompanyID = int.Parse(GetDatarowField(ref m_strXML, "CompanyID"));
                }
                return m_intCompanyID;
            }
            set
            {
                m_intCompanyID = value;
            }
        }
        /// <summary>
        /// CheckPermission's pilot-editing branch compares this with 1, so any other value, such as
        /// 2, does not count there.
        /// </summary>
        public short Instructor
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "Instructor"));
            }
            set
            {
                SetDatarowField(ref m_strXML, "Instructor", value);
            }
        }
        public short InstructorTypeID
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "InstructorTypeID"));
            }
            set
            {
                SetDatarowField(ref m_strXML, "InstructorTypeID", value);
            }
        }

        public short BindInstructors
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "BindInstructors"));
            }
            set
            {
                SetDatarowField(ref m_strXML, "BindInstructors", value);
            }
        }
        public short ScheduleByViewableObjects
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ScheduleByViewableObjects"));
            }
            set
            {
                SetDatarowField(ref m_strXML, "ScheduleByViewableObjects", value);
            }
        }
        /// <summary>
        /// Read-only: with no setter, the value changes only when State is replaced.
        /// </summary>
        public short Locked
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "Locked"));
            }
        }
        /// <summary>
        /// Returned untrimmed, unlike FirstName and LastName below.
        /// </summary>
        public string CompanyName
        {
            get
            {
                return GetDatarowField(ref m_strXML, "CompanyName");
            }
            set
            {
                SetDatarowField(ref m_strXML, "CompanyName", value);
            }
        }
        public string CompanyShortName
        {
            get
            {
                return GetDatarowField(ref m_strXML, "CompanyShortName");
            }
            set
            {
                SetDatarowField(ref m_strXML, "CompanyShortName", value);
            }
        }
        /// <summary>
        /// Kept as trimmed text rather than parsed as a number.
        /// </summary>
        public string FacebookIntegrated
        {
            get
            {
                return GetDatarowField(ref m_strXML, "FacebookIntegrated").Trim();
            }
            set
            {
                SetDatarowField(ref m_strXML, "FacebookIntegrated", value);
            }
        }
        /// <summary>
        /// FirstName/LastName and UserFirstName/UserLastName are two separate attribute pairs; all
        /// four are trimmed.
        /// </summary>
        public string FirstName
        {
            get
            {
                return GetDatarowField(ref m_strXML, "FirstName").Trim();
            }
            set
            {
                SetDatarowField(ref m_strXML, "FirstName", value);
            }
        }
        public string LastName
        {
            get
            {
                return GetDatarowField(ref m_strXML, "LastName").Trim();
            }
            set
            {
                SetDatarowField(ref m_strXML, "LastName", value);
            }
        }
        public string UserFirstName
        {
            get
            {
                //remove any leading or trailing spaces
                return GetDatarowField(ref m_strXML, "UserFirstName").Trim();
            }
            set
            {
                SetDatarowField(ref m_strXML, "UserFirstName", value);
            }
        }
        public string UserLastName
        {
            get
            {
                //remove any leading or trailing spaces
                return GetDatarowField(ref m_strXML, "UserLastName").Trim();
            }
            set
            {
                SetDatarowField(ref m_strXML, "UserLastName", value);
            }
        }
        /// <summary>
        /// Reads the attribute named "HomePage", not "CompanyHomePage".
        /// </summary>
        public string CompanyHomePage
        {
            get
            {
                return GetDatarowField(ref m_strXML, "HomePage");
            }
        }
        /// <summary>
        /// Reads the attribute named "URL".
        /// </summary>
        public string CompanyURL
        {
            get
            {
                return GetDatarowField(ref m_strXML, "URL");
            }
        }
        /// <summary>
        /// A day count parsed as short, while MaxFutureScheduleDate below stays raw text.
        /// </summary>
        public short MaxFutureScheduleDays
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "MaxFutureScheduleDays"));
            }
        }
        /// <summary>
        /// Declared int but parsed with short.Parse, so stored values above 32767 throw an
        /// OverflowException instead of being returned.
        /// </summary>
        public int MinTimeUntilSchedule
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "MinTimeUntilSchedule"));
            }
        }
        /// <summary>
        /// Raw attribute text, with no date parsing and no "T" replacement.
        /// </summary>
        public string MaxFutureScheduleDate
        {
            get
            {
                return GetDatarowField(ref m_strXML, "MaxFutureScheduleDate");
            }
        }
        /// <summary>
        /// Replaces "T" with a space, parses the result with the current culture and keeps only the
        /// time, so a stored value whose time part is 19:30 returns "19:30:00".
        /// </summary>
        public string CompanyStartTime
        {
            get
            {
                return Convert.ToDateTime(GetDatarowDateField(ref m_strXML, "CompanyStartDateTime")).ToString("HH:mm:ss"); //Time Format = 24 Hour Clock;
            }
        }
        /// <summary>
        /// Same conversion as CompanyStartTime, applied to the CompanyEndDateTime attribute.
        /// </summary>
        public string CompanyEndTime
        {
            get
            {
                return Convert.ToDateTime(GetDatarowDateField(ref m_strXML, "CompanyEndDateTime")).ToString("HH:mm:ss");
            }
        }
        /// <summary>
        /// Returns the text with each "T" turned into a space but not parsed, so any date part
        /// stays in the result.
        /// </summary>
        public string ScheduleFromTime
        {
            get
            {
                return GetDatarowDateField(ref m_strXML, "ScheduleFromTime");
            }
        }
        public string ScheduleToTime
        {
            get
            {
                return GetDatarowDateField(ref m_strXML, "ScheduleToTime");
            }
        }
        /// <summary>
        /// From here on, numeric flags are returned as the parsed number; MultiLocation is the only
        /// one mapped to bool.
        /// </summary>
        public short Hour25Inspection
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "Hour25Inspection"));
            }
        }
        public short Hour50Inspection
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "Hour50Inspection"));
            }
        }
        public short Hour100Inspection
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "Hour100Inspection"));
            }
        }
        public short ValidateMedical
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidateMedical"));
            }
        }
        public short ValidateBiAnnual
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidateBiAnnual"));
            }
        }
        public short ValidateAnnual
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidateAnnual"));
            }
        }
        public short Validate90Day
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "Validate90Day"));
            }
        }
        public short Validate90Night
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "Validate90Night"));
            }
        }
        public short ValidateIFRApproaches
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidateIFRApproaches"));
            }
        }
        public short ValidateIFRHours
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidateIFRHours"));
            }
        }
        public short RequireAnnualInsurance
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "RequireAnnualInsurance"));
            }
        }
        public short CurriculumTracking
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "CurriculumTracking"));
            }
        }
        public short MaintenanceTracking
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "MaintenanceTracking"));
            }
        }
        public short AutoApplyPayments
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "AutoApplyPayments"));
            }
        }
        public short ScheduleByPlaneIdentifier
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ScheduleByPlaneIdentifier"));
            }
        }
        public short CompressScheduleViews
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "CompressScheduleViews"));
            }
        }
        public short EnableDragDrop
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "EnableDragDrop"));
            }
        }
        /// <summary>
        /// True only when the parsed value is greater than 0; 0 and negative values give false, and
        /// an absent attribute throws.
        /// </summary>
        public bool MultiLocation
        {
            get
            {
                if (short.Parse(GetDatarowField(ref m_strXML, "MultiLocation")) > 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Unrelated to the Dispatch controller and model classes; it only parses the "Dispatch"
        /// attribute, and inside WebUser the bare name Dispatch refers to this property.
        /// </summary>
        public short Dispatch
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "Dispatch"));
            }
        }
        public short DispatchMulti
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "DispatchMulti"));
            }
        }
        public short ValidateTransponder
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidateTransponder"));
            }
        }
        public short ValidatePitotStatic
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidatePitotStatic"));
            }
        }
        public short ValidateRegistration
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidateRegistration"));
            }
        }
        public short ValidateELT
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidateELT"));
            }
        }
        public short ValidateELTBattery
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidateELTBattery"));
            }
        }
        public short ValidatePlaneAnnual
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidatePlaneAnnual"));
            }
        }
        public short ValidateACCheckOut
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidateACCheckOut"));
            }
        }
        /// <summary>
        /// Parsed as int, so ids beyond the short range are accepted here.
        /// </summary>
        public int DefaultCustomViewID
        {
            get
            {
                return int.Parse(GetDatarowField(ref m_strXML, "DefaultCustomViewID"));
            }
        }
        public int DefaultPlaneID
        {
            get
            {
                return int.Parse(GetDatarowField(ref m_strXML, "DefaultPlaneID"));
            }
        }
        public int DefaultInstructorID
        {
            get
            {
                return int.Parse(GetDatarowField(ref m_strXML, "DefaultInstructorID"));
            }
        }
        public short MaskUserName
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "MaskUserName"));
            }
        }
        /// <summary>
        /// Declared int but parsed with short.Parse, which caps accepted values at 32767.
        /// </summary>
        public int MultiUser
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "MultiUser"));
            }
        }
        public short UsersCanCreditAccount
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "UsersCanCreditAccount"));
            }
        }
        public short DisplayHoursUntilMaintenance
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "DisplayHoursUntilMaintenance"));
            }
        }
        public short CustomerAccounting
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "CustomerAccounting"));
            }
        }
        public short BlockRates
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "BlockRates"));
            }
        }
        public short BlockRateThreshold
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "BlockRateThreshold"));
            }
        }
        public short BeginScheduleType
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "BeginScheduleType"));
            }
        }
        public short EndScheduleType
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "EndScheduleType"));
            }
        }
        public short ScheduleOnHalfHour
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ScheduleOnHalfHour"));
            }
        }
        public short Squawks
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "Squawks"));
            }
        }
        /// <summary>
        /// Returns the attribute text typed as object; no numeric conversion happens here, and an
        /// absent attribute yields "" instead of throwing.
        /// </summary>
        public object TaxRate
        {
            get
            {
                return GetDatarowField(ref m_strXML, "TaxRate");
            }
        }
        public short HideAccountBalance
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "HideAccountBalance"));
            }
        }
        public short ReadOnly
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ReadOnly"));
            }
        }
        public short UsersCanDispatch
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "UsersCanDispatch"));
            }
        }
        public short UsersCanViewContactInfo
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "UsersCanViewContactInfo"));
            }
        }
        public short UsersCanSeeReports
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "UsersCanSeeReports"));
            }
        }
        public short CompanyLocked
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "CompanyLocked"));
            }
        }
        public short EventScheduler
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "EventScheduler"));
            }
        }
        public short AppTypeID
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "AppTypeID"));
            }
        }
        public short LanguageID
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "LanguageID"));
            }
        }
        /// <summary>
        /// Raw '|'-separated list of permission ids that CheckPermission splits and compares as
        /// exact strings.
        /// </summary>
        public string Permissions
        {
            get
            {
                return GetDatarowField(ref m_strXML, "Permissions");
            }
        }
        /// <summary>
        /// Descriptor strings are returned untrimmed, exactly as they stand after entity decoding.
        /// </summary>
        public string InstructorDescriptor
        {
            get
            {
                return GetDatarowField(ref m_strXML, "InstructorDescriptor");
            }
        }
        public string ResourceDescriptor
        {
            get
            {
                return GetDatarowField(ref m_strXML, "ResourceDescriptor");
            }
        }
        public string ClientDescriptor
        {
            get
            {
                return GetDatarowField(ref m_strXML, "ClientDescriptor");
            }
        }
        public short ScheduleInterval
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ScheduleInterval"));
            }
        }
        public short MaxDurationResource
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "MaxDurationResource"));
            }
        }
        public short DefaultScheduleDuration
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "DefaultScheduleDuration"));
            }
        }
        public string ReturnURL
        {
            get
            {
                return GetDatarowField(ref m_strXML, "ReturnURL");
            }
        }

        public short LockDownSchedule
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "LockDownSchedule"));
            }
        }
        public short Pending
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "Pending"));
            }
        }
        public short AutoAdjustScheduleFromClosedDispatch
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "AutoAdjustScheduleFromClosedDispatch"));
            }
        }
        public short AutoLogBookEntry
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "AutoLogBookEntry"));
            }
        }
        public short Deleted
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "Deleted"));
            }
        }
        /// <summary>
        /// Color codes are returned as stored text; an absent one yields "" rather than throwing.
        /// </summary>
        public string ColorCodeSchedule
        {
            get
            {
                return GetDatarowField(ref m_strXML, "ColorCodeSchedule");
            }
        }
        public string ColorCodeDispatch
        {
            get
            {
                return GetDatarowField(ref m_strXML, "ColorCodeDispatch");
            }
        }
        public string ColorCodeClosedDispatch
        {
            get
            {
                return GetDatarowField(ref m_strXML, "ColorCodeClosedDispatch");
            }
        }
        public string ColorCodeMaint
        {
            get
            {
                return GetDatarowField(ref m_strXML, "ColorCodeMaint");
            }
        }
        public string ColorCodeAlert
        {
            get
            {
                return GetDatarowField(ref m_strXML, "ColorCodeAlert");
            }
        }
        public string ColorCodeTimeOff
        {
            get
            {
                return GetDatarowField(ref m_strXML, "ColorCodeTimeOff");
            }
        }
        /// <summary>
        /// Fixed hex color that is not read from State, so no attribute can change it.
        /// </summary>
        public string ColorCodeBuffer
        {
            get
            {
                return "#D3D3D3";
            }
        }
        public string ColorCodeHeader
        {
            get
            {
                return GetDatarowField(ref m_strXML, "ColorCodeHeader");
            }
        }
        public string ColorDescHeader
        {
            get
            {
                return GetDatarowField(ref m_strXML, "ColorDescHeader");
            }
        }
        public short LockInstructorTimeOff
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "LockInstructorTimeOff"));
            }
        }
        public short InstructorsCanEditPilots
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "InstructorsCanEditPilots"));
            }
        }
        public short Wireless
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "Wireless"));
            }
        }
        /// <summary>
        /// Parsed as a signed short, so negative offsets such as "-5" parse as well.
        /// </summary>
        public short GMTAdjustment
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "GMTAdjustment"));
            }
        }
        public short DisplayNameOnHomePage
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "DisplayNameOnHomePage"));
            }
        }
        public short PreventSchedulingAfterHours
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "PreventSchedulingAfterHours"));
            }
        }
        public short PreventSchedulingAfterHoursAll
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "PreventSchedulingAfterHoursAll"));
            }
        }
        public short TotalFBOIntegrated
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "TotalFBOIntegrated"));
            }
        }
        /// <summary>
        /// Parsed as short, so location ids above 32767 throw an OverflowException.
        /// </summary>
        public short TotalFBOLocationID
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "TotalFBOLocationID"));
            }
        }
        public short InstructorsCanDispatch
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "InstructorsCanDispatch"));
            }
        }
        public short InstructorsCanInvoice
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "InstructorsCanInvoice"));
            }
        }
        public short InstructorsCanManipulateSchedule
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "InstructorsCanManipulateSchedule"));
            }
        }
        public short ReservationLimit
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ReservationLimit"));
            }
        }
        public short RequireCancelReason
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "RequireCancelReason"));
            }
        }

        public short RequireEstHours
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "RequireEstHours"));
            }
        }
        public short RequireScheduleFunctionID
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "RequireScheduleFunctionID"));
            }
        }
        public short InstructorsCantSeePilotList
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "InstructorsCantSeePilotList"));
            }
        }
        public short ValidateSolo
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidateSolo"));
            }
        }
        public short ValidateID
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ValidateID"));
            }
        }
        public short FlagAllSolos
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "FlagAllSolos"));
            }
        }
        public short DisplayInstructorRating
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "DisplayInstructorRating"));
            }
        }
        /// <summary>
        /// decimal.Parse uses the current culture, so the decimal separator in the stored text must
        /// match the device's; an absent attribute throws.
        /// </summary>
        public decimal BlockOutAdj
        {
            get
            {
                return decimal.Parse(GetDatarowField(ref m_strXML, "BlockOutAdj"));
            }
        }
        public decimal BlockInAdj
        {
            get
            {
                return decimal.Parse(GetDatarowField(ref m_strXML, "BlockInAdj"));
            }
        }

        /// <summary>
        /// Constant 1 that ignores State.
        /// </summary>
        public short ScheduleResourcesSeparately
        {
            get
            {
                return 1;
            }
        }

        public short MenuLocation
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "MenuLocation"));
            }
        }

        /// <summary>
        /// Reads the attribute named "ApptBased".
        /// </summary>
        public short AppointmentBased
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ApptBased"));
            }
        }
        public short HideHeader
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "HideHeader"));
            }
        }
        /// <summary>
        /// Returned as stored and untrimmed, and "" when absent.
        /// </summary>
        public String HeaderImage
        {
            get
            {
                return GetDatarowField(ref m_strXML, "HeaderImage");
            }
        }
        public short CharterXIntegrated
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "CharterXIntegrated"));
            }
        }
        public short ProcessCreditCards
        {
            get
            {
                return short.Parse(GetDatarowField(ref m_strXML, "ProcessCreditCards"));
            }
            set
            {
                SetDatarowField(ref m_strXML, "ProcessCreditCards", value);

            }
        }
        public string Version
        {
            get
            {
                return GetDatarowField(ref m_strXML, "Version");
            }
        }
        /// <summary>
        /// Replaces the whole row text. LocationID, SignOnDateTime and the PartyID and CompanyID
        /// caches keep their values; setting PartyID or CompanyID to 0 makes its next read use the
        /// new text.
        /// </summary>
        public string State
        {
            get
            {
                return m_strXML;
            }
            set
            {
                m_strXML = value;
            }
        }
        #endregion
        #region Functions
        /// <summary>
        /// Extracts an attribute value from the first "&lt;z:row" element of strXML. Positions are
        /// kept 1-based, as the "+ 1" after IndexOf and the "- 1" before use show. Returns "" when
        /// the attribute is not in that row. Example: for "&lt;z:row a='5' b='x'/&gt;" and field
        /// "b", p = 13 and startPos = 17, so the result is "x". The text is searched ordinally, as
        /// the device's culture must not change how the row reads.
        /// </summary>
        public string GetDatarowField(ref string strXML, string strField)
        {
            int p, startPos, EndPos;
            string FieldValue;
            int i, iFindStart, iPos;
            // Which row to read, counted from 1; the loop below steps to that row.
            int iRow = 1;

            iFindStart = 0;
            // Each pass searches from the previous match's 1-based position, which as a 0-based
            // index is one past that match's '<'. With iRow = 2 the second "<z:row" would be
            // found; at 1 the loop runs once.
            for (i = 1; i <= iRow; i++)
            {
                iFindStart = strXML.IndexOf("<z:row", iFindStart, StringComparison.Ordinal) + 1;
            }
            // IndexOf gives -1 when no row exists, so the +1 leaves 0; an empty State therefore
            // throws here.
            if (iFindStart == 0)
            {
                //raise an error
                throw new Exception("EOF");
            }

            // 1-based position of the first '>' after the row start, taken as the end of that
            // row's tag; if there is none it is 0, and every field lookup then returns "".
            iPos = strXML.IndexOf(">", iFindStart-1, StringComparison.Ordinal) + 1;

            // The leading space and the "='" stop partial names from matching: looking up "ID"
            // does not match "WebUserID='", because that name is preceded by a letter, not a
            // space.
            p = strXML.IndexOf(" " + strField + "='", iFindStart-1, StringComparison.Ordinal) + 1;
            if (p == 0)
            {
                return "";
            }

            //make sure the field is within the row
            if (p > iPos)
            {
                // A match past iPos lies beyond this row's tag, so the field is treated as absent.
                return "";
            }

            // Adds the name's length plus 3 characters (space, '=' and opening quote) to p, giving
            // the 1-based position of the first value character.
            startPos = (p + (strField.Length + 3));
            // 1-based position of the closing quote, so EndPos - startPos is the value length: in
            // the example above EndPos is 18 and the length is 1, and an empty value '' gives
            // length 0.
            EndPos = strXML.IndexOf("'", startPos-1, StringComparison.Ordinal) + 1;
            // Substring takes a 0-based start, hence startPos-1; a missing closing quote gives
            // EndPos 0 and a negative length, which makes Substring throw.
            FieldValue = strXML.Substring(startPos-1, EndPos - startPos);

            // The closing quote is the first ' after the value starts, so a quote inside a value
            // can only be carried as &apos; or &#39;, which are decoded below with the other
            // entities. &gt; and &lt; are decoded before &amp;, so "&amp;lt;" yields the text
            // "&lt;".
            if (FieldValue.IndexOf("&gt;", 0, StringComparison.Ordinal) + 1 > 0)
            {
                FieldValue = FieldValue.Replace("&gt;", ">");
            }
            if (FieldValue.IndexOf("&lt;", 0, StringComparison.Ordinal) + 1 > 0)
            {
                FieldValue = FieldValue.Replace("&lt;", "<");
            }
            if (FieldValue.IndexOf("&amp;", 0, StringComparison.Ordinal) + 1 > 0)
            {
                FieldValue = FieldValue.Replace("&amp;", "&");
            }
            if (FieldValue.IndexOf("&apos;", 0, StringComparison.Ordinal) + 1 > 0)
            {
                // The named and the numeric apostrophe entity both map to '.
                FieldValue = FieldValue.Replace("&apos;", "'");
            }
            if (FieldValue.IndexOf("&#39;", 0, StringComparison.Ordinal) + 1 > 0)
            {
                FieldValue = FieldValue.Replace("&#39;", "'");
            }

            // Untrimmed; properties such as FirstName trim it themselves.
            return FieldValue;
        }

        /// <summary>
        /// Same lookup with every "T" replaced by a space, which turns an ISO-style "dateTtime"
        /// value into "date time" for Convert.ToDateTime; a "T" anywhere else in the value is
        /// replaced too.
        /// </summary>
        public string GetDatarowDateField(ref string strXML, string strField)
        {
            return GetDatarowField(ref strXML, strField).Replace("T", " ");
        }

        public void SetDatarowField(ref string strXML, string strField, object strFieldValue)
        {
        }

        /// <summary>
        /// Decides a permission id in a fixed order. A system user passes everything. Accountant
        /// and mechanic ids need a mechanic party asking for the mechanic id, or the id in
        /// Permissions, and curriculum ids need the id in Permissions. Pilot editing passes for
        /// managers, front desk users and instructors allowed to edit pilots, and any other id
        /// passes for managers and front desk users. In every other case the id must appear in
        /// Permissions.
        /// </summary>
        public bool CheckPermission(int intPermissionID)
        {
            // PartyTypeID is parsed first on every call, so a State without that attribute makes
            // CheckPermission throw before any branch runs.
            string[] strPermissions;

            // if the user is a system user, give them permissions
            // for everything
            if (this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eSystemUser))
            {
                return true;
            }

            // if the user is an account user or mechanic, then
            // they need to be at a location that allows accounting or maintenance
            // in order to do anything
            if (intPermissionID == Convert.ToInt16(DalneRia.Classes.enumPermissions.eAccountant) ||
                intPermissionID == Convert.ToInt16(DalneRia.Classes.enumPermissions.eMechanic)    )
            {

                // Managers and front desk users get no shortcut here, so like anyone else they
                // need the accountant or mechanic id in Permissions.
                strPermissions = this.Permissions.Split('|');
                //if the user is a mechanic but wants the Mechanic portion
                if ((this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eMechanic)) &&
                    intPermissionID == Convert.ToInt16(DalneRia.Classes.enumPermissions.eMechanic))
                {
                    // A mechanic party passes the mechanic id without a list entry, but still
                    // needs the accountant id listed to pass eAccountant.
                    return true;
                }

                // Exact string match per element: with Permissions "3|12|7", id 12 passes and id 1
                // fails, and an element " 12" with a space would not match 12.
                for (int i = 0; i <= strPermissions.Length - 1; i++)
                {
                    if (strPermissions[i] == intPermissionID.ToString())
                    {
                        return true;
                    }
                }
            }
            // if the user is a curriculum course manager, they can
            // edit/delete curriculum lessons
            else if ((intPermissionID == Convert.ToInt16(DalneRia.Classes.enumPermissions.eEditCurriculum) ||
                intPermissionID == Convert.ToInt16(DalneRia.Classes.enumPermissions.eDeleteLessons))    )
            {
                // This branch has no party-type shortcut, so only a listed id passes.
                strPermissions = this.Permissions.Split('|');
                for (int i = 0; i <= strPermissions.Length - 1; i++)
                {
                    if (strPermissions[i] == intPermissionID.ToString())
                    {
                        return true;
                    }
                }
            }
            else if (intPermissionID == Convert.ToInt16(DalneRia.Classes.enumPermissions.eEditPilot))
            {
                //System users always get pilot permissions
                if ((this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eSystemUser) || this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eManager)
                    || this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eFrontDeskUser) || (this.Instructor == 1 && this.InstructorsCanEditPilots == 1)))
                {
                    // Reached for system users, managers and front desk users, or when Instructor
                    // and InstructorsCanEditPilots are both exactly 1; the || chain stops at the
                    // first true test, so those two are parsed only for other party types.
                    return true;
                }
                else
                {
                    // All other parties need eEditPilot listed in Permissions.
                    strPermissions = this.Permissions.Split('|');
                    for (int i = 0; i <= strPermissions.Length - 1; i++)
                    {
                        if (strPermissions[i] == intPermissionID.ToString())
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                //System users,managers and front desk users always get these permissions
                if ((this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eSystemUser) || this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eManager)
                    || this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eFrontDeskUser)))
                {

                    // Managers and front desk users pass every id not handled by an earlier
                    // branch, with no list check.
                    return true;
                }
                else
                {
                    // List check for party types without that shortcut.
                    strPermissions = this.Permissions.Split('|');
                    for (int i = 0; i <= strPermissions.Length - 1; i++)
                    {
                        if (strPermissions[i] == intPermissionID.ToString())
                        {
                            return true;
                        }
                    }
                }

            }
            // Reached when no branch granted the id, including when Permissions is "", which
            // splits into one empty element that matches no number.
            return false;
        }
       
        /// <summary>
        /// Reads PartyTypeID up to twice, parsing State each time; only system users and managers
        /// pass.
        /// </summary>
        public bool IsManagerOrAbove()
        {
            if (this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eSystemUser) || this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eManager))
            {

                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds front desk users to the manager set.
        /// </summary>
        public bool IsFrontDeskOrAbove()
        {
            if (this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eSystemUser) || this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eManager) || this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eFrontDeskUser))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Widest of the three checks: it also accepts eStaffLimited parties, so anything that
        /// passes IsFrontDeskOrAbove passes here.
        /// </summary>
        public bool IsFrontDeskLimitedOrAbove()
        {
            if (this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eSystemUser) || this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eManager) || this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eFrontDeskUser) || this.PartyTypeID == Convert.ToInt16(DalneRia.Classes.EnumPartyType.eStaffLimited))
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
