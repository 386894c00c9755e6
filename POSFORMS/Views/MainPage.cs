using Xamarin.Forms;

namespace POS_FORMS.Views
{
    /// <summary>
    /// Hosts the main menu inside the app's NavigationPage.
    /// </summary>
    public class MainPage : ContentPage
    {
        public MainPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // SellPage hosts the phone sale screen on Android and iOS, and the menu goes with it.
            Content = Globals.isPhone() ? (View)new PhoneMainMenu() : new DefaultMainMenu();
        }
    }
}
