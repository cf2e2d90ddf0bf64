/*
 * Maps pilot records from JSON through Json.NET attributes, one string property per key, with no
 * parsing, checks or derived values in the class.
 */
using Newtonsoft.Json;

namespace DalneRia.Models
{
    public class PilotList
    {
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
    }
}
