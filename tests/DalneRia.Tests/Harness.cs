using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DalneRia.Api;
using DalneRia.Device;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

// Forms state is process-wide: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalneRia.Tests
{
    /// <summary>
    /// The server stand-in on a free loopback port with a fresh copy of its data, and the phone's
    /// settings pointed at it and at an empty Properties file.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        public readonly WebApplication Server;
        public readonly string Url;
        public readonly string PropertiesFile = Path.Combine(Path.GetTempPath(), "dalneria-" + Guid.NewGuid().ToString("N") + ".json");

        public Harness()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = ApiServer.Start(Url);
            Environment.SetEnvironmentVariable("DALNERIA_API", Url + "/mobileapi/");
            Environment.SetEnvironmentVariable("DALNERIA_WEB", Url);
            Environment.SetEnvironmentVariable("DALNERIA_PROPERTIES", PropertiesFile);
        }

        public Store Store => Server.Services.GetRequiredService<Store>();

        /// <summary>Starts the phone and signs on; the screen after sign-on is in Last.</summary>
        public Phone SignOn(string login, string password = null)
        {
            var phone = Phone.Start();
            phone.Run("type LoginId " + login);
            phone.Run("type Password " + (password ?? login));
            Last = phone.Run("tap btnLogin");
            return phone;
        }

        public string Last;

        /// <summary>Runs ';'-separated commands; the screen after the last.</summary>
        public static string Run(Phone phone, string commands) => commands.Split(';').Select(phone.Run).ToList().Last();

        /// <summary>Runs the commands while the server has lost its sessions, as after its restart; then gives them back.</summary>
        public string WithoutSessions(Phone phone, string commands)
        {
            var sessions = Store.Sessions.ToList();
            Store.Sessions.Clear();
            try { return Run(phone, commands); }
            finally { foreach (var s in sessions) Store.Sessions[s.Key] = s.Value; }
        }

        /// <summary>Signs on, then past the message that Home opens first where there is one.</summary>
        public Phone SignOnPastMessage(string login)
        {
            var phone = SignOn(login);
            if (phone.CurrentPage is Pages.Message) { phone.Run("tap btnDismiss"); phone.Run("answer OK"); }
            return phone;
        }

        public void Dispose()
        {
            Server.StopAsync().Wait();
            File.Delete(PropertiesFile);
            File.Delete(Path.ChangeExtension(PropertiesFile, ".device.json"));
        }
    }
}
