/*
 * TempRootObject reads the "Pilot" key into a list of Pilot, while Temp separately maps ID,
 * LastName and FirstName as plain strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalneRia.Models
{
    public class TempRootObject
    {
        [JsonProperty("Pilot")]
        public List<Pilot> pilot { get; set; }
    }

    public class Temp
    {
        [JsonProperty("ID")]
        public string ID { get; set; }

        [JsonProperty("LastName")]
        public string LastName { get; set; }

        [JsonProperty("FirstName")]
        public string FirstName { get; set; }
    }
}
