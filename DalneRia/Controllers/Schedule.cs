/*
 * Wraps the schedule and party routes, turning arguments into relative paths for DataService.
 * Reads return parsed JSON and save returns the response text. Both delete methods go out as HTTP
 * DELETE through the single-argument postData overload.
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
    /// <summary>
    /// Schedule and party routes. String ids are put into the path unescaped; the cancellation
    /// comment is escaped.
    /// </summary>
    public class Schedule
    {
        DataService ds = new DataService();

        public static async Task<Object> GetPartys(string partyId, string webId)
        {
            try
            {
                return await DataService.getData("api/schedule/party/" + partyId + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }

        }

        /// <summary>
        /// Shares the party prefix with GetPartys; the extra locationId segment in front gives
        /// three segments instead of two.
        /// </summary>
        public static async Task<Object> GetPartysByLocationID(string locationId, string partyId, string webId)
        {
            try
            {
                return await DataService.getData("api/schedule/party/" + locationId + "/" + partyId + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }

        }

        /// <summary>
        /// Uses the plural "schedules" prefix. SyncCalendar reads this list to rebuild the device
        /// calendar.
        /// </summary>
        public static async Task<Object> GetSchedules(string partyId, string webId)
        {
            try
            {
                return await DataService.getData("api/schedules/" + partyId + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        public static async Task<Object> GetSchedule(string Id, string webId)
        {
            try
            {
                return await DataService.getData("api/schedule/" + Id + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Serializes to UTF-8 JSON, writes it to the console and POSTs it. A non-2xx status throws
        /// DataService's save message.
        /// </summary>
        public static async Task<string> SaveSchedule(Models.Schedule schedule)
        {
            try
            {
                string json = JsonConvert.SerializeObject(schedule);
                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                Console.WriteLine(json);
                return await DataService.postData("api/schedule", content);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// offBlock is written as "True" or "False" by bool.ToString. The route has two fewer
        /// segments than DeleteSchedule2, which inserts cancellationId and comments before webId.
        /// </summary>
        public static async Task<string> DeleteSchedule(long Id, bool offBlock, string webId)
        {
            try
            {
                return await DataService.postData("api/schedule/" + Id.ToString() + "/" + offBlock.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// comments goes into the path escaped, between cancellationId and webId, so a '/', '?' or
        /// '%' in it stays part of that one segment.
        /// </summary>
        public static async Task<string> DeleteSchedule2(long Id, bool offBlock, long cancellationId, string comments, string webId)
        {
            try
            {
                // A null comment becomes empty, which leaves an empty segment. For example, Id 5,
                // offBlock false, cancellationId 2 and null comments give
                // "api/schedule/5/False/2//" followed by webId. A comment of "late / wx" becomes
                // "late%20%2F%20wx".
                comments = Uri.EscapeDataString(comments ?? "");
                // Logs the exact path that the next line sends.
                Console.WriteLine("api/schedule/" + Id.ToString() + "/" + offBlock.ToString() + "/" + cancellationId.ToString() + "/" + comments + "/" + webId);
                return await DataService.postData("api/schedule/" + Id.ToString() + "/" + offBlock.ToString() + "/" + cancellationId.ToString() + "/" + comments + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }
    }
}
