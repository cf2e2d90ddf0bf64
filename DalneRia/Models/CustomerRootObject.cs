/*
 * Two wrappers read Customer lists from different top-level JSON keys: "Customer" for
 * CustomerRootObject and "Table" for CustomerRootObjectList.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class CustomerRootObject
    {
        [JsonProperty("Customer")]
        public List<Customer> customers { get; set; }
    }

    public class CustomerRootObjectList
    {
        [JsonProperty("Table")]
        public List<Customer> customers { get; set; }
    }
}
