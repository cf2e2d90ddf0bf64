/*
 * Wraps DispatchHeader lists for JSON deserialization, accepting either a "DispatchHeader" key or
 * a "Table" key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalneRia.Models
{
    public class DispatchHeaderRootObject
    {
        [JsonProperty("DispatchHeader")]
        public List<DispatchHeader> dispatchHeaders { get; set; }
    }

    public class DispatchHeaderRootObjectList
    {
        [JsonProperty("Table")]
        public List<DispatchHeader> dispatchHeaders { get; set; }
    }
}
