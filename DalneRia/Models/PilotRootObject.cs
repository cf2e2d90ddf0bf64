/*
 * Models for Newtonsoft.Json deserialization: PartyLog maps one log record field by field, while
 * PilotRootObject and InstructorRootObject each wrap a top-level JSON array ("Pilot" or
 * "Instructor") into a List<Pilot>.
 */
using System;
using System.Collections.Generic;

namespace DalneRia.Models
{
    using Newtonsoft.Json;

    public class PartyLog
    {
        [JsonProperty("ID")]
        public int ID { get; set; }
        [JsonProperty("PartyID")]
        public int PartyID { get; set; }
        [JsonProperty("CompanyID")]
        public int CompanyID { get; set; }
        [JsonProperty("LogEntry")]
        public string LogEntry { get; set; }

        /// <summary>
        /// Holds the raw text exactly as set, whether by JSON or by code; the getter parses it with
        /// Convert.ToDateTime on every read and reformats it as two-digit month, day and year, so a
        /// null value comes back as the DateTime.MinValue date.
        /// </summary>
        private string m_strLogEntryDate;
        [JsonProperty("LogEntryDate")]
        public string LogEntryDate
        {
            get
            {
                return Convert.ToDateTime(m_strLogEntryDate).ToString("MM/dd/yy");
            }
            set
            {
                m_strLogEntryDate = value;
            }
        }
        [JsonProperty("InstructorName")]
        public string InstructorName { get; set; }
        [JsonProperty("InsertDateTime")]
        public string InsertDateTime { get; set; }
        [JsonProperty("UpdateDateTime")]
        public string UpdateDateTime { get; set; }
        [JsonProperty("InsertPartyID")]
        public int InsertPartyID { get; set; }
        [JsonProperty("UpdatePartyID")]
        public int UpdatePartyID { get; set; }
        [JsonProperty("WebUserID")]
        public string WebUserID { get; set; }
    }

    public class PilotRootObject
    {
        [JsonProperty("Pilot")]
        public List<Pilot> pilots
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Shares the pilots property name and Pilot element type with PilotRootObject, so both
    /// payloads are read the same way after deserializing.
    /// </summary>
    public class InstructorRootObject
    {
        [JsonProperty("Instructor")]
        public List<Pilot> pilots
        {
            get;
            set;
        }
    }
}
