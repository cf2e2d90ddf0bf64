/*
 * Reads, saves and deletes dispatch records through DataService. Reads pass a path built from ids
 * and the web id to getData, while saving and deleting go through postData. Each method returns
 * the service's result and lets any exception reach its caller.
 */
using System;
using System.Threading.Tasks;
using System.Text;
using DalneRia.Models;
using DalneRia.Classes;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;



namespace DalneRia.Controllers
{
    public class Dispatch
    {
        DataService ds = new DataService();

        public static async Task<object> GetDispatch(string Id, string webId)
        {
            try
            {
                //Id 0 here means just call the dispatch object without an id
                return await DataService.getData("api/dispatch/" + Id + "/" + webId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static async Task<object> GetDispatchFromSchedule(string Id, string webId)
        {
            try
            {
                //Id 0 here means just call the dispatch object and use the schedule Id
                return await DataService.getData("api/dispatch/0/" + Id + "/" + webId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static async Task<object> GetDispatches(string webId)
        {
            try
            {
                return await DataService.getData("api/dispatch/" + webId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Serializes the dispatch with Json.NET into a UTF-8 application/json body, writes that
        /// JSON to the console, then posts it to "api/dispatch" and returns postData's string
        /// result.
        /// </summary>
        public static async Task<string> Save(Models.Dispatch dispatch)
        {
            try
            {
                var json = JsonConvert.SerializeObject(dispatch);
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                System.Console.WriteLine(json);
                return await DataService.postData("api/dispatch", content);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Deletion goes through postData with no body, and the ids travel in the path: Id 7,
        /// companyId 3 and webId "w" give "api/dispatch/7/3/w".
        /// </summary>
        public static async Task<string> DeleteDispatch(long Id, long companyId, string webId)
        {
            try
            {
                return await DataService.postData("api/dispatch/" + Id.ToString() + "/" + companyId.ToString() + "/" + webId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
