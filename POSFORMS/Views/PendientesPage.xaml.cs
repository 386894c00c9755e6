using POS_FORMS.Views.Note;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views
{
    /// <summary>
    /// The notes not paid yet (Paid 0), newest first; a tap opens the note.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendientesPage : ContentPage
    {
        public static PendientesPage window { get; private set; }

        public PendientesPage()
        {
            InitializeComponent();
            window = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloaded on every appearance, so a note paid meanwhile leaves the list.
            Data.ItemsSource = ManagerDB.GetInvoicePendientes();
            window = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            window = null;
        }

        async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is Invoice invoice)
                await Navigation.PushAsync(new InvoiceInfoPage(invoice));
        }
    }
}
