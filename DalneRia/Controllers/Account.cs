/*
 * Builds the path "api/account/{partyId}/{webId}", passes it to DataService.getData and returns
 * the untyped result, throwing any exception on to the caller.
 */
using System;
using System.Threading.Tasks;
using DalneRia.Models;
using DalneRia.Classes;

namespace DalneRia.Controllers
{
    public class Account
    {
        DataService ds = new DataService();

        public static async Task<object> GetAccountAccountItems(string partyId, string webId)
        {
            try
            {
                return await DataService.getData("api/account/" + partyId + "/" + webId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

    }
}
