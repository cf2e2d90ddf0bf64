/*
 * Android renderer for HybridWebView. It creates one JavaScript-enabled native WebView, whose
 * client is given the script that defines invokeCSharpAction. On each element change it moves the
 * jsBridge interface and the RefreshView handler from the old element to the new one. It loads the
 * element's Uri when an element attaches and again on every RefreshView.
 */
using System;
using Android.Content;
using DalneRia.Classes;
using DalneRia.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof (HybridWebView), typeof (HybridWebViewRenderer))]
namespace DalneRia.Droid {
    /// <summary>
    /// Shows a HybridWebView's Uri in an Android WebView whose pages call invokeCSharpAction(data),
    /// which the JSBridge hands to the element's registered action.
    /// </summary>
    public class HybridWebViewRenderer : ViewRenderer<HybridWebView, Android.Webkit.WebView> {
        const string JavascriptFunction = "function invokeCSharpAction(data){jsBridge.invokeAction(data);}";

        public HybridWebViewRenderer (Context context) : base (context) { }

        protected override void OnElementChanged (ElementChangedEventArgs<HybridWebView> e) {
            base.OnElementChanged (e);

            // The native WebView is built only once per renderer and is kept when the element
            // changes.
            if (Control == null) {
                var webView = new Android.Webkit.WebView (Context);
                webView.Settings.JavaScriptEnabled = true;
                webView.SetWebViewClient (new JavascriptWebViewClient (JavascriptFunction));
                SetNativeControl (webView);
            }
            if (e.OldElement != null) {
                // The old element is unhooked and told to Cleanup before the new one is wired.
                Control.RemoveJavascriptInterface ("jsBridge");
                e.OldElement.RefreshView -= OnRefreshView;
                e.OldElement.Cleanup ();
            }
            if (e.NewElement != null) {
                Control.AddJavascriptInterface (new JSBridge (this), "jsBridge");
                e.NewElement.RefreshView += OnRefreshView;
                LoadUri ();
            }
        }

        void OnRefreshView (object sender, EventArgs e) => LoadUri ();

        void LoadUri () {
            // A null or empty Uri leaves the current page as it is.
            if (!string.IsNullOrEmpty (Element.Uri))
                Control.LoadUrl (Element.Uri);
        }
    }
}
