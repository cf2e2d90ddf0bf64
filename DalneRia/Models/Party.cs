using Newtonsoft.Json;
using System.Collections.Generic;


namespace DalneRia.Models
{
    public class PartyRootObject
    {
        [Newtonsoft.Json.JsonProperty("Party")]
        public List<Party> party { set; get; }
    }

    /// summary: pulls in party and converts JSON to class
    public class Party
    {
        /// <summary>
        /// IDs are strings here, while other models use numeric IDs.
        /// </summary>
        [JsonProperty("ID")]
        public string ID { get; set; }
        [JsonProperty("CompanyID")]
        public string CompanyID { get; set; }
    }
    /// <summary>
    /// This also contains a partylog
    /// </summary>
    public class PartyLogRootObject
    {
        /// <summary>
        /// Maps the JSON array named "PartyLog".
        /// </summary>
        [JsonProperty("PartyLog")]
        public List<PartyLog> partyLogs { set; get; }
    }
}
