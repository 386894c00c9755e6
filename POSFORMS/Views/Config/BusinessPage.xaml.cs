/*
 * Edits the business record held in Globals.Business and the UseFactura flag in Globals.Config.
 * Save checks both starting numbers against the values captured when the page was built, then
 * stores the record through ManagerDB. The invoicing switch is saved as soon as it changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Config {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessPage : ContentPage {
        /// <summary>
        /// Set on construction and on each appearance, cleared on disappearance, so it is non-null
        /// only while this page is shown.
        /// </summary>
        public static BusinessPage window { get; private set; }

        private Business bussines;
        /// <summary>
        /// Captured once in the constructor, these are the lowest values onSave accepts for the
        /// notes and invoices starting numbers.
        /// </summary>
        private int startNotes;
        private int startFacturas;

        public BusinessPage() {
            InitializeComponent();
            bussines = Globals.Business;
            startNotes = bussines.StartNotes;
            startFacturas = bussines.StartFacturas;
            // Both entries stay locked until their switches are toggled on.
            TxtStartNotes.IsEnabled = false;
            TxtStartFacturas.IsEnabled = false;
            SwUseFactura.IsToggled = Globals.Config.UseFactura;
            BindingContext = bussines;
            window = this;
        }

        async void onSave(object sender, EventArgs e) {
            // The first failed check alerts and returns, so nothing is saved. With startNotes 100,
            // "99" is rejected, while "100" passes because equal values are allowed.
            if (!int.TryParse(TxtStartNotes.Text, out int notes)) {
                await DisplayAlert("Requerido", "Debes colocar un valor iniciar valido para las notas.", "Ok");
                return;
            } else if (notes < startNotes) {
                await DisplayAlert("Requerido", "No puedes colocar un valor iniciar de notas menor al actual", "Ok");
                return;
            }

            if (!int.TryParse(TxtStartFacturas.Text, out int facturas)) {
                await DisplayAlert("Requerido", "Debes colocar un valor iniciar valido para las facturas.", "Ok");
                return;
            } else if (facturas < startFacturas) {
                await DisplayAlert("Requerido", "No puedes colocar un valor iniciar de facturas menor al actual", "Ok");
                return;
            }

            // An alert appears only when SetBusinessConfig returns true. A false result gives no
            // message.
            if (ManagerDB.SetBusinessConfig(bussines)) {
                await DisplayAlert("Actualizado", "Se ha actualizado los datos de tu negocio.", "Ok");
            }
        }

        async void onUseFactura(object sender, ToggledEventArgs e) {
            // The constructor shows the stored value; only a change by the user is saved.
            if (e.Value == Globals.Config.UseFactura)
                return;
            // The in-memory flag changes before saving and stays changed even if ConfigSave
            // returns false.
            Globals.Config.UseFactura = e.Value;
            // Only a successful save that enables invoicing shows an alert. Disabling it saves
            // without a message.
            if (ManagerDB.ConfigSave(Globals.Config) && Globals.Config.UseFactura) {
                await DisplayAlert("Facturación", "La facturación de notas de venta ha sido activada.", "Ok");
            }
        }

        void onSwithNotes(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // This runs on every property change of the switch, so it re-reads IsToggled each
            // time.
            TxtStartNotes.IsEnabled = (sender as Switch).IsToggled;
        }

        void onSwithFacturas(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            TxtStartFacturas.IsEnabled = (sender as Switch).IsToggled;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            window = this;
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            window = null;
        }

    }
}
