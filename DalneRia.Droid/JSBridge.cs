/*
 * Lets page JavaScript call invokeAction and forwards each string to the linked renderer's
 * Element.
 */
using Android.Webkit;
using Java.Interop;
using System;

namespace DalneRia.Droid {
    public class JSBridge : Java.Lang.Object {
        /// <summary>
        /// Weak, so the bridge keeps no renderer alive; once the renderer is collected, calls from
        /// the page are dropped without error.
        /// </summary>
        readonly WeakReference<HybridWebViewRenderer> hybridWebViewRenderer;

        public JSBridge (HybridWebViewRenderer hybridRenderer) {
            hybridWebViewRenderer = new WeakReference<HybridWebViewRenderer> (hybridRenderer);
        }

        [JavascriptInterface]
        [Export ("invokeAction")]
        public void InvokeAction (string data) {
            HybridWebViewRenderer hybridRenderer;

            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget (out hybridRenderer)) {
                hybridRenderer.Element.InvokeAction (data);
            }
        }
    }
}
