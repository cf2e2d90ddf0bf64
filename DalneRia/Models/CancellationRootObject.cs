/*
 * Binds a top-level "Cancellation" JSON array to a list of Cancellation objects.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class CancellationRootObject
    {
        [JsonProperty("Cancellation")]
        public List<Cancellation> cancellations { get; set; }
    }
}
