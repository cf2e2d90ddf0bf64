// Stand-in (stubs/Android) of the Android.Webkit members that DalneRia.Droid calls.
// Placeholder: page loading and script running come with the WebView job.
using System;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebView : Android.Views.View
    {
        public WebView(Android.Content.Context context) : base(context) { }

        /// <summary>Not run yet: the script engine comes with the WebView job.</summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) { }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    /// <summary>Marks a bridge method as callable from page script.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }
}
