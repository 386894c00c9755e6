/*
 * Code-behind for a page whose layout comes from its build-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Config
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {
        public HelpPage()
        {
            // Builds the XAML-declared elements, so it must run before they are used.
            InitializeComponent();
        }
    }
}
