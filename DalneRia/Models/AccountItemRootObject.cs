/*
 * Lets Newtonsoft.Json bind a top-level "AccountItem" array to a list of AccountItem.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalneRia.Models
{
    public class AccountItemRootObject
    {
        [JsonProperty("AccountItem")]
        public List<AccountItem> accountItems { get; set; }
    }
}
