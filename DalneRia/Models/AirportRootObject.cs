/*
 * Three wrappers read the same Airport list from different top-level JSON keys: "Table",
 * "FromAirport" and "ToAirport". Which wrapper to use depends on which key a response carries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class AirportRootObject
    {
        [JsonProperty("Table")]
        public List<Airport> airports { get; set; }
    }

    /// <summary>
    /// Used when the list arrives under "FromAirport" rather than "Table".
    /// </summary>
    public class FromAirportRootObject
    {
        [JsonProperty("FromAirport")]
        public List<Airport> airports { get; set; }
    }

    public class ToAirportRootObject
    {
        [JsonProperty("ToAirport")]
        public List<Airport> airports { get; set; }
    }
}
