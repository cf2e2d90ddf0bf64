// Stand-in (stubs/Android) of the Android.Webkit members that DalneRia.Droid calls: a WebView
// that fetches pages from DALNERIA_WEB, parses them with AngleSharp and runs their scripts, the
// scripts the app evaluates and the onclick handlers the user clicks in Jint, with the objects
// added by AddJavascriptInterface callable by their [Export] names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using Jint;
using Jint.Native;
using Jint.Runtime.Interop;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebView : Android.Views.View
    {
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        WebViewClient client = new WebViewClient();
        Engine engine;
        int loads;

        public WebView(Android.Content.Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>The URL last asked for, as the app named it.</summary>
        public string Url { get; private set; }

        /// <summary>The page shown (null before the first load ends).</summary>
        public IDocument Document { get; private set; }

        /// <summary>Why the last load failed, or null.</summary>
        public string Error { get; private set; }

        /// <summary>Elements of the page with an onclick handler, in document order.</summary>
        public IReadOnlyList<IElement> Clickables =>
            Document?.QuerySelectorAll("[onclick]").ToList() ?? new List<IElement>();

        public void SetWebViewClient(WebViewClient client) => this.client = client ?? new WebViewClient();

        /// <summary>Exposes obj to the pages loaded from now on under name.</summary>
        public void AddJavascriptInterface(Java.Lang.Object obj, string name) => interfaces[name] = obj;

        public void RemoveJavascriptInterface(string name) => interfaces.Remove(name);

        /// <summary>
        /// Fetches the page from DALNERIA_WEB (the URL's path and query, its scheme and host
        /// replaced), then calls the client's OnPageFinished, on the loop thread; a load started
        /// later wins over an earlier one still on its way.
        /// </summary>
        public async void LoadUrl(string url)
        {
            Url = url;
            var load = ++loads;
            string html;
            try
            {
                var uri = new Uri(url);
                var web = Environment.GetEnvironmentVariable("DALNERIA_WEB");
                var target = string.IsNullOrEmpty(web) ? uri : new Uri(web.TrimEnd('/') + uri.PathAndQuery);
                // As a browser does, an error status still shows the page the server sent.
                using var response = await Http.GetAsync(target);
                html = await response.Content.ReadAsStringAsync();
                Error = null;
            }
            catch (Exception e) when (e is HttpRequestException || e is UriFormatException || e is TaskCanceledException || e is ArgumentException)
            {
                html = "<html><head><title>Webpage not available</title></head><body></body></html>";
                Error = e.Message;
            }
            if (load != loads) return;
            Document = new HtmlParser().ParseDocument(html);
            engine = new Engine();
            foreach (var pair in interfaces) engine.SetValue(pair.Key, Bridge(engine, pair.Value));
            foreach (var script in Document.Scripts) Run(script.Text);
            client.OnPageFinished(this, url);
        }

        /// <summary>Runs script in the shown page; the result is not handed to the callback.</summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => Run(script);

        /// <summary>The user taps a clickable element: its onclick handler runs.</summary>
        public void Click(int index)
        {
            var clickables = Clickables;
            if (index < 0 || index >= clickables.Count)
                throw new ArgumentOutOfRangeException(nameof(index), $"The page has {clickables.Count} clickable elements.");
            Run(clickables[index].GetAttribute("onclick"));
        }

        void Run(string script)
        {
            if (engine == null || !Settings.JavaScriptEnabled || string.IsNullOrWhiteSpace(script)) return;
            // A script error goes to the console, as a browser's does; the page stays.
            try { engine.Execute(script); }
            catch (Exception e) when (e is Jint.Runtime.JavaScriptException || e is Acornima.ParseErrorException)
            { Console.Error.WriteLine($"[web console] {Url}: {e.Message}"); }
        }

        /// <summary>A script object whose functions are obj's [JavascriptInterface] methods, by [Export] name.</summary>
        static JsObject Bridge(Engine engine, object obj)
        {
            var bridge = new JsObject(engine);
            foreach (var method in obj.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (method.GetCustomAttribute<JavascriptInterfaceAttribute>() == null) continue;
                var name = method.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name ?? method.Name;
                var parameters = method.GetParameters();
                bridge.Set(name, new ClrFunction(engine, name, (self, args) =>
                {
                    var values = parameters.Select((p, i) => Argument(i < args.Length ? args[i] : JsValue.Undefined, p.ParameterType)).ToArray();
                    try { return JsValue.FromObject(engine, method.Invoke(obj, values)); }
                    catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
                }));
            }
            return bridge;
        }

        static object Argument(JsValue value, Type type)
        {
            if (value.IsNull() || value.IsUndefined()) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return value.ToString();
            return Convert.ChangeType(value.ToObject(), type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    /// <summary>Marks a bridge method as callable from page script.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }
}
