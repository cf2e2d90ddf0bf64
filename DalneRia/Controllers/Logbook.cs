/*
 * Wraps the logbook routes for a pilot's full list and for single entries, passing each path to
 * DataService. Reads return parsed JSON, while save and delete return the server's response text
 * typed as Object.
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
    public class Logbook
    {
        DataService ds = new DataService();

        /// <summary>
        /// The extra "all" segment keeps this route apart from GetLogbook's id/webId form.
        /// </summary>
        public static async Task<Object> GetLogbookAll(int pilotId, string webId)
        {
            try
            {
                return await DataService.getData("api/logbook/all/" + pilotId.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        public static async Task<Object> GetLogbook(int id, string webId)
        {
            try
            {
                return await DataService.getData("api/logbook/" + id.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Returns Task&lt;Object&gt;, but the value it carries is the response string from
        /// postData. The model is sent as UTF-8 JSON after being echoed to the console.
        /// </summary>
        public static async Task<Object> SaveLogbook(Models.Logbook logbook)
        {
            try
            {
                string json = JsonConvert.SerializeObject(logbook);
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                Console.WriteLine(json);
                return await DataService.postData("api/logbook", content);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Sends an HTTP DELETE through the single-argument postData overload.
        /// </summary>
        public static async Task<Object> DeleteLogbook(long id, string webId)
        {
            try
            {
                return await DataService.postData("api/logbook/" + id.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }
    }
}
