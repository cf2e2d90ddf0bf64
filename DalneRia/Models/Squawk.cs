/*
 * Maps squawk records from JSON, with SquawkRootObject taking the list under the "Squawk" key.
 * Most fields are stored as raw strings. SquawkDate is reformatted on read, while ClosedDate is
 * passed through unchanged.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalneRia.Models
{
    public class SquawkRootObject
    {
        [JsonProperty("Squawk")]
        public List<Squawk> squawks { get; set; }
    }

    public class Squawk
    {
        [JsonProperty("ID")]
        public string ID { get; set; }

        [JsonProperty("PlaneID")]
        public string PlaneID { get; set; }

        [JsonProperty("SquawkTypeID")]
        public string SquawkTypeID { get; set; }

        [JsonProperty("SquawkDescription")]
        public string SquawkDescription { get; set; }

        [JsonProperty("PilotName")]
        public string PilotName { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("SquawkTypeDescription")]
        public string SquawkTypeDescription { get; set; }

        string squawkDate;
        [JsonProperty("SquawkDate")]
        public string SquawkDate
        {
            get
            {
                // Null gives an empty string. Any other value is parsed and formatted as a short
                // date in the current culture, and text that does not parse throws FormatException
                // on read.
                if (squawkDate != null)
                    return Convert.ToDateTime(squawkDate).ToShortDateString();
                else
                    return "";
            }
            set
            {
                squawkDate = value;
            }
        }


        /// <summary>
        /// Unlike SquawkDate, this is returned exactly as received, with no parsing.
        /// </summary>
        [JsonProperty("ClosedDate")]
        public string ClosedDate { get; set; }

        /// <summary>
        /// Non-nullable, so a missing key leaves 0, and Json.NET fails when the JSON holds null
        /// here.
        /// </summary>
        [JsonProperty("Closed")]
        public int Closed { get; set; }

        [JsonProperty("ClosedDescription")]
        public string ClosedDescription { get; set; }

        [JsonProperty("Resolution")]
        public string Resolution { get; set; }
    }
}
