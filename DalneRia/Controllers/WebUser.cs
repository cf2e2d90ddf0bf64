/*
 * Signs a user on through DataService, either with an encoded id and password or by user and
 * company ids, and returns the parsed JSON reply.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Net.Mail;
using System.Net.Http;
using DalneRia.Classes;
using System.Web;

namespace DalneRia.Controllers
{
    public class WebUser
    {
        DataService ds = new DataService();

        public static async Task<Object> SignOn(string id, string pwd)
        {
            try
            {
                // HttpUtility.UrlEncode turns spaces into '+' and escapes '&' and '=', so a
                // password containing them cannot split the query string.
                id = HttpUtility.UrlEncode(id);
                pwd = HttpUtility.UrlEncode(pwd);

                return await DataService.getData("api/webuser/encoded?id="+ id + "&pwd=" + pwd);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        public static async Task<Object> SignOnMultiUser(int userId, int companyId)
        {
            try
            {
                return await DataService.getData("api/webuser/multiuser/" + userId.ToString() + "/" + companyId.ToString());
            }
            catch (Exception x)
            {
                throw x;
            }
        }
    }
}
