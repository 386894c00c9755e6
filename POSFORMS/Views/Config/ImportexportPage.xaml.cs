/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Config
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportexportPage : ContentPage
	{
        public ImportexportPage ()
		{
			// Loads the page's XAML controls; without this call the page shows nothing.
			InitializeComponent ();
		}
	}
}
