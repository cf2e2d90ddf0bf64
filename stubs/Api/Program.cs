// Stand-in of the DalneRia app's REST server (stubs/Api): entry points. `dotnet run --project
// stubs/Api -- --urls http://127.0.0.1:5080 [--data PATH]` serves /mobileapi/ until stopped;
// tests call ApiServer.Start(url[, dataFile]) to host it in their own process.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace DalneRia.Api
{
    public static class ApiServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>
        /// Builds and starts the server; returns once it listens. Each call loads its own copy of
        /// the data (dataFile, else DALNERIA_DATA, else data.json beside this assembly). The Store
        /// is in app.Services; stop with app.StopAsync() / DisposeAsync().
        /// </summary>
        public static WebApplication Start(string url = null, string dataFile = null)
        {
            var app = Build(url, dataFile);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static WebApplication Build(string url = null, string dataFile = null)
        {
            if (string.IsNullOrEmpty(dataFile)) dataFile = Environment.GetEnvironmentVariable("DALNERIA_DATA");
            if (string.IsNullOrEmpty(dataFile)) dataFile = Path.Combine(AppContext.BaseDirectory, "data.json");
            var store = new Store(dataFile);
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(string.IsNullOrEmpty(url) ? DefaultUrl : url);
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            Pages.Map(app, store);
            app.Run(ctx => Routes.Handle(ctx, store));
            return app;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = Environment.GetEnvironmentVariable("ASPNETCORE_URLS"), data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--urls=")) url = args[i].Substring(7);
                else if (args[i] == "--urls" && i + 1 < args.Length) url = args[++i];
                else if (args[i].StartsWith("--data=")) data = args[i].Substring(7);
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            }
            var app = ApiServer.Build(url, data);
            app.Start();
            Console.WriteLine("DalneRia API stand-in listening on " + string.Join(", ", app.Urls) + " (Ctrl+C to stop)");
            app.WaitForShutdown();
        }
    }
}
