/*
 * Starts the app as its launcher activity: it sets the Forms tab and toolbar layouts, initialises
 * Xamarin.Forms, loads App and keeps itself in a static field.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace DalneRia.Droid {
    [Activity (Label = "DalneRia", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation) ]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity {
        /// <summary>
        /// Assigned in OnCreate; the calendar code uses it to request permissions and to reach the
        /// content resolver.
        /// </summary>
        internal static MainActivity Instance { get; private set; }

        protected override void OnCreate (Bundle bundle) {
            TabLayoutResource = Resource.Layout.fluenttabs;
            ToolbarResource = Resource.Layout.fluenttoolbar;

            base.OnCreate (bundle);
            Instance = this;

            global::Xamarin.Forms.Forms.Init (this, bundle);
            LoadApplication (new App ());
        }
    }
}
