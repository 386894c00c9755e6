/*
 * A popup page built from compiled XAML, with a handler for taps on list items.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticuloSelectPage : PopupPage
    {

        public ArticuloSelectPage()
        {
            // Creates the controls declared in the XAML, so it must run before any of them are
            // used.
            this.InitializeComponent();
        }


        async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
        }

    }
}
