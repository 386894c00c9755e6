/*
 * Lets the user turn iZettle use on or off and set an account, storing both in the shared
 * Globals.Config and persisting it through ManagerDB. The switch flag is bound to UseiZettle, with
 * this page as its own binding context. For the account, the config is saved first. Only if that
 * save succeeds is the iZettle dependency service asked to enforce the account, and only if that
 * returns true are its settings opened.
 */
using POS_FORMS.Services;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Config {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IzettlePage : ContentPage, INotifyPropertyChanged {

        /// <summary>
        /// Guards onUseiZettleChange so it writes config only after the constructor has set this to
        /// true.
        /// </summary>
        private bool isLoaded = false;

        bool _useiZettle;
        public bool UseiZettle {
            set {
                _useiZettle = value;
                OnPropertyChanged("UseiZettle");
            }
            get {
                return _useiZettle;
            }
        }

        public IzettlePage() {
            this.InitializeComponent();
            // Seeds the bound flag from the saved config.
            this.UseiZettle = Globals.Config.UseiZettle;
            isLoaded = true;
            BindingContext = this;
        }

        private void onSettings(object sender, EventArgs e) {
            if (!string.IsNullOrEmpty(TxtAccount.Text)) {
                Globals.Config.iZettleAccount = TxtAccount.Text;
                if (ManagerDB.ConfigSave(Globals.Config))
                    if (DependencyService.Get<iZettle>().EnforcedUserAccount(TxtAccount.Text))
                        DependencyService.Get<iZettle>().Settings(this);
            } else {
                // Empty or null text clears the stored account and passes null to
                // EnforcedUserAccount.
                Globals.Config.iZettleAccount = string.Empty;
                if (ManagerDB.ConfigSave(Globals.Config))
                    if (DependencyService.Get<iZettle>().EnforcedUserAccount(null))
                        DependencyService.Get<iZettle>().Settings(this);
            }
        }

        void onUseiZettleChange(object sender, PropertyChangedEventArgs e) {
            if(isLoaded) {
                // Copies the switch's toggle state into the shared config and saves it; the save
                // result is not checked here.
                Globals.Config.UseiZettle = (sender as Switch).IsToggled;
                ManagerDB.ConfigSave(Globals.Config);
            }
        }

        void btnInfoIzettle(object sender, EventArgs e) {
            Launcher.OpenAsync("https://pos-vendor.example/lector-izettle");
        }
    }
}
