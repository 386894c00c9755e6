/*
 * Shows and saves the business's tax settings, binding the page to the object held in
 * Globals.Config. Saving goes through ManagerDB.ConfigSave, and a static window reference is kept
 * only while the page is shown.
 */
using FFImageLoading.Forms;
using Plugin.Settings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Config {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaxesPage : ContentPage {

        #region "Global vars"

        /// <summary>
        /// Set by the constructor and OnAppearing, and reset to null in OnDisappearing.
        /// </summary>
        public static TaxesPage window { get; private set; }
        private POS_FORMS.Config _item;
        public POS_FORMS.Config item {
            get { return _item; }
            set { _item = value; OnPropertyChanged(nameof(item)); }
        }

        #endregion

        #region "Init"

        public TaxesPage() {
            InitializeComponent();

            item = Globals.Config;
            BindingContext = item;
            window = this;
        }
        #endregion

        #region "Events"

        async void onHelp(object sender, EventArgs e) {
            await DisplayAlert("Ayuda", "Coloque el porcentaje de impuesto que utilizará su negocio.", "OK");
        }

        async void onSave(object sender, EventArgs e) {
            // When ConfigSave returns false, the page stays open without any message.
            if (ManagerDB.ConfigSave(item)) await Navigation.PopAsync();
        }
        #endregion

        protected override void OnAppearing() {
            base.OnAppearing();
            window = this;
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            // Cleared so window is null while this page is not displayed.
            window = null;
        }

    }

}
