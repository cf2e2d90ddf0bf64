/*
 * Maps user records from JSON, with UserRootObject taking the list under the "User" key. Each User
 * holds string values exactly as received, including Login and Password, with no checks or
 * transformation.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalneRia.Models
{
    public class UserRootObject
    {
        [JsonProperty("User")]
        public List<User> user { get; set; }
    }


    public class User
    {
        [JsonProperty("ID")]
        public string ID { get; set; }

        [JsonProperty("PartyID")]
        public string PartyID { get; set; }
        [JsonProperty("Login")]
        public string Login { get; set; }
        [JsonProperty("Password")]
        public string Password { get; set; }
        [JsonProperty("EmailAddress")]
        public string EmailAddress { get; set; }
    }

}
