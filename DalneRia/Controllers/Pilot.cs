/*
 * Searches, loads and saves pilot records through DataService. Search and reads return parsed
 * JSON, and SavePilot returns the server's response text typed as Object.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Net.Mail;
using System.Net.Http;
using DalneRia.Classes;

namespace DalneRia.Controllers
{
    public class Pilot
    {
        DataService ds = new DataService();

        /// <summary>
        /// searchString becomes one escaped path segment, so spaces, '/' or '?' in it stay part of
        /// the search.
        /// </summary>
        public static async Task<Object> GetPilotsBySearchString(string searchString, string webId)
        {
            try
            {
                // Uri.EscapeDataString throws ArgumentNullException for a null searchString, which
                // is rethrown to the caller. An empty string leaves an empty segment. A search of
                // "Smith, J" becomes "Smith%2C%20J".
                return await DataService.getData("api/pilot/search/" + Uri.EscapeDataString(searchString) + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        public static async Task<Object> GetPilot(int id, string webId)
        {
            try
            {
                return await DataService.getData("api/pilot/" + id.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Same id/webId shape as GetPilot, with a "customviews" segment in front.
        /// </summary>
        public static async Task<Object> GetCustomViews(int id, string webId)
        {
            try
            {
                return await DataService.getData("api/pilot/customviews/" + id.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Serializes to UTF-8 JSON, echoes it to the console and POSTs to the pilot route.
        /// </summary>
        public static async Task<Object> SavePilot(Models.Pilot pilot)
        {
            try
            {
                string json = JsonConvert.SerializeObject(pilot);
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                Console.WriteLine(json);
                return await DataService.postData("api/pilot", content);
            }
            catch (Exception x)
            {
                throw x;
            }
        }
    }
}
