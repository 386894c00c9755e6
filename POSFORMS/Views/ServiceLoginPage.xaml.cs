/*
 * Login page that binds its own Account and Password properties to the XAML and sends them to the
 * service when the user acts. A successful login stores the credentials and token in settings,
 * resets the licence file and replaces the app's root page with the main navigation. Failed logins
 * end at an alert, and a failure that needs a support reset can open the support contact page
 * instead. A static Instance points at the page only while it is on screen, so other code can call
 * onLogin then.
 */
using POS_FORMS.API;
using POS_FORMS.Models;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static POS_FORMS.Globals;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceLoginPage : ContentPage, INotifyPropertyChanged
    {
        POS_FORMS.API.Service service;

        string _account, _password;
        public string Account { get { return _account; } set { _account = value; OnPropertyChanged(nameof(Account)); } }
        public string Password { get { return _password; } set { _password = value; OnPropertyChanged(nameof(Password)); } }

        /// <summary>
        /// Set in the constructor and on appearing, and cleared on disappearing, so it is null
        /// whenever the page is off screen.
        /// </summary>
        public static ServiceLoginPage Instance { get; private set; }

        bool isLoaded = false;
        public ServiceLoginPage()
        {
            InitializeComponent();
            service = new API.Service();
            Instance = this;
            // Binding to itself makes Account and Password the direct targets of the XAML
            // bindings.
            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            Instance = this;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            Instance = null;
            base.OnDisappearing();
        }

        async void onDoneClicked()
        {
            Globals.Config.HideIntro = true;
            ManagerDB.ConfigSave(Globals.Config);
        }

        async void onRegister (object sender, EventArgs e)
        {
            POS_FORMS.Popups.RegisterPage registerPage = new Popups.RegisterPage();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(registerPage);
        }

        public void onLogin()
        {
            // Reuses the button handler, passing no sender or event args because it never reads
            // them.
            onAction(null, null);
        }

        async void onAction(object sender, EventArgs e)
        {
            Dialog.ShowLoading("Iniciando Sesión...");
            var user = await service.Login(Account, Password);
            Dialog.HideLoading();
            await Task.Delay(100);
            // A null result ends with a generic error, while a returned user with status false
            // shows the server's own message.
            if (user == null)
            {
                await DisplayAlert("Error", "Error al iniciar sesión.", "Ok");
                return;
            }
            if (!user.status)
            {
                if (user.needSupportReset)
                {
                    if (await DisplayAlert("Mi cuenta", user.message + "\n\n¿Desea ponerse en contacto con el equipo de soporte para restablecer su dispositivo?", "Contactar soporte", "Cancelar"))
                    {
                        await Xamarin.Essentials.Launcher.OpenAsync("https://teltelinpos.example/contactanos/");
                    }
                    return;
                }
                await DisplayAlert("Inicio de sesión", user.message, "Ok");
                return;
            }

            Globals.Info_Email = Account;
            // Any earlier licence file is removed before the premium check, so a non-premium login
            // leaves no licence file from a previous session.
            if (File.Exists(Preferences.LicenceFile))
                File.Delete(Preferences.LicenceFile);
            if (user.premium)
                Globals.GenerateLicence();

            POS_FORMS.Helpers.Settings.Account = Account;
            POS_FORMS.Helpers.Settings.Password = Password;
            POS_FORMS.Helpers.Settings.Token = user.token;
            POS_FORMS.Helpers.Settings.isLogin = true;
            Globals.User = Globals.GetUser();

            // Replacing the root page drops this page from navigation, so the user cannot go back
            // to the login screen.
            App.Main.MainPage = new NavigationPage(new MainPage());
        }
    }
}
