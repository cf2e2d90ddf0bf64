/*
 * Wraps the message routes through DataService: listing, single reads, the read-all route for a
 * party, and saving. The list and read-all calls are GETs; only Save posts a body.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Net.Http;
using DalneRia.Classes;

namespace DalneRia.Controllers
{
    public class Message
    {
        DataService ds = new DataService();

        /// <summary>
        /// ntfn is written with bool.ToString, so its path segment is "True" or "False".
        /// </summary>
        public static async Task<Object> GetMessages(bool ntfn, string webId)
        {
            try
            {
                return await DataService.getData("api/messages/" + ntfn.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        public static async Task<Object> GetMessage(int id, string webId)
        {
            try
            {
                return await DataService.getData("api/message/" + id.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Uses a GET request even though it sits beside the write calls. partyId is inserted
        /// unescaped.
        /// </summary>
        public static async Task<Object> ReadAllMessages(string partyId, string webId)
        {
            try
            {
                return await DataService.getData("api/messages/readall/" + partyId + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Serializes the MessageParty to UTF-8 JSON, writes it to the console and POSTs it to the
        /// single-message route.
        /// </summary>
        public static async Task<string> Save(Models.MessageParty messageParty)
        {
            try
            {
                string json = JsonConvert.SerializeObject(messageParty);
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                Console.WriteLine(json);
                return await DataService.postData("api/message", content);
            }
            catch (Exception x)
            {
                throw x;
            }
        }
    }
}
