/*
 * Fetches one order by id and web id from the order route through DataService and returns the
 * parsed JSON. Id goes into the path unescaped.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Net.Mail;
using System.Net.Http;
using DalneRia.Models;
using DalneRia.Classes;

namespace DalneRia.Controllers
{
    public class Order
    {
        DataService ds = new DataService();

        public static async Task<Object> GetById(string Id, string webId)
        {
            try
            {
                return await DataService.getData("api/order/" + Id + "/" + webId);
            }
            catch (Exception x)
            {
                throw x;
            }
        }
    }
}
