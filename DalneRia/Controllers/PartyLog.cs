/*
 * Reads, saves and deletes party log records through DataService. The read returns parsed JSON;
 * the writes return response text.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Mail;
using System.Net.Http;
using DalneRia.Classes;

namespace DalneRia.Controllers
{
    public class PartyLog
    {
        DataService ds = new DataService();

        public static async Task<Object> GetPartyLog(int id, string webId)
        {
            try
            {
                return await DataService.getData("api/partylog/" + id.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Posts the model as UTF-8 JSON after echoing it to the console. A non-2xx status throws
        /// DataService's save message.
        /// </summary>
        public static async Task<string> SavePartyLog(Models.PartyLog partyLog)
        {
            try
            {
                string json = JsonConvert.SerializeObject(partyLog);
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                Console.WriteLine(json);
                return await DataService.postData("api/partylog", content);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Unlike the other delete routes, this path carries an explicit "delete" segment as well
        /// as going out as an HTTP DELETE.
        /// </summary>
        public static async Task<string> DeletePartyLog(long Id, string webId)
        {
            try
            {
                return await DataService.postData("api/partylog/delete/" + Id.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }
    }
}
