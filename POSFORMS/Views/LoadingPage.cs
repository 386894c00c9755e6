/*
 * Shows a spinner while the app starts up. It then creates the database, loads the settings into
 * Globals and starts a printer connection. When loading is done, it picks the first real screen
 * from the login flag and installs it as App.Main.MainPage.
 */
using System.Threading.Tasks;
using POS_FORMS.Bluetooth;
using POS_FORMS.Helpers;
using Xamarin.Forms;

namespace POS_FORMS.Views
{
    /// <summary>
    /// First page: creates the database and its default rows, loads the settings into Globals,
    /// then hands over to the sign-in page or the menu.
    /// </summary>
    public class LoadingPage : ContentPage
    {
        public LoadingPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.FromHex("#070924");
            Content = new ActivityIndicator { IsRunning = true, Color = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Globals must be loaded before the licence check and user lookup below run.
            await Load();

            Globals.FullAccess = Globals.ReadLicence();
            // A signed-out user goes to the service sign-in page. The return keeps the menu from
            // replacing it.
            if (!Settings.isLogin)
            {
                var login = new ServiceLoginPage();
                NavigationPage.SetHasNavigationBar(login, false);
                App.Main.MainPage = new NavigationPage(login);
                return;
            }
            Globals.Info_Email = Settings.Account;
            Globals.User = Globals.GetUser();
            App.Main.MainPage = new NavigationPage(new MainPage());
        }

        public static async Task Load()
        {
            // The database has to exist before any of the reads below.
            await ManagerDB.DB_Create();

            Globals.Config = ManagerDB.ConfigRead();
            // The connection is not awaited, so startup doesn't wait for the printer. It needs
            // Globals.Config, so it must come after ConfigRead.
            _ = DependencyService.Get<BT>(DependencyFetchTarget.GlobalInstance).ConnectToDevice(Globals.Config.PrinterUUID);
            Globals.Business = ManagerDB.GetBusinessConfig();
            Globals.Email = ManagerDB.GetEmailConfig();
            Globals.LoadReports(Globals.Config.ReportPreferences);
        }
    }
}
