/*
 * A ContentView whose whole layout is defined in its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Phone
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReportsPagePhone : ContentView
	{
		public ReportsPagePhone ()
		{
			// Loads the XAML-defined children; without this call the view stays empty.
			InitializeComponent ();
		}
	}
}
