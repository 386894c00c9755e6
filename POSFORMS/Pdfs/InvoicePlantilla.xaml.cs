/*
 * Shows one invoice with its line items, client and business details, and can email that invoice
 * to the client as a PDF. The constructor stores the invoice, then loads the business, the items
 * and the client from ManagerDB before it sets the page as its own binding context. GeneratePDF
 * first checks that the client has an email address. It then renders mainGrid to a PDF, saves it
 * through the platform IPdfSave service and sends the file as an attachment.
 */
using Acr.UserDialogs;
using PdfSharp.Xamarin.Forms;
using PdfSharpCore;
using PdfSharpCore.Pdf;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Pdfs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoicePlantilla : ContentPage, INotifyPropertyChanged
    {
        private Invoice _invoice;
        /// <summary>
        /// Each setter raises OnPropertyChanged so that XAML bindings to Invoice, Client and Shop
        /// refresh when the value is replaced.
        /// </summary>
        public Invoice Invoice
        {
            get { return _invoice; }
            set { _invoice = value; OnPropertyChanged(nameof(Invoice)); }
        }

        private Clients _client;
        public Clients Client
        {
            get { return _client; }
            set { _client = value; OnPropertyChanged(nameof(Client)); }
        }

        private Business _shop;
        public Business Shop
        {
            get { return _shop; }
            set { _shop = value; OnPropertyChanged(nameof(Shop)); }
        }

        public ObservableCollection<Historial> Items = new ObservableCollection<Historial>();

        /// <summary>
        /// Invoice must be assigned before LoadInvoice runs, because LoadInvoice reads Invoice.ID
        /// and Invoice.UserID.
        /// </summary>
        public InvoicePlantilla(Invoice invoice)
        {
            InitializeComponent();
            Invoice = invoice;

            Shop = ManagerDB.GetBusiness();
            LoadInvoice();

            BindingContext = this;
        }

        private void LoadInvoice()
        {
            Items = new ObservableCollection<Historial>(ManagerDB.GetItemsInvoice(Invoice.ID));
            Client = ManagerDB.GetClientByID(Invoice.UserID);
            // Items is a plain field that this method replaces with a new collection, so the list
            // is handed to Hitems directly rather than through a binding.
            Hitems.ItemsSource = Items;
        }


        private async void GeneratePDF(object sender, EventArgs e)
        {
            try
            {
                // A null Client throws here, and the catch block reports it as a failed send.
                if (string.IsNullOrEmpty(Client.Email))
                {
                    await DisplayAlert("Requerido", "El cliente que intentas enviar esta nota, no cuenta con un correo.", "OK");
                    return;
                }

                // The page's visible grid is rendered into a single A4 portrait document.
                PdfDocument document = PDFManager.GeneratePDFFromView(this.mainGrid, PageOrientation.Portrait, PdfSharpCore.PageSize.A4, true);

                string filePath = DependencyService.Get<Interface.IPdfSave>().Save(document, "SinglePage.pdf");
                // The email is sent only when the save returned a path to an existing file;
                // otherwise the user is told the note was not sent.
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    EmailDefault email = new EmailDefault();
                    email.To = Client.Email;
                    email.Subject = "TeltelinPOS - Nota: " + Invoice.InvoiceCode;
                    email.Body = "<b>Gracias por su compra, a continuacion se le adjuntara un archivo pdf con la nota de venta.</b>";

                    Globals.Dialog.ShowLoading("Enviando correo...");
                    bool sent = await email.Send(filePath);
                    Globals.Dialog.HideLoading();
                    // A successful send returns quietly, while a failed one falls through to the
                    // shared error alert below.
                    if (sent)
                        return;
                }
                await DisplayAlert("Error", "No fue posible enviar la nota por correo.", "OK");
            }
            catch (Exception)
            {
                // Closes the loading dialog if Send threw after ShowLoading, and tells the user
                // the note was not sent.
                Globals.Dialog.HideLoading();
                await DisplayAlert("Error", "No fue posible enviar la nota por correo.", "OK");
            }
        }

    }
}
