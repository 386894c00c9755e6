/*
 * Code-behind for a Xamarin.Forms view whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Default
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsPageDefault : ContentView
    {
        public ReportsPageDefault ()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent ();
        }
    }
}
