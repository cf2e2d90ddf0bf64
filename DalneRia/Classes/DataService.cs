/*
 * Sends the app's REST calls. Each method builds a new HttpClient on BaseAddress, issues one
 * request on a relative path, and returns either the parsed JSON or the raw response text. The
 * controller classes build the route strings and call these static methods, so every request goes
 * to the same base. Errors raised here are plain Exceptions with fixed messages, and failures from
 * HttpClient itself pass through to the caller.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DalneRia.Classes
{
    public class DataService
    {
        /// <summary>
        /// The REST base address: the DALNERIA_API setting, else the production server.
        /// </summary>
        static Uri BaseAddress => new Uri(Environment.GetEnvironmentVariable("DALNERIA_API") ?? "https://www.app-host.example/mobileapi/");

        /// <summary>
        /// Parses the reply body with JsonConvert.DeserializeObject into a JSON.NET value and
        /// returns it as Object. The status code is not inspected, so the body of a failed request
        /// is parsed the same way.
        /// </summary>
        public static async Task<Object> getData(string queryString)
        {
            try
            {
                // Relative paths are resolved by URI rules. The default base ends in '/', so
                // "api/x" is appended after its last segment. A DALNERIA_API value without a
                // trailing slash would have its last segment replaced instead.
                var httpClient = new HttpClient { BaseAddress = BaseAddress };

                var response = await httpClient.GetAsync(queryString);

                Object deserializedResult = null;

                if (response != null)
                {
                    string content = response.Content.ReadAsStringAsync().Result;

                    // A body containing the no-row text is turned into an Exception with the
                    // message "TimedOut". Callers such as SyncCalendar show that message as their
                    // alert text.
                    if (content.Contains("There is no row at position 0."))
                    {
                        throw (new Exception("TimedOut"));
                    }

                    deserializedResult = JsonConvert.DeserializeObject(content);
                }

                return deserializedResult;
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Returns the response text only on a 2xx status. Any other status becomes an Exception
        /// with the fixed save message, so the caller never sees the status or the body.
        /// </summary>
        public static async Task<string> postData(string queryString, StringContent content)
        {
            try
            {
                var httpClient = new HttpClient { BaseAddress = BaseAddress };

                var response = await httpClient.PostAsync(queryString, content);
                string responseString = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    return responseString;
                }
                else
                {
                    throw (new Exception("Couldnt Save Record"));
                }
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Despite its name, this overload sends an HTTP DELETE to queryString, and the
        /// controllers' delete methods all go through it. A non-2xx reply throws the same "Couldnt
        /// Save Record" message as the POST overload.
        /// </summary>
        public static async Task<string> postData(string queryString)
        {
            try
            {
                var httpClient = new HttpClient { BaseAddress = BaseAddress };

                var response = await httpClient.DeleteAsync(queryString);
                string responseString = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    return responseString;
                }
                else
                {
                    throw (new Exception("Couldnt Save Record"));
                }
            }
            catch (Exception x)
            {
                throw x;
            }
        }
    }
}
