/*
 * Maps entries under the "MessageParty" JSON key, each linking a message ID to a party ID, with
 * the insert time kept as raw text.
 */
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class MessagePartyRootObject
    {
        [Newtonsoft.Json.JsonProperty("MessageParty")]
        public List<MessageParty> messagepartys { set; get; }
    }
    public class MessageParty
    {
        public long? ID { get; set; }
        public long? MessageID { get; set; }
        public long? PartyID { get; set; }
        public string InsertDateTime { get; set; }
        public string WebUserID { get; set; }
    }
}
