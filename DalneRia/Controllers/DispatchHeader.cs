/*
 * Wraps the dispatchcharter routes. Each method builds a relative path from its arguments and
 * hands it to DataService. Reads return the parsed JSON, while save and delete return the response
 * text. String ids are inserted into the path unescaped.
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
    class DispatchHeader
    {
        DataService ds = new DataService();

        public static async Task<Object> GetDispatch(string Id, string webId)
        {
            try
            {
                return await DataService.getData("api/dispatchcharter/" + Id + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Shares the GetDispatch route but sends -1 as the first segment and Id as the second, so
        /// the path has three segments after the prefix instead of two.
        /// </summary>
        public static async Task<Object> GetDispatchFromSchedule(string Id, string webId)
        {
            try
            {
                return await DataService.getData("api/dispatchcharter/-1/" + Id + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        public static async Task<Object> GetDispatches(string webId)
        {
            try
            {
                return await DataService.getData("api/dispatchcharter/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Serializes the model to UTF-8 JSON, echoes it to the console and POSTs it. A non-2xx
        /// reply surfaces as DataService's save exception.
        /// </summary>
        public static async Task<string> Save(Models.DispatchHeader dispatchHeader)
        {
            try
            {
                string json = JsonConvert.SerializeObject(dispatchHeader);
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                Console.WriteLine(json);
                return await DataService.postData("api/dispatchcharter", content);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Goes through the postData overload that issues an HTTP DELETE. The ids are formatted
        /// into the path with ToString.
        /// </summary>
        public static async Task<string> DeleteDispatch(long Id, long companyId, string webId)
        {
            try
            {
                return await DataService.postData("api/dispatchcharter/" + Id.ToString() + "/" + companyId.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }
    }
}
