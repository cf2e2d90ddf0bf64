/*
 * Two wrappers read lists of Dispatch from different top-level JSON keys: "Dispatch" for
 * DispatchRootObject and "Table" for DispatchRootObjectList. The right one is chosen by the
 * response's root key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class DispatchRootObject
    {
        [JsonProperty("Dispatch")]
        public List<Dispatch> dispatches { get; set; }
    }

    public class DispatchRootObjectList
    {
        [JsonProperty("Table")]
        public List<Dispatch> dispatches { get; set; }
    }
}
