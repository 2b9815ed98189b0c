/*
 * Launcher splash screen that waits half a second and then starts MainActivity. NoHistory drops it
 * from the back stack once the user leaves it.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace SyvoLio.Droid
{
    [Activity(Label = "SOLVETRO Mobile", Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        protected override void OnResume()
        {
            base.OnResume();

            // The BroughtToFront flag appears when the app's existing task is brought to the
            // front, so the splash just closes instead of starting MainActivity again.
            if (Intent.Flags.HasFlag(ActivityFlags.BroughtToFront))
            {
                Finish();
                return;
            }

            Task.Factory.StartNew(async () =>
            {
                await SimulateStartup();
            });
        }
        async Task SimulateStartup()
        {
            await Task.Delay(500);
            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }
    }
}
