using Android.Webkit;

namespace DalneRia.Droid
{
    public class JavascriptWebViewClient : WebViewClient
    {
        // This class is necessary because of the issue outlined in the following answer: https://forums.xamarin.com/discussion/54696/pagefinished-event-fires-too-many-times-in-androidwebviewrenderer

        private string _javascript;
        public JavascriptWebViewClient(string javascript)
        {
            _javascript = javascript;
        }

        /// <summary>
        /// Runs after every finished page load, not only the first, once the base handling is done.
        /// </summary>
        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);
            view.EvaluateJavascript(_javascript, null);
        }
    }
}
