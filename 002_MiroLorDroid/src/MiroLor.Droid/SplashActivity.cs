/*
 * Launcher screen shown under the splash theme: each time it resumes, it waits half a second on a
 * pool thread and then opens MainActivity, and NoHistory keeps it off the back stack.
 */
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;

namespace MiroLor.Droid
{
    [Activity(Label = "MiroLor", MainLauncher = true, NoHistory = true,
        ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,Theme = "@style/Theme.Splash")]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }
        protected override void OnResume()
        {
            base.OnResume();
            // Runs on the thread pool so OnResume returns at once and the UI thread is not blocked
            // during the delay.
            Task startupWork = new Task(() => { SimulateStartup(); });
            startupWork.Start();
        }

        async Task SimulateStartup()
        {
            await Task.Delay(500);
            StartActivity(new Intent(Android.App.Application.Context, typeof(Droid.MainActivity)));

        }

    }
}
