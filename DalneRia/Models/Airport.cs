/*
 * Holds an airport's ID, identifier and name. Each property is mapped to the JSON key of the same
 * name.
 */
using Newtonsoft.Json;

namespace DalneRia.Models
{
    public class Airport
    {
        [JsonProperty("ID")]
        public string ID { get; set; }
        [JsonProperty("Identifier")]
        public string Identifier { get; set; }
        [JsonProperty("Name")]
        public string Name { get; set; }
    }
}
