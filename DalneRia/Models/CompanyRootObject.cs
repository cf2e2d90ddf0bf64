/*
 * Binds a top-level "Company" JSON array to a list of Company objects.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class CompanyRootObject
    {
        [JsonProperty("Company")]
        public List<Company> companys { get; set; }
    }
}
