/*
 * Shows a client's invoices: the constructor binds the page to the given client, each appearance
 * reloads that client's invoices from ManagerDB into the Notas list under a loading dialog, and
 * tapping an invoice opens its detail page.
 */
using Acr.UserDialogs;
using POS_FORMS.Views.Note;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Client
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientInfoNotes : ContentPage
    {
        private Clients _client;
        public Clients client
        {
            get { return _client; }
            set { _client = value; OnPropertyChanged("client"); }
        }
        
        List<Invoice> invoices = new List<Invoice>();
        public ClientInfoNotes(Clients client)
        {
            InitializeComponent();

            this.client = client;

            BindingContext = client;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the list is queried again when the user comes back from
            // an invoice page.
            onLoadInvoices();
        }

        async Task onLoadInvoices()
        {
            Globals.Dialog.ShowLoading("Cargando Notas...");
            // Brief pause lets the loading dialog appear before the database query runs.
            await Task.Delay(100);
            invoices = ManagerDB.GetInvoicesByClientID(client.ID);
            Notas.ItemsSource = invoices;
            Globals.Dialog.HideLoading();

        }

        async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            // Taps on items that are not Invoice objects do nothing.
            if (!(e.Item is Invoice invoice))
            {
                return;
            }

            await Navigation.PushAsync(new InvoiceInfoPage(invoice));
        }
    }

}
