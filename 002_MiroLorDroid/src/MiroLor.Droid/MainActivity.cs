/*
 * Hosts the Xamarin.Forms app as a single portrait Android activity. OnCreate initialises
 * Xamarin.Essentials, Xamarin.Forms and the ZXing scanner support, then passes a new App to
 * LoadApplication. Runtime permission results go to Essentials and to ZXing before the base class
 * handles them.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace MiroLor.Droid
{
    /// <summary>
    /// Listing these configuration changes makes Android deliver them to the running activity
    /// instead of destroying and recreating it, so rotation or resizing keeps the Forms pages
    /// alive.
    /// </summary>
    [Activity(Label = "MiroLor", Icon = "@drawable/logo", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            global::ZXing.Net.Mobile.Forms.Android.Platform.Init();
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            global::ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
