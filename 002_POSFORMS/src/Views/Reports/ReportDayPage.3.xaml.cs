using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportDayPage : ContentPage
    {
        /// <summary>
        /// Layout comes from the XAML markup, compiled ahead of time.
        /// </summary>
        public ReportDayPage()
        {
            // Builds the controls declared in markup; must run before they're used.
            InitializeComponent();
        }
    }
}
