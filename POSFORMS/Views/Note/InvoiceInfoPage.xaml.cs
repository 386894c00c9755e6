/*
 * Shows one sale note (Invoice) with its item history and lets the user change its payment state,
 * record payments, print it, open its map, send it by email, edit its annotations, and stamp or
 * download an electronic invoice for it. The page is its own BindingContext, so the XAML binds to
 * the lazily created Command properties and to invoice. Actions that need permission first open an
 * AccessPage popup, and its CallBack hands the user back to a matching handler. State changes
 * alter invoice in memory and then persist it through onSaveNote, which restores the old values if
 * the update fails; NotaStatus keeps the action button in step with Paid.
 */
using System.Collections.Generic;
using POS_FORMS.Popups;
using POS_FORMS.Print;
using POS_FORMS.Views.Maps;
using POS_FORMS.Pdfs;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Note
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoiceInfoPage : ContentPage, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the most recently constructed instance, because the constructor assigns it;
        /// nothing in this class clears it.
        /// </summary>
        public static InvoiceInfoPage window { get; private set; }

        private Invoice _invoice;
        private Command _onSeeAnotationsCommand = null;
        private Command _onPrintItemCommand = null;
        private Command _onMapCommand = null;
        private Command _onAbonos = null;
        private Command _onSendEmailCommand = null;
        private Command _onFacturarCommand = null;

        public Command onSeeAnotationsCommand
        {
            // Each command is created on its first get and the same instance is returned
            // afterwards; the other command properties follow the same pattern.
            get { return _onSeeAnotationsCommand != null ? _onSeeAnotationsCommand : _onSeeAnotationsCommand = new Command(async () => { await onSeeAnotations();}); }
        }

        public Invoice invoice
        {
            get { return _invoice; }
            // Notifies only when the whole invoice object is replaced, not when its fields change.
            set { _invoice = value; OnPropertyChanged("invoice"); }
        }

        public Command onPrintItemCommand
        {
            get { return _onPrintItemCommand != null ? _onPrintItemCommand : _onPrintItemCommand = new Command(async () => { await onPrint(); }); }
        }

        public Command onMapCommand
        {
            get { return _onMapCommand != null ? _onMapCommand : _onMapCommand = new Command(async () => { await onMap(); }); }
        }

        public Command onAbonos
        {
            get { return _onAbonos != null ? _onAbonos : _onAbonos = new Command(async () => { await onAbono(); }); }
        }

        public Command onSendEmailCommand
        {
            get { return _onSendEmailCommand != null ? _onSendEmailCommand : _onSendEmailCommand = new Command(async () => { await onSendEmail(); }); } 
        }

        public Command onFacturarCommand
        {
            get { return _onFacturarCommand != null ? _onFacturarCommand : _onFacturarCommand = new Command(async () => { await onFacturar(); }); }
        }

        async System.Threading.Tasks.Task onFacturar()
        {
            // Checks run in order: the note must be paid, then invoicing must be enabled, then an
            // already invoiced note opens the options sheet instead of being stamped again, so the
            // supervisor code is requested only for a first stamping.
            if (invoice.Paid != 1)
            {
                await DisplayAlert("Requerido", "Solo se pueden facturar notas de venta pagadas.", "Ok");
                return;
            }

            if (!Globals.Config.UseFactura)
            {
                await DisplayAlert("Facturación desactivada", "La facturación está desactivada.\n\nActívala en: Configuración > Datos del negocio > Facturación.", "Ok");
                return;
            }

            if (invoice.Facturado != 0)
            {
                await onOpcionesFactura();
                return;
            }

            // A non-null AccessPage.window means an access popup is already open, so the tap does
            // nothing rather than stacking a second popup.
            if (AccessPage.window == null)
            {
                AccessPage popup = new AccessPage("Código de acceso", UserAccess.Supervisor);
                popup.CallBack += onBackAcessFacturar;
                await PopupNavigation.Instance.PushAsync(popup);
            }
        }

        async void onBackAcessFacturar(object sender, Users e)
        {
            // Access levels below Supervisor are rejected even after a valid code has been entered.
            if (e.Access < (int)UserAccess.Supervisor)
            {
                await DisplayAlert("Permiso denegado", "Solo un Supervisor o Administrador puede facturar.", "Ok");
                return;
            }

            // If the client lookup throws, stamping still goes ahead with a null client.
            Clients client = null;
            try
            {
                client = ManagerDB.GetClientByID(invoice.UserID);
            }
            catch
            {
                client = null;
            }

            Globals.Dialog.ShowLoading("Timbrando factura...");
            Factura.FacturaResultado r = await Factura.Facturar.Start(invoice, client);
            Globals.Dialog.HideLoading();

            if (!r.Success)
            {
                // Falls back to the title "Error" when the result carries no title.
                await DisplayAlert(r.Title ?? "Error", r.Message, "Ok");
                return;
            }

            await DisplayAlert("Factura exitosa",
                "La factura fue timbrada correctamente.\n\nFolio: " + r.Folio + "\nUUID: " + r.Uuid,
                "Ok");

            await onOpcionesFactura();
        }

        async System.Threading.Tasks.Task onOpcionesFactura()
        {
            // The UUID line is added only when a UUID is present; choosing "Cancelar" or
            // dismissing the sheet matches no branch, so nothing happens.
            string accion = await DisplayActionSheet("Factura " + invoice.FacturaCode + (string.IsNullOrEmpty(invoice.Uuid) ? "" : "\nUUID: " + invoice.Uuid), "Cancelar", null,
                "Descargar XML", "Descargar PDF", "Imprimir ticket CFDI");

            if (accion == "Descargar XML")
                await onDescargarFactura("XML");
            else if (accion == "Descargar PDF")
                await onDescargarFactura("PDF");
            else if (accion == "Imprimir ticket CFDI")
                await onPrint();
        }

        async System.Threading.Tasks.Task onDescargarFactura(string formato)
        {
            try
            {
                Globals.Dialog.ShowLoading("Descargando " + formato + "...");
                // Requests the stamped document by Factura_id in the given format ("XML" or
                // "PDF").
                var res = await new Factura.FacturAPI().Factura_Download(invoice.Factura_id, formato);
                Globals.Dialog.HideLoading();

                if (res == null || string.IsNullOrEmpty(res.Content))
                {
                    await DisplayAlert("Error de descarga", "No se pudo descargar la factura.\nVerifique su conexión a internet.", "Ok");
                    return;
                }

                // The response content is treated as base64; malformed content throws here and
                // ends up in the catch below.
                byte[] bytes = System.Convert.FromBase64String(res.Content);
                string ext = formato == "PDF" ? "pdf" : "xml";

                // Files go into a "Facturas" folder under the app documents; CreateDirectory does
                // nothing if the folder already exists, and WriteAllBytes overwrites an earlier
                // download with the same FacturaCode and extension.
                string carpeta = System.IO.Path.Combine(Preferences.AppDocuments, "Facturas");
                System.IO.Directory.CreateDirectory(carpeta);
                string ruta = System.IO.Path.Combine(carpeta, "Factura_" + invoice.FacturaCode + "." + ext);
                System.IO.File.WriteAllBytes(ruta, bytes);

                await DisplayAlert("Descargado", "Archivo guardado en:\n" + ruta, "Ok");
            }
            catch (System.Exception)
            {
                // Also hides the loading dialog when the exception came from the download call,
                // before the HideLoading above could run.
                Globals.Dialog.HideLoading();
                await DisplayAlert("Error", "No se pudo guardar la factura.", "Ok");
            }
        }

        async System.Threading.Tasks.Task onSendEmail()
        {
            await Navigation.PushAsync(new InvoicePlantilla(invoice));
        }

        /// <summary>
        /// Replaced from the database every time the page appears, and passed to AbonosPage as the
        /// note's items.
        /// </summary>
        public List<Historial> Items = new List<Historial>();
        public InvoiceInfoPage(Invoice item)
        {
            InitializeComponent();
            // The cell template receives both the list view and this page through parentValues.
            Data.ItemTemplate = new DataTemplate(new ItemCellTemplate { parentValues = new object[] { Data, this }, root = this }.LoadDataTemplate);
            window = this;
            invoice = item;
            Title = "Nota " + invoice.InvoiceCode;
            NotaStatus();
            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited; the load still completes before OnAppearing returns, because
            // onLoadHistorial contains no await.
            onLoadHistorial();
        }

        async System.Threading.Tasks.Task onLoadHistorial()
        {
            Items = ManagerDB.GetItemsInvoice(invoice.ID);
            Data.ItemsSource = Items;
        }

        async System.Threading.Tasks.Task onPrint()
        {
            // Shows the wait overlay for the duration of the print and hides it once printing
            // finishes.
            WaitPage.layout.IsVisible = true;
            PrintInvoice print = new PrintInvoice(invoice);
            await print.Print(false);
            WaitPage.layout.IsVisible = false;
        }

        async System.Threading.Tasks.Task onAbono()
        {
            AbonosPage page = new AbonosPage(invoice,Items);
            // The callback redraws the button once the payments page reports a change, for example
            // when the note becomes fully paid.
            page.CallBack += AbonoCallback;
            await Navigation.PushAsync(page);
        }

        void AbonoCallback(object sender, object e)
        {
            NotaStatus();
        }

        void onItemCommand(object sender, ItemTappedEventArgs e)
        {

        }

        /// <summary>
        /// Any Paid value other than 1 shows "Abonar", including the 2 (cancelled) and 3 (refunded)
        /// values set below.
        /// </summary>
        public void NotaStatus()
        {
            if(invoice.Paid == 1)
            {
                BtnAction.Text = "Pagado";
                BtnAction.BackgroundColor = Color.FromHex("#30D058");
            }
            else
            {
                BtnAction.Text = "Abonar";
                BtnAction.BackgroundColor = Colors.Yellow;
            }
        }

        async void onAction(object sender, System.EventArgs e)
        {
            // Setting a paid note back to pending requires an Administrador code, while opening
            // the payments page for an unpaid note needs only a Usuario code.
            if(invoice.Paid == 1)
            {
                if(AccessPage.window == null)
                {
                    AccessPage popup = new AccessPage("Codigo de acceso", UserAccess.Administrador);
                    popup.CallBack += onBackAcessPendiente;
                    await PopupNavigation.Instance.PushAsync(popup);
                }
            }
            else
            {
                if (AccessPage.window == null)
                {
                    AccessPage popup = new AccessPage("Codigo de acceso", UserAccess.Usuario);
                    popup.CallBack += onBackAcessAction;
                    await PopupNavigation.Instance.PushAsync(popup);
                }
            }
        }

        async void onBackAcessPendiente(object sender, Users e)
        {
            if (!await DisplayAlert("Confirmar", "¿Está seguro que desea cambiar a estado pendiente esta nota?", "Si", "No"))
            {
                return;
            }
            // Keeps the previous Paid and Moneys values so onSaveNote can restore them if the
            // update fails.
            var paid = invoice.Paid;
            var moneys = invoice.Moneys;
            invoice.Paid = 0;
            // Going back to pending also clears the recorded money data, unlike the refund and
            // cancel paths, which keep it.
            invoice.Moneys = string.Empty;
            onSaveNote(paid, moneys);
        }

        async void onBackAcessAction(object sender, Users e)
        {
            AbonosPage page = new AbonosPage(invoice,Items);
            page.CallBack += AbonoCallback;
            await Navigation.PushAsync(page);
            // Runs as soon as the payments page has been pushed, not when it closes; changes made
            // there reach the button through AbonoCallback.
            NotaStatus();
        }

        async void onReembolso(object sender, System.EventArgs e)
        {
            if (!await DisplayAlert("Confirmar", "¿Está seguro que desea reembolsar esta nota de venta?", "Si", "No"))
            {
                return;
            }
            var paid = invoice.Paid;
            // A refund is stored as Paid = 3, with Moneys unchanged.
            invoice.Paid = 3;
            onSaveNote(paid, invoice.Moneys);
        }
        
        async void onCancel(object sender, System.EventArgs e)
        {
            if (!await DisplayAlert("Confirmar", "¿Está seguro que desea cancelar esta nota?", "Si", "No"))
            {
                return;
            }
            var paid = invoice.Paid;
            // A cancellation is stored as Paid = 2, with Moneys unchanged.
            invoice.Paid = 2;
            onSaveNote(paid, invoice.Moneys);
        }

        /// <summary>
        /// Receives the values from before the change as its restore point; callers do not wait for
        /// it because it is async void.
        /// </summary>
        async void onSaveNote(int paid, string moneys)
        {
            // The button is refreshed only when the database update succeeds; on failure the note
            // gets back the state it had before.
            if(ManagerDB.InvoiceUpdate(invoice))
            {
                NotaStatus();
            }
            else
            {
                invoice.Paid = paid;
                invoice.Moneys = moneys;
                await DisplayAlert("Error", "No fue posible guardar la nota.", "Ok");
            }
        }

        async System.Threading.Tasks.Task onMap()
        {
            await Navigation.PushAsync(new InvoiceMap(invoice));
        }

        async System.Threading.Tasks.Task onSeeAnotations()
        {
            // The popup opens with the current description, and onNoteBack stores whatever text it
            // returns.
            NoteAnotation popup = new NoteAnotation(invoice.Description);
            popup.CallBack += onNoteBack;
            await PopupNavigation.Instance.PushAsync(popup);
        }

        void onNoteBack(object sender, object e)
        {
            // Overwrites the description with the popup result and saves it straight away; unlike
            // onSaveNote, nothing is restored if the save fails.
            invoice.Description = e.ToString();
            ManagerDB.InvoiceUpdate(invoice);
        }
    }
}
