/*
 * Maps the list under the "MessageList" JSON key into Message items; their flags are non-nullable
 * bools, so missing flags read as false.
 */
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class MessageRootObject
    {
        [Newtonsoft.Json.JsonProperty("MessageList")]
        public List<Message> messages { set; get; }
    }
    public class Message
    {
        public long? ID { get; set; }
        public string Description { get; set; }
        public bool Notification { get; set; }
        public bool AgreeToTerm { get; set; }
        public bool Active { get; set; }
        public bool IsBusy { get; set; }
    }
}
