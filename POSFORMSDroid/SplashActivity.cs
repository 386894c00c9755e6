/*
 * Launcher activity that shows the splash theme, then starts MainActivity at once, passing along
 * any extras from the intent that opened it. NoHistory keeps the splash out of the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace POS_FORMS.Droid
{
    [Activity(Theme = "@style/MainTheme.Splash", MainLauncher = true, NoHistory = true, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Intent startupIntent = new Intent(Application.Context, typeof(MainActivity));

            if (this.Intent.Extras != null)
            {
                startupIntent.PutExtras(this.Intent.Extras);
            }
            // With SingleTop, if MainActivity is already at the top of its task, that instance
            // gets the intent and no new one is created.
            startupIntent.SetFlags(ActivityFlags.SingleTop);
            this.StartActivity(startupIntent);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
    }
}
