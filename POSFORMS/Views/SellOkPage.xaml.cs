/*
 * Shows the result of a completed sale and offers follow-up actions. The constructor clears the
 * pending sale, calls Printer.OpenGabeta, optionally starts printing the invoice, logs the sale
 * and may save system state. On first appearance the page can ask to stamp a factura; a supervisor
 * access popup's callback then calls Facturar.Start. Commands and click handlers push the note,
 * printer, PDF email or new-sale pages, or pop to the root.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using POS_FORMS.Print;
using POS_FORMS.Popups;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SellOkPage : ContentPage, System.ComponentModel.INotifyPropertyChanged
    {
        private Invoice _invoice;
        /// <summary>
        /// Set on the first OnAppearing so the factura question is asked at most once per page
        /// instance, even when returning from pages this one pushes.
        /// </summary>
        private bool _isAskFactura = false;

        #region Commands
        private Command _onViewNoteCommand;
        private Command _onPrintersCommand;
        private Command _onSendEmailCommand;
        private Command _onExitCommand;
        #endregion

        /// <summary>
        /// Raises a change notification so bindings refresh, since the page is its own
        /// BindingContext.
        /// </summary>
        public Invoice invoice
        {
            get { return _invoice; }
            set
            {
                _invoice = value;
                OnPropertyChanged("invoice");
            }
        }

        #region Commands Definitions
        /// <summary>
        /// Each command is created on first access and cached in its backing field.
        /// </summary>
        public Command onViewNoteCommand => this._onViewNoteCommand ?? (this._onViewNoteCommand = new Command(async () => await this.onViewNote()));

        private async Task onViewNote()
        {
            await Navigation.PushAsync(new POS_FORMS.Views.Note.InvoiceInfoPage(invoice));
        }

        public Command onPrintersCommand => this._onPrintersCommand ?? (this._onPrintersCommand = new Command(async () => await this.onPrinters()));

        private async Task onPrinters()
        {
            await Navigation.PushAsync(new POS_FORMS.Views.Config.PrintersPage());
        }

        public Command onSendEmailCommand => this._onSendEmailCommand ?? (this._onSendEmailCommand = new Command(async () => await this.onSendEmail()));

        private async Task onSendEmail()
        {
            await Navigation.PushAsync(new POS_FORMS.Pdfs.InvoicePlantilla(invoice));
        }

        public Command onExitCommand => this._onExitCommand ?? (this._onExitCommand = new Command(async () => await this.onExit()));

        private async Task onExit()
        {
            await Navigation.PopToRootAsync();
        }
        #endregion

        public SellOkPage(Invoice invoice)
        {
            InitializeComponent();
            this.invoice = invoice;
            // The page binds to itself, so XAML bindings read invoice and the command properties
            // directly.
            this.BindingContext = this;

            // The finished sale is discarded from SellPage's pending state before any printing or
            // navigation.
            SellPage.DeleteSellPending();
            SellPage.ClearVenta();

            POS_FORMS.Bluetooth.Printer.OpenGabeta();

            if (Globals.Config.isAutoPrint)
            {
                // Constructors cannot await, so printing runs in the background while the
                // constructor continues to the log line.
                AutoPrint();
            }

            // The {0:C} format renders the total as currency using the current culture.
            LOG.Write("Nota " + invoice.InvoiceCode + " venta: " + string.Format("{0:C}", invoice.Total), "");

            // Counted once per sale, not again each time the page comes back to the front.
            onSellScreen();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AskFactura();
        }

        private async void AskFactura()
        {
            if (_isAskFactura) return;
            _isAskFactura = true;

            // The question is asked only when Paid is 1, factura use is enabled and Facturado is
            // 0; any other value returns silently.
            if (invoice.Paid != 1) return;
            if (!Globals.Config.UseFactura) return;
            if (invoice.Facturado != 0) return;

            bool answer = await DisplayAlert("Facturar", "¿Deseas facturar esta venta?", "Si", "No");
            if (!answer) return;

            // The access popup is pushed only when AccessPage.window is null; otherwise a "Si"
            // answer leads to nothing.
            if (AccessPage.window == null)
            {
                var access = new AccessPage("Código de acceso", UserAccess.Supervisor);
                access.CallBack += onBackAcessFacturar;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(access);
            }
        }

        private async void onBackAcessFacturar(object sender, Users e)
        {
            // Any access level numerically below Supervisor is refused; higher levels pass.
            if (e.Access < (int)UserAccess.Supervisor)
            {
                await DisplayAlert("Permiso denegado", "Solo un Supervisor o Administrador puede facturar.", "Ok");
                return;
            }

            Clients cliente = null;
            // If the client lookup throws, cliente stays null and Facturar.Start still runs with
            // it.
            try
            {
                cliente = ManagerDB.GetClientByID(invoice.UserID);
            }
            catch { cliente = null; }

            Globals.Dialog.ShowLoading("Timbrando factura...");
            var resultado = await Factura.Facturar.Start(invoice, cliente);
            Globals.Dialog.HideLoading();

            // On failure the result's Title is shown, or "Error" when it is null.
            if (!resultado.Success)
            {
                await DisplayAlert(resultado.Title ?? "Error", resultado.Message, "Ok");
                return;
            }

            await DisplayAlert("Factura exitosa", "La factura fue timbrada correctamente.\n\nFolio: " + resultado.Folio + "\nUUID: " + resultado.Uuid, "Ok");
        }

        private void onSellScreen()
        {
            // System state is saved only when FullAccess is false.
            if (!Globals.FullAccess)
                Globals.SaveSystem();
        }

        private async void onNewSell(object sender, EventArgs e)
        {
            // Restaurant mode starts the next sale from the tables view rather than the sell page.
            if (Globals.Config.UserRestaurant)
            {
                await Navigation.PushAsync(new TablesView());
            }
            else
            {
                await Navigation.PushAsync(new SellPage());
            }
        }

        private async void onPrintComanda(object sender, EventArgs e)
        {
            // The wait overlay covers the page while the comanda prints.
            WaitPage.layout.IsVisible = true;
            PrintComanda print = new PrintComanda(invoice);
            await print.Print(false);
            WaitPage.layout.IsVisible = false;
        }

        /// <summary>
        /// Manual printing reuses AutoPrint but awaits it.
        /// </summary>
        private async void onPrint(object sender, EventArgs e)
        {
            await AutoPrint();
        }

        private async Task AutoPrint()
        {
            WaitPage.layout.IsVisible = true;
            PrintInvoice print = new PrintInvoice(invoice);
            await print.Print(false);
            WaitPage.layout.IsVisible = false;
        }
    }
}
