/*
 * Reads a party's rates through DataService and returns the parsed JSON. The route sits under the
 * resource prefix, not an order one.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Net.Mail;
using System.Net.Http;
using DalneRia.Models;
using DalneRia.Classes;

namespace DalneRia.Controllers
{
    public class OrderItemType
    {
        public static async Task<Object> GetPartyRates(int partyId, string webId)
        {
            try
            {
                return await DataService.getData("api/resource/rates/" + partyId.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }
    }
}
