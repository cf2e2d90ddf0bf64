/*
 * Binds a top-level "Table" JSON array to a list of Activity objects.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class ActivityRootObject
    {
        [JsonProperty("Table")]
        public List<Activity> activitys { get; set; }
    }
}
