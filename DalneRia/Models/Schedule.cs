/*
 * Holds the JSON models for bookings and booking purposes, read and written with Newtonsoft.Json.
 * Each root object only unwraps a named array into a list. Each Schedule carries the server's
 * booking fields, the pick lists offered for that booking and Selected* slots for the user's
 * choices. Date and time text is stored as raw strings and turned into display strings only when a
 * derived getter is read, so nothing is parsed at deserialization time.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalneRia.Models
{
    /// <summary>
    /// Wrapper for the server's JSON, whose bookings array sits under the "Schedule" key.
    /// </summary>
    public class ScheduleRootObject
    {
        /// <summary>
        /// Newtonsoft matches names case-insensitively but not across spelling, so without this
        /// attribute the member name "schedules" would not match the "Schedule" key. If the key is
        /// absent the list stays null, not empty.
        /// </summary>
        [JsonProperty("Schedule")]
        public List<Schedule> schedules { get; set; }
    }

    /// <summary>
    /// One booking with its pilot, aircraft, instructors, purpose and cancellation. It also carries
    /// the pick lists used to choose them and many flags copied from the server.
    /// </summary>
    public class Schedule
    {

        /// <summary>
        /// The Selected* properties hold what the user picked on the phone. They have no JSON name,
        /// so they bind by member name, and each setter stores only when the reference changes.
        /// </summary>
        Resource selectedResource;
        public Resource SelectedResource
        {
            get
            {
                return selectedResource;
            }
            set
            {
                // No change notification is raised here, so this guard only skips a redundant
                // store; the getter returns the same thing either way.
                if (selectedResource != value)
                {
                    selectedResource = value;
                }
            }
        }

        Pilot selectedInstructor;
        public Pilot SelectedInstructor
        {
            get
            {
                return selectedInstructor;
            }
            set
            {
                if (selectedInstructor != value)
                {
                    selectedInstructor = value;
                }
            }
        }

        Pilot selectedInstructor2;
        public Pilot SelectedInstructor2
        {
            get
            {
                return selectedInstructor2;
            }
            set
            {
                if (selectedInstructor2 != value)
                {
                    selectedInstructor2 = value;
                }
            }
        }
        ScheduleFunction selectedScheduledFunction;
        public ScheduleFunction SelectedScheduledFunction
        {
            get
            {
                return selectedScheduledFunction;
            }
            set
            {
                if (selectedScheduledFunction != value)
                {
                    selectedScheduledFunction = value;
                }
            }
        }

        Cancellation selectedCancellation;
        public Cancellation SelectedCancellation
        {
            get
            {
                return selectedCancellation;
            }
            set
            {
                if (selectedCancellation != value)
                {
                    selectedCancellation = value;
                }
            }
        }


        /// <summary>
        /// The booking's own pilot and aircraft as sent by the server. This class never copies them
        /// into SelectedInstructor or SelectedResource, so filling the pickers from them is left to
        /// the caller.
        /// </summary>
        [JsonProperty("Pilot")]
        public Pilot Pilot { get; set; }

        [JsonProperty("Plane")]
        public Resource Plane { get; set; }

        /// <summary>
        /// The pick lists come with each booking rather than from a shared source, and any of them
        /// is null when its key is missing from the JSON.
        /// </summary>
        [JsonProperty("ResourceList")]
        public List<Resource> ResourceList { get; set; }

        [JsonProperty("PilotList")]
        public List<Pilot> PilotList { get; set; }

        [JsonProperty("ScheduleFunctionList")]
        public List<ScheduleFunction> ScheduleFunctionList { get; set; }

        [JsonProperty("CancellationList")]
        public List<Cancellation> CancellationList { get; set; }


        //---------------------  Schedule

        public Customer Customer;

        /// <summary>
        /// A public field, not a property, but Newtonsoft still binds and writes public fields, so
        /// a "Dispatch" key fills it.
        /// </summary>
        public Dispatch Dispatch;

        /// <summary>
        /// The identifiers are nullable, so a JSON null or a missing key leaves them null instead
        /// of failing the whole read.
        /// </summary>
        public long? ID { get; set; }
        public long? OriginalScheduleID { get; set; }
        public long? ScheduleID { get; set; }
        public int? ScheduleTypeID { get; set; }
        public int? ScheduledID { get; set; }

        string startDateTime;
        /// <summary>
        /// The setter takes any text without checking it. Bad text fails later, when StartDate or
        /// StartTime is read, which includes serializing this object.
        /// </summary>
        public string StartDateTime
        {
            get
            {
                return startDateTime;
            }
            set
            {

                startDateTime = value;
            }
        }
        /// <summary>
        /// The derived date and time properties below read their source on every call. Null gives
        /// an empty string; text that cannot be parsed throws.
        /// </summary>
        public string StartDate
        {
            get
            {
                // Convert.ToDateTime and ToShortDateString both use the current culture. The same
                // text can therefore parse differently, or fail, on devices with different
                // regional settings.
                if (startDateTime != null)
                    return Convert.ToDateTime(startDateTime).ToShortDateString();
                else
                    return "";
            }
        }

        /// <summary>
        /// Read-only, so the "StartTime" JSON value is written out but never read back in; the
        /// start is set only through StartDateTime.
        /// </summary>
        [JsonProperty("StartTime")]
        public string StartTime
        {
            get
            {
                if (startDateTime != null)
                    return Convert.ToDateTime(startDateTime).ToString("h:mmtt");
                else
                    return "";
            }
        }

        /// <summary>
        /// EndDateTime is an auto-property, so this field is never read or written.
        /// </summary>
        string endDateTime;
        /// <summary>
        /// Unlike the start pair, this has no explicit backing field. EndDate and EndTime read it
        /// through the property.
        /// </summary>
        public string EndDateTime
        {
            get;set;
        }
        public string EndDate
        {
            get
            {
                // The only check is for null. An empty string is not null, so it reaches
                // Convert.ToDateTime and throws instead of returning "".
                if (EndDateTime != null)
                    return Convert.ToDateTime(EndDateTime).ToShortDateString();
                else
                    return "";
            }

        }

        /// <summary>
        /// Read-only like StartTime, so the "EndTime" JSON value is ignored on read.
        /// </summary>
        [JsonProperty("EndTime")]
        public string EndTime
        {
            get
            {
                if (EndDateTime != null)
                    return Convert.ToDateTime(EndDateTime).ToString("h:mmtt");
                else
                    return "";
            }

        }

        /// <summary>
        /// The second start/end pair follows the same rules as the first but has no explicit JSON
        /// names.
        /// </summary>
        string startDateTime2;
        /// <summary>
        /// Without JsonProperty attributes, StartDate2 and StartTime2 are still written out under
        /// their member names because they are public getters. On read they are skipped because
        /// they have no setter.
        /// </summary>
        public string StartDateTime2
        {
            get
            {
                return startDateTime2;
            }
            set
            {

                startDateTime2 = value;
            }
        }
        public string StartDate2
        {
            get
            {
                if (startDateTime2 != null)
                    return Convert.ToDateTime(startDateTime2).ToShortDateString();
                else
                    return "";
            }
        }

        public string StartTime2
        {
            get
            {
                if (startDateTime2 != null)
                    return Convert.ToDateTime(startDateTime2).ToString("h:mmtt");
                else
                    return "";
            }
        }

        public string EndDateTime2 { get; set; }
        public string EndDate2
        {
            get
            {
                if (EndDateTime2 != null)
                    return Convert.ToDateTime(EndDateTime2).ToShortDateString();
                else
                    return "";
            }

        }


        public string EndTime2
        {
            get
            {
                // Same conversion as EndTime. A stored end of 17:00 gives "5:00PM".
                if (EndDateTime2 != null)
                    return Convert.ToDateTime(EndDateTime2).ToString("h:mmtt");
                else
                    return "";
            }

        }

        public int? ScheduleFunctionID { get; set; }
        public string ScheduleFunctionDescription { get; set; }
        public int? SchedulerID { get; set; }
        public int? Status { get; set; }
        public string CourseLessonTitle { get; set; }
        public string DivTagDisplay { get; set; }
        /// <summary>
        /// Duration and DurationFormated are plain nullable ints with no conversion between them.
        /// ActualDuration and EstDuration, by contrast, are decimals and can carry fractions.
        /// </summary>
        public int? Duration { get; set; }
        public int? DurationFormated { get; set; }
        public decimal? ActualDuration { get; set; }
        public string LastFlightDate { get; set; }
        public string Notes { get; set; }
        public string PilotNotes { get; set; }
        public string ScheduledDescriptor { get; set; }
        public string SchedulerDescriptor { get; set; }
        public int? ScheduledPartyID { get; set; }
        public int? OriginalScheduledPartyID { get; set; }
        public string ScheduledPartyIDList { get; set; }
        public int? SchedulerPartyID { get; set; }
        public int? CharterID { get; set; }
        public int? Ordinal { get; set; }
        /// <summary>
        /// These short? flags take JSON numbers as they come. The class attaches no meaning to
        /// particular values and does not convert them to bool.
        /// </summary>
        public short? Confirmed { get; set; }
        public string Dispatched { get; set; }
        public short? DeleteRecord { get; set; }
        public short? Deleted { get; set; }
        public string InsertDateTime { get; set; }
        public string UpdateDateTime { get; set; }
        public int? InsertPartyID { get; set; }
        public int? UpdatePartyID { get; set; }
        public decimal? EstDuration { get; set; }
        public string ForeignKey { get; set; }
        public string EditSequence { get; set; }
        public string ForeignKey2 { get; set; }
        public string EditSequence2 { get; set; }
        public short? CancellationID { get; set; }
        public short? EmailNotified { get; set; }
        public short? Locked { get; set; }
        public short? NotCurrent { get; set; }
        public long? DispatchID { get; set; }
        public string UpdateUserName { get; set; }
        /// <summary>
        /// A non-nullable bool. A JSON null here makes Newtonsoft throw and fails the whole
        /// booking, while a missing key just leaves false.
        /// </summary>
        public bool LinkedScheduleExists { get; set; }
        public int? LinkedScheduleID { get; set; }
        public short? LinkedScheduleTypeID { get; set; }
        public long? LinkedScheduledPartyID { get; set; }
        public long? LinkedScheduledPilotID { get; set; }
        public string LinkedScheduleDescriptor { get; set; }
        public short? LinkedScheduleCFI { get; set; }
        public string LinkedScheduleCFIExpDate { get; set; }
        public short? LinkedScheduleCFII { get; set; }
        public string LinkedScheduleCFIIExpDate { get; set; }
        public short? LinkedScheduleMEI { get; set; }
        public string LinkedScheduleMEIExpDate { get; set; }
        public short? LinkedScheduleValidateCFIExpDates { get; set; }
        public string LinkedScheduleStartDateTime { get; set; }
        public string LinkedScheduleEndDateTime { get; set; }
        public int? NextLinkedScheduleID { get; set; }
        public decimal? ScheduledHoursToStartDateTime { get; set; }
        public int? NextLinkedScheduleTypeID { get; set; }
        /// <summary>
        /// The Current* bools share that rule, so a null in any of them fails deserialization. The
        /// short? Current90Day and the fields after it accept null.
        /// </summary>
        public bool CurrentTransponder { get; set; }
        public bool CurrentPitotStatic { get; set; }
        public bool CurrentELT { get; set; }
        public bool CurrentELTBattery { get; set; }
        public bool CurrentPlaneAnnual { get; set; }
        public bool Current100Hour { get; set; }
        public bool Current50Hour { get; set; }
        public short? Current90Day { get; set; }
        public short? Current90Night { get; set; }
        public short? CurrentIFRApproaches { get; set; }
        public short? CurrentIFRHours { get; set; }
        public short? InstrumentRated { get; set; }
        public short? IFRCertified { get; set; }

        public int? PilotID { get; set; }
        public string PilotFirstName { get; set; }
        public string PilotName { get; set; }
        public short? PilotRatingID { get; set; }
        public string PilotRating { get; set; }
        public string PilotHomeNumber { get; set; }
        public string PilotWorkNumber { get; set; }
        public string PilotCellNumber { get; set; }
        public string CustomerHomeNumber { get; set; }
        public string CustomerWorkNumber { get; set; }
        public string CustomerMobileNumber { get; set; }
        public string CustomerName { get; set; }
        public string InstructorName { get; set; }
        public string InstructorNameFormatted { get; set; }
        public string PlaneDescriptor { get; set; }
        public string PlaneDescriptorFormatted { get; set; }
        public int? PlaneID { get; set; }
        public string PlaneNotes { get; set; }
        public string HistoryCount { get; set; }
        /// <summary>
        /// IsBusy has no JsonIgnore, so it is sent back to the server whenever a Schedule is
        /// serialized, along with the derived date strings.
        /// </summary>
        public bool IsBusy { get; set; }


        //-------------  Get User's Schedule

        public string WebUserID { get; set; }
    }

    /// <summary>
    /// Wrapper for the server's JSON, whose booking-purpose array sits under the "ScheduleFunction"
    /// key.
    /// </summary>
    public class ScheduleFunctionRootObject
    {
        /// <summary>
        /// Maps the "ScheduleFunction" key onto the lowercase list. The list is null if the key is
        /// missing.
        /// </summary>
        [JsonProperty("ScheduleFunction")]
        public List<ScheduleFunction> scheduleFunctions { get; set; }
    }

    /// <summary>
    /// A booking purpose with its limits and rate. ID, CompanyID and Rate are not nullable, so a
    /// JSON null in any of them makes deserialization fail.
    /// </summary>
    public class ScheduleFunction
    {
        /// <summary>
        /// ID is a non-nullable long here, while Schedule.ScheduleFunctionID and
        /// SelectedScheduledFunction hold their own copies. Nothing in these classes keeps the two
        /// in step.
        /// </summary>
        public long ID { get; set; }
        public int CompanyID { get; set; }
        public string Description { get; set; }
        public string DescriptionFull { get; set; }
        public string ColorCode { get; set; }
        public string ColorDescription { get; set; }
        public short? MaxScheduleDuration { get; set; }
        public short? MinScheduleDuration { get; set; }
        public short? UsersCanSchedule { get; set; }
        public short? InstructorsCanSchedule { get; set; }
        public short? Active { get; set; }
        public short? PilotIsDefault { get; set; }
        /// <summary>
        /// Unlike the short? limits around it, ScheduleBuffer is a nullable long. All of these
        /// limits stay null when the server sends none.
        /// </summary>
        public long? ScheduleBuffer { get; set; }
        public short? SchedulePriority { get; set; }
        public short? ScheduleIntervalControlsApptInterval { get; set; }
        public int? DefaultOrderItemTypeID { get; set; }
        /// <summary>
        /// Decimal keeps the JSON number's decimal digits exactly, so a rate of 125.50 reads back
        /// as 125.50 without binary rounding.
        /// </summary>
        public decimal Rate { get; set; }
    }
 }
