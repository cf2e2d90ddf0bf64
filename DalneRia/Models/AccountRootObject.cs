/*
 * Binds a top-level "Account" JSON array to a list of Account objects.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class AccountRootObject
    {
        [JsonProperty("Account")]
        public List<Account> accounts { get; set; }
    }
}
