/*
 * A popup that searches invoices by the search bar's text and lists the matches; tapping a match
 * opens its detail page and closes the popup. Each search replaces the items collection as a
 * whole.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using POS_FORMS.Views.Note;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchInvoicePage : PopupPage
    {
        ObservableCollection<Invoice> items = new ObservableCollection<Invoice>();
        public SearchInvoicePage()
        {
            InitializeComponent();
            Data.ItemsSource = items;
            BindingContext = this;
        }

        async void onSearch(object sender, System.EventArgs e)
        {
            SearchBar searchBar = sender as SearchBar;
            if (searchBar != null)
            {
                // A new collection is built for each search, so the list must be pointed at it
                // again; reassigning only the field would leave the old results showing.
                items = new ObservableCollection<Invoice>(ManagerDB.GetFilterInvoice(searchBar.Text));
                Data.ItemsSource = items;
            }
        }

        async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            Invoice invoiceDetail = e.Item as Invoice;
            if (invoiceDetail != null)
            {
                Globals.Dialog.ShowLoading("Abriendo Nota...");

                // The detail page is pushed before the popup is popped, and the loading indicator
                // stays up through both awaits.
                await Navigation.PushAsync(new InvoiceInfoPage(invoiceDetail)); 
                
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                Globals.Dialog.HideLoading();
            }
        }

        async void onClose(object sender, System.EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }
}
