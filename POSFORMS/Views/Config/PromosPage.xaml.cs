/*
 * Defines a compiled XAML content page whose layout lives entirely in markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Config
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PromosPage : ContentPage
	{
		public PromosPage ()
		{
			// Builds the controls declared in the page's XAML.
			InitializeComponent ();
		}
	}
}
