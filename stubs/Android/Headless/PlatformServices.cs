// Stand-in (stubs/Android) of the Android platform services that Xamarin.Forms asks for:
// main thread, timers, assemblies, named sizes, system resources, the Properties file and the
// app's file store. Headless: nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DalneRia.Stubs
{
    sealed class HeadlessPlatformServices : IPlatformServices
    {
        readonly UiLoop loop;
        readonly Assembly[] appAssemblies;

        public HeadlessPlatformServices(UiLoop loop, params Assembly[] appAssemblies)
        {
            this.loop = loop;
            // The head's assembly and what it references (the Forms app) must be scanned for
            // [assembly: Dependency] and [assembly: ExportRenderer] even if not loaded yet.
            this.appAssemblies = appAssemblies
                .Concat(appAssemblies.SelectMany(a => a.GetReferencedAssemblies()).Select(TryLoad))
                .Where(a => a != null).ToArray();
        }

        static Assembly TryLoad(AssemblyName name)
        {
            try { return Assembly.Load(name); } catch { return null; }
        }

        public string RuntimePlatform => Device.Android;
        public bool IsInvokeRequired => !loop.IsLoopThread;
        /// <summary>
        /// Always Light in this stub, unlike Android, which reports the device's current light or
        /// dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => loop.Post(action);

        public Assembly[] GetAssemblies() =>
            AppDomain.CurrentDomain.GetAssemblies().Union(appAssemblies).ToArray();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => loop.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Returns fixed sizes and ignores targetElementType and useOldSizes, unlike the Android
        /// platform, where the result depends on the element type and on whether old sizes are
        /// asked for.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            new FolderStore(Path.Combine(PropertiesFile.Folder, "store"));

        /// <summary>Nothing is drawn: every native view measures the same.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 20));

        /// <summary>
        /// These four throw in this stub, while the Android platform supplies a ticker that drives
        /// animations, downloads the stream for a URI and hands the URI to another app to open.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException("No animations on the stand-in device.");
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("No image loading on the stand-in device.");
        public void OpenUriAction(Uri uri) => throw new NotSupportedException("No browser on the stand-in device.");
        public void QuitApplication() => throw new NotSupportedException("Use the device's quit command.");
    }

    /// <summary>Application-level resources of the platform (none are needed by the app).</summary>
    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Application.Properties kept in a JSON file: each key holds [type name, value], so an int
    /// comes back as an int. Completes synchronously: Forms blocks on the result.
    /// </summary>
    sealed class PropertiesFile : IDeserializer
    {
        public static string Folder => Path.GetDirectoryName(Location);

        /// <summary>DALNERIA_PROPERTIES, else ~/.dalneria/properties.json.</summary>
        public static string Location =>
            Environment.GetEnvironmentVariable("DALNERIA_PROPERTIES") is string p && p != ""
                ? Path.GetFullPath(p)
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dalneria", "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            if (File.Exists(Location))
            {
                foreach (var pair in JObject.Parse(File.ReadAllText(Location)))
                {
                    var type = Type.GetType((string)pair.Value[0]);
                    if (type != null) properties[pair.Key] = pair.Value[1].ToObject(type);
                }
            }
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var json = new JObject();
            foreach (var pair in properties.Where(p => p.Value != null))
                json[pair.Key] = new JArray(pair.Value.GetType().FullName, JToken.FromObject(pair.Value));
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Location, json.ToString(Formatting.Indented));
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's private file store, in a folder beside the Properties file.</summary>
    sealed class FolderStore : IIsolatedStorageFile
    {
        readonly string root;
        public FolderStore(string root) => this.root = root;

        string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
