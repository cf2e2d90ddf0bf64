/*
 * Reads resources through DataService: the full list, one resource by id, and the squawks for a
 * plane, each returned as parsed JSON.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Net.Mail;
using System.Net.Http;
using DalneRia.Classes;

namespace DalneRia.Controllers
{
    public class Resource
    {
        DataService ds = new DataService();

        /// <summary>
        /// The list route has only webId after the prefix, while GetResource puts the id before it,
        /// so the two differ only by segment count.
        /// </summary>
        public static async Task<Object> GetResources(string webId)
        {
            try
            {
                return await DataService.getData("api/resource/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        public static async Task<Object> GetResource(int id, string webId)
        {
            try
            {
                return await DataService.getData("api/resource/" + id.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// The squawks segment comes before planeId, which keeps this route apart from
        /// GetResource's id/webId form.
        /// </summary>
        public static async Task<Object> GetSquawks(int planeId, string webId)
        {
            try
            {
                return await DataService.getData("api/resource/squawks/" + planeId.ToString() + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }
    }
}
