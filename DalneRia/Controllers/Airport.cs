/*
 * Builds relative API paths for airport search and single-airport lookup, then awaits
 * DataService.getData on each and returns its result as object. Both methods are static, so
 * callers need no instance.
 */
using System;
using System.Threading.Tasks;
using DalneRia.Models;
using DalneRia.Classes;

namespace DalneRia.Controllers
{
    /// <summary>
    /// Airport lookups. The search text and the ID go into the URL path, followed by webId.
    /// </summary>
    public class Airport
    {
        DataService ds = new DataService();

        public static async Task<object> GetAirportsBySearchString(string searchString, string webId)
        {
            try
            {
                // Escaping keeps a '/' or space in the search text from splitting the path. An
                // empty search gives "search//" before webId.
                return await DataService.getData("api/airport/search/" + Uri.EscapeDataString(searchString) + "/" + webId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static async Task<object> GetAirport(int id, string webId)
        {
            try
            {
                return await DataService.getData("api/airport/" + id.ToString() + "/" + webId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

    }
}
