/*
 * Wraps three reads of company data: each method builds a slash-separated path from its arguments,
 * passes it to DataService.getData and returns the untyped result, with failures reaching the
 * caller.
 */
using System;
using System.Threading.Tasks;
using DalneRia.Models;
using DalneRia.Classes;

namespace DalneRia.Controllers
{
    public class Company
    {
        DataService ds = new DataService();

        public static async Task<object> GetByUserID(int userId, string webId)
        {
            try
            {                
                return await DataService.getData("api/company/user/" + userId.ToString() + "/" + webId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static async Task<object> GetLocations(string webId)
        {
            try
            {
                return await DataService.getData("api/company/location/" + webId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// The path carries companyId, then partyId, then webId; for companyId 5, partyId 12 and
        /// webId "w" it is "api/company/5/12/w".
        /// </summary>
        public static async Task<object> GetHomePage(int companyId, int partyId, string webId)
        {
            try
            {
                return await DataService.getData("api/company/" + companyId.ToString() + "/" + partyId.ToString() + "/" + webId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
