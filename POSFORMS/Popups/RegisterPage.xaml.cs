/*
 * Shows a registration popup whose page is its own binding context, so the entry fields fill the
 * five string properties, and each property raises a change notification by name. Submitting
 * checks the required fields in a fixed order and stops at the first missing one with an alert. It
 * then calls the service's Register with the collected values while a loading dialog is shown. On
 * a success status the popup closes, and if a login page instance exists, its credentials are
 * filled and its login is started.
 */
using POS_FORMS.API;
using POS_FORMS.Models;
using POS_FORMS.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        Service service;        

        string _account;
        public string Account
        {
            set
            {
                _account = value;
                // The string passed must match the property name exactly, or bound views will not
                // refresh.
                OnPropertyChanged("Account");
            }
            get { return _account; }
        }

        string _password;
        public string Password
        {
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
            get { return _password; }
        }

        string _name;
        public string Name
        {
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
            get { return _name; }
        }

        async void onCancel(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Starts false, so submission is refused until the checkbox handler below records a tick.
        /// </summary>
        bool isAccept = false;
        void onCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            isAccept = ((CheckBox)sender).IsChecked;
        }

        async void onGotoPoliticas(object sender, EventArgs e)
        {
            await Launcher.OpenAsync("https://pos.example/politica-de-privacidad/");
        }

        string _phone;
        public string Phone
        {
            set
            {
                _phone = value;
                OnPropertyChanged("Phone");
            }
            get { return _phone; }
        }

        string _business_name;
        public string Business_Name
        {
            set
            {
                _business_name = value;
                OnPropertyChanged("Business_Name");
            }
            get { return _business_name; }
        }

        public RegisterPage()
        {
            InitializeComponent();
            service = new Service();
            // Binding to the page itself is what lets the markup reach Account, Password and the
            // other properties declared here.
            BindingContext = this;
        }

        async void onAction(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Account))
            {
                await DisplayAlert("Requerido", "Debes colocar un correo.", "OK");
                return;
            }

            if (string.IsNullOrEmpty(Password))
            {
                await DisplayAlert("Requerido", "Debes colocar una contraseña.", "OK");
                return;
            }

            if (string.IsNullOrEmpty(Name))
            {
                await DisplayAlert("Requerido", "Debes colocar un nombre.", "OK");
                return;
            }

            // Phone is required only on Android; elsewhere an empty or null Phone passes through
            // to Register.
            if (Globals.Platform == PLATFORM.ANDROID && string.IsNullOrEmpty(Phone))
            {
                await DisplayAlert("Requerido", "Debes colocar un telefono.", "OK");
                return;
            }

            if (string.IsNullOrEmpty(Business_Name))
            {
                await DisplayAlert("Requerido", "Debes colocar el nombre de tu negocio.", "OK");
                return;
            }

            if (!isAccept)
            {
                await DisplayAlert("Requerido", "Debes aceptar los terminos para poder registrar tu cuenta", "OK");
                return;
            }

            Globals.Dialog.ShowLoading("Registrandose...");
            var user = await service.Register(Account, Password, Name, Phone, Business_Name);
            // The loading dialog is hidden before branching, so it closes on a success, a failed
            // status and a null result alike.
            Globals.Dialog.HideLoading();
            await Task.Delay(100);
            // A null result gets a generic error, while a result with a false status shows the
            // message it carries.
            if (user != null)
            {
                if (user.status)
                {
                    // The popup is closed first. Account and Password still hold the entered
                    // values for the login step below.
                    await PopupNavigation.Instance.PopAsync();

                    // When no login page instance exists, the user is only returned from the popup
                    // and is not logged in.
                    if (ServiceLoginPage.Instance != null)
                    {
                        ServiceLoginPage.Instance.Account = Account;
                        ServiceLoginPage.Instance.Password = Password;

                        ServiceLoginPage.Instance.onLogin();
                    }
                }
                else
                {
                    await DisplayAlert("Registro", user.message, "OK");
                }
            }
            else
            {
                await DisplayAlert("Error", "ha ocurrido un error al intentar registrarte.", "OK");
            }
        }
    }
}
