/*
 * Builds relative API paths for customer search and single-customer lookup, then returns whatever
 * DataService.getData yields, as object. The catch blocks only rethrow, so any failure reaches the
 * caller.
 */
using System;
using System.Threading.Tasks;
using DalneRia.Models;
using DalneRia.Classes;

namespace DalneRia.Controllers
{
    /// <summary>
    /// Customer lookups. The search text or the ID goes into the path before webId.
    /// </summary>
    public class Customer
    {
        DataService ds = new DataService();

        public static async Task<object> GetCustomersBySearchString(string searchString, string webId)
        {
            try
            {
                // Escaping stops a '/' or space in the search text from adding path segments:
                // "a/b" becomes "a%2Fb".
                return await DataService.getData("api/customer/search/" + Uri.EscapeDataString(searchString) + "/" + webId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static async Task<object> GetCustomer(int id, string webId)
        {
            try
            {
                return await DataService.getData("api/customer/" + id.ToString() + "/" + webId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
