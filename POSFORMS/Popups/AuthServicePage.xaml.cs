/*
 * Shows a login popup with the account prefilled from Globals.Info_Email and checks the entered
 * credentials through Service.Login. On success it passes the account and password to the Return
 * handler, then closes itself. Both properties raise change notifications, and the page is its own
 * binding context.
 */
using System;
using POS_FORMS.API;
using POS_FORMS.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Settings = POS_FORMS.Helpers.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using Xamarin.Essentials;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthServicePage : PopupPage
    {
        /// <summary>
        /// Raised only after a successful login; with no handler attached, the popup stays open
        /// even on success.
        /// </summary>
        public EventHandler<ApiLogin> Return;
        private string _account;
        private string _password;
        public string Account
        {
            get { return _account; }
            set
            {
                _account = value;
                OnPropertyChanged(nameof(Account));
            }
        }
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }
        public AuthServicePage()
        {
            InitializeComponent();
            // Set before BindingContext is assigned, so the bound field picks up the value once
            // bindings attach.
            Account = Globals.Info_Email;
            BindingContext = this;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focus goes to the password because the account is usually already filled in.
            TxtPassword.Focus();
        }
        private async void onLogin(object sender, EventArgs e)
        {
            Service service = new Service();
            UserAuth user = await service.Login(Account, Password);
            // A null result shows no message and leaves the popup open.
            if(user != null)
            {
                if (user.status)
                {
                    if (Return != null)
                    {
                        ApiLogin login = new ApiLogin();
                        login.account = Account;
                        login.password = Password;
                        Return.Invoke(sender, login);
                        // The popup closes only after the Return handler has run.
                        await PopupNavigation.Instance.PopAsync();
                    }
                }
                else
                    await DisplayAlert(user.message, "Login Error", "OK");
            }
        }
    }
}
