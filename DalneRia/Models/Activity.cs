/*
 * Holds one schedule entry (start and end, aircraft, instructor, pilot) as read from JSON. The
 * start and end are kept as raw strings in two backing fields. Each is exposed through three
 * properties: the full raw value, a short date and a short time. All three setters for a given
 * time write the same field, so whichever is set last wins. Display properties parse those strings
 * on every read with Convert.ToDateTime under the current culture. A null start or end reads as
 * "".
 */
using System;

namespace DalneRia.Models
{
    public class Activity
    {
        public long? ID { get; set; }
        public long? OriginalScheduleID { get; set; }
        public long? ScheduleTypeID { get; set; }

        private string startDateTime;
        /// <summary>
        /// The raw value is returned as stored. Only a null is turned into "".
        /// </summary>
        public string StartDateTime
        {
            get {
                if (startDateTime != null)
                {
                    return startDateTime;
                }
                else
                {
                    return "";
                }
            }
            set { startDateTime = value; }
        }
        /// <summary>
        /// Setting StartDate stores the given string as the whole start value and replaces any time
        /// held before. The same holds for StartTime and the End properties.
        /// </summary>
        public string StartDate
        {
            get
            {
                if (startDateTime != null)
                {
                    return Convert.ToDateTime(startDateTime).ToShortDateString();
                }
                else
                {
                    return "";
                }
            }
            set { startDateTime = value; }
        }
        public string StartTime
        {
            get
            {
                if (startDateTime != null)
                {
                    return Convert.ToDateTime(startDateTime).ToShortTimeString();
                }
                else
                {
                    return "";
                }
            }
            set { startDateTime = value; }
        }

        private string endDateTime;
        public string EndDateTime
        {
            get
            {
                if (endDateTime != null)
                {
                    return endDateTime;
                }
                else
                {
                    return "";
                }
            }
            set { endDateTime = value; }
        }

        /// <summary>
        /// Only the start is checked for null. If the end is null, Convert.ToDateTime returns
        /// DateTime.MinValue, so the range ends in "12:00 AM". Example: a start of 9:30 in the
        /// evening and an end of 11:00 give "... 9:30 PM - 11:00 PM", where the date appears only
        /// once, in M/d/yy form.
        /// </summary>
        public string ListDisplayDateTime
        {
            get
            {
                if (startDateTime != null)
                {
                    return Convert.ToDateTime(startDateTime).ToString("M/d/yy h:mm tt") + " - " +Convert.ToDateTime(endDateTime).ToString("h:mm tt");
                }
                else
                {
                    return "";
                }
            }
        }
        public string EndDate
        {
            get
            {
                if (endDateTime != null)
                {
                    return Convert.ToDateTime(endDateTime).ToShortDateString();
                }
                else
                {
                    return "";
                }
            }
            set { endDateTime = value; }
        }
        public string EndTime
        {
            get
            {
                if (endDateTime != null)
                {
                    return Convert.ToDateTime(endDateTime).ToShortTimeString();
                }
                else
                {
                    return "";
                }
            }
            set { endDateTime = value; }
        }
        public int? InstructorID { get; set; }
        public int? PlaneID { get; set; }
        public int Duration { get; set; }
        /// <summary>
        /// Uses integer division and always says "hours": Duration 90 gives "1 hours", 30 gives "0
        /// hours", and 0 gives "".
        /// </summary>
        public string DurationString
        {
            get
            {
                if (Duration != 0)
                {
                    return (Duration / 60).ToString() + " hours" ;
                }
                else
                {
                    return "";
                }
            }
        }
        public decimal? ActualDuration { get; set; }
        public string TailNumber { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// Joins the three parts with single spaces. A null part becomes empty, so a missing Make
        /// leaves two spaces between TailNumber and Model.
        /// </summary>
        public string PlaneDescription { 
            get{
                return TailNumber + " " + Make + " " + Model;
            }}
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PilotName { get; set; }
        public string InstructorName { get; set; }
        public string InstructorFirstName { get; set; }
        public string InstructorLastName { get; set; }

        private string scheduleFunctionDescription;
        /// <summary>
        /// Only the exact text "SP Place Holder" is hidden as "". Every other value, null included,
        /// is returned unchanged.
        /// </summary>
        public string ScheduleFunctionDescription {
            get
            {
                if (scheduleFunctionDescription == "SP Place Holder")
                {
                    return "";
                }
                else
                {
                    return scheduleFunctionDescription;
                }
            }
            set { scheduleFunctionDescription = value; }
        
        }
        public long? ScheduleID { get; set; }
        public long? DispatchID { get; set; }
        public short Ordinal { get; set; }
        public short Confirmed { get; set; }
        public short Deleted { get; set; }
        public string Description { get; set; }
        public string InsertDate { get; set; }
        public string CancelledDate { get; set; }
        public string DisplayName { get; set; }
        public int? PartyID { get; set; }
        public int? UpdatePartyID { get; set; }
        public string Login { get; set; }
        public string Notes { get; set; }
        public int GMTAdjustment { get; set; }
        public short IsInstructor { get; set; }
        public string ClientDescriptor { get; set; }
        public string ResourceDescriptor { get; set; }
        public string InstructorDescriptor { get; set; }

        private string duration;
        private string durationString;

        public string ListIconAircraft { get; set; }
        public string ListIconInstructor { get; set; }
    }
}
