using Android.App;
using Android.Content.PM;
using Android.OS;
using POS_FORMS.Bluetooth;
using POS_FORMS.Droid.Interface;
using POS_FORMS.Interface;
using Xamarin.Forms;

namespace POS_FORMS.Droid
{
    /// <summary>
    /// Hosts the Forms app; started by SplashActivity with SingleTop, so a second launch reuses it.
    /// </summary>
    [Activity(Label = "POS_FORMS", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // The App constructor picks the data paths by platform, so the platform is set first.
            Globals.Platform = PLATFORM.ANDROID;
            // Screen size in dp, used by the tables grid.
            App.ScreenWidth = (int)Device.Info.ScaledScreenSize.Width;
            App.ScreenHeight = (int)Device.Info.ScaledScreenSize.Height;

            DependencyService.Register<IAudio, AudioService>();
            DependencyService.Register<IImageLoader, ImageLoader>();
            DependencyService.Register<IPdfSave, PdfSave>();
            DependencyService.Register<IPurshaseManager, PushaseManager>();
            DependencyService.Register<BT>();

            LoadApplication(new App());
        }
    }
}
