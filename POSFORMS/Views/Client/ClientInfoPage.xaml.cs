/*
 * A Xamarin.Forms page that edits an existing client or creates a new one, with the page itself as
 * its binding context. The constructor picks the mode: given a client it edits that record, and
 * with none it creates a client with a random 7-character ID and relabels the action button to
 * "Agregar". Two pickers are filled from catalogs and write the chosen key back into the client.
 * Save and delete go through ManagerDB and pop the page only when the database call succeeds.
 */
using System;
using System.Collections.Generic;
using POS_FORMS.Factura;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Client
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientInfoPage : ContentPage
    {
        /// <summary>
        /// Called with the new client after a successful add and then cleared, so it fires at most
        /// once; edits never call it.
        /// </summary>
        public EventHandler<object> CallBack;

        /// <summary>
        /// Points at this page while it is shown: set by both constructors and by OnAppearing, and
        /// reset to null by OnDisappearing.
        /// </summary>
        public static ClientInfoPage window { get; private set; }

        private bool isEdit;

        private POS_FORMS.Clients _client;
        public POS_FORMS.Clients client
        {
            get { return _client; }
            // Raises a property change so bindings refresh when the whole client object is
            // replaced.
            set { _client = value; OnPropertyChanged(nameof(client)); }
        }

        private Command _onShowNotesCommand;
        public Command onShowNotesCommand
        {
            // Created on first read and reused by later reads.
            get { return _onShowNotesCommand ?? (_onShowNotesCommand = new Command(async () => await onShowNotes())); }
        }

        private async System.Threading.Tasks.Task onShowNotes()
        {
            await this.Navigation.PushAsync(new ClientInfoNotes(client));
        }

        public ClientInfoPage(Clients item)
        {
            InitializeComponent();
            client = item;
            isEdit = true;
            BindingContext = this;
            LoadCatalogos();
            window = this;
        }

        public ClientInfoPage()
        {
            InitializeComponent();
            client = new Clients { ClientID = Globals.RandomString(7) };
            isEdit = false;
            BtnAction.Text = "Agregar";
            BindingContext = this;
            LoadCatalogos();
            window = this;
        }

        private void LoadCatalogos()
        {
            // Uso CFDI
            var usosCFDI = CatalogoUsoCFDI.Catalogo();
            PickerUsoCFDI.ItemsSource = usosCFDI;
            // An empty UsoCFDI is matched as "G03"; if no catalog entry has that key, the first
            // entry is selected.
            int idxUso = usosCFDI.FindIndex(x => x.Clave == (string.IsNullOrEmpty(client.UsoCFDI) ? "G03" : client.UsoCFDI));
            PickerUsoCFDI.SelectedIndex = idxUso >= 0 ? idxUso : 0;

            // Régimen Fiscal
            var regimenes = CatalogoRegimen.Catalogo();
            PickerRegimen.ItemsSource = regimenes;
            int claveReg = 0;
            // A null regime is parsed as "0", and TryParse leaves claveReg at 0 for non-numeric
            // text. If no catalog entry matches, the picker is left with no selection (-1) instead
            // of defaulting.
            int.TryParse(client.FiscalRegime ?? "0", out claveReg);
            int idxReg = regimenes.FindIndex(x => x.Clave == claveReg);
            PickerRegimen.SelectedIndex = idxReg >= 0 ? idxReg : -1;
        }

        void onUsoCFDIChanged(object sender, EventArgs e)
        {
            // A cleared selection (-1) is ignored, so the client keeps its previous value.
            if (PickerUsoCFDI.SelectedIndex < 0) return;
            var uso = PickerUsoCFDI.SelectedItem as MetogoUso;
            if (uso != null) client.UsoCFDI = uso.Clave;
        }

        void onRegimenChanged(object sender, EventArgs e)
        {
            if (PickerRegimen.SelectedIndex < 0) return;
            var reg = PickerRegimen.SelectedItem as FiscalRegime;
            if (reg != null) client.FiscalRegime = reg.Clave.ToString();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            window = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            window = null;
        }

        async void onDelete(object sender, EventArgs e)
        {
            // The client with ID 1 is protected; onAction refuses to modify it as well.
            if (client.ID == 1)
            {
                await DisplayAlert("Atención", "No puedes eliminar este cliente.", "Ok");
                return;
            }

            if (!await DisplayAlert("Confirmación", "¿Estás seguro que deseas eliminar este usuario?", "Si", "No"))
                return;

            // If the delete fails, the page stays open and no message is shown.
            if (ManagerDB.DelClient(client.ID))
            {
                // Each of the deleted client's invoices gets UserID set to 1. A failed update is
                // skipped silently, and the page pops either way.
                List<POS_FORMS.Invoice> invoices = ManagerDB.GetInvoicesByClientID(client.ID);
                foreach (POS_FORMS.Invoice invoice in invoices)
                {
                    invoice.UserID = 1;
                    if (ManagerDB.InvoiceUpdate(invoice))
                        Console.WriteLine("Nota a Usuario: " + invoice.UserID + " Cambiada.");
                }
                await Navigation.PopAsync();
            }
        }

        async void onAction(object sender, EventArgs e)
        {
            if (client.ID == 1)
            {
                await DisplayAlert("Atención", "No puedes modificar este cliente.", "Ok");
                return;
            }

            if (string.IsNullOrEmpty(client.Name))
            {
                await DisplayAlert("Requerido", "Debes agregar un nombre de cliente.", "Ok");
                return;
            }

            // isEdit was fixed by the constructor: true for an existing client, false for a new
            // one.
            if (isEdit)
                onUpdate();
            else
                onNew();
        }

        async void onUpdate()
        {
            if (!await DisplayAlert("Confirmación", "¿Deseas actualizar la información de este usuario?", "Si", "No"))
                return;
            
            // The name is normalized by UpperCaseFirstCharacter just before it is saved.
            client.Name = Extentions.UpperCaseFirstCharacter(client.Name);
            if (ManagerDB.ClientUpdate(client))
                await Navigation.PopAsync();
        }

        async void onNew()
        {
            if (!await DisplayAlert("Confirmación", "¿Deseas agregar este usuario?", "Si", "No"))
                return;

            client.Name = Extentions.UpperCaseFirstCharacter(client.Name);
            if (ManagerDB.ClientADD(client))
            {
                if (CallBack != null)
                {
                    CallBack(null, client);
                    // Cleared so that adding again from this page does not notify the caller a
                    // second time.
                    CallBack = null;
                }
                await Navigation.PopAsync();
            }
        }
    }
}
