using Plugin.DeviceInfo;
using POS_FORMS.Bluetooth;
using POS_FORMS.Helpers;
using POS_FORMS.Views;
using System.Globalization;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS
{
    public partial class App : Application
    {
        public static App Main { get; private set; }
        public static int ScreenHeight { get; set; }
        public static int ScreenWidth { get; set; }
        public App()
        {
            InitializeComponent();
            Main = this;
            // Only the current thread gets es-MX formatting, and the true flag lets the user's own
            // regional overrides win over the defaults.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("es-MX", true);
            Preferences.Path_Init();
            MainPage = new NavigationPage( new LoadingPage());
        }

        protected override void OnStart()
        {
            Globals.DeviceId = CrossDeviceInfo.Current.Id;
            Globals.Location.Init();
            // Both calls fetch the same global BT instance, so Init runs before the device read.
            DependencyService.Get<BT>(DependencyFetchTarget.GlobalInstance).Init();

            // The printer PrintersPage chose is kept in the Config row, which exists only once
            // LoadingPage has created the database: LoadingPage.Load connects it.
            Globals.device = DependencyService.Get<BT>(DependencyFetchTarget.GlobalInstance).DROID_device;
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
