/*
 * A Xamarin.Forms view that carries a bindable Uri string and a RefreshView event raised by
 * Refresh. It also holds one string callback, which InvokeAction forwards data to until Cleanup
 * clears it.
 */
using System;
using Xamarin.Forms;

namespace DalneRia.Classes
{
    public class HybridWebView : View
    {
        Action<string> action;

        public static readonly BindableProperty UriProperty = BindableProperty.Create(propertyName: "Uri", returnType: typeof(string), declaringType: typeof(HybridWebView), defaultValue: default(string));

        public event EventHandler RefreshView;
        public void Refresh()
        {
            if (RefreshView != null)
                this.RefreshView(this, EventArgs.Empty);
        }

        public string Uri
        {
            set { SetValue(UriProperty, value); }
            get { return (string)GetValue(UriProperty); }
        }

        /// <summary>
        /// Holds a single callback, so a second registration replaces the first rather than adding
        /// to it.
        /// </summary>
        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        public void Cleanup()
        {
            action = null;
        }

        /// <summary>
        /// Does nothing when no callback is registered or data is null.
        /// </summary>
        public void InvokeAction(string data)
        {
            if (action == null || data == null)
            {
                return;
            }
            action.Invoke(data);
        }
    }
}
