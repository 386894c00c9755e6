/*
 * Shows the shared pending-sell list in a popup; tapping an entry passes it to a one-shot callback
 * and closes the popup, while back only closes it.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SellStorePage : Rg.Plugins.Popup.Pages.PopupPage
	{
        public EventHandler<object> CallBack;

		public SellStorePage()
		{
			InitializeComponent();

            Data.ItemsSource = Globals.SellPendings;
            BindingContext = this;

		}

        async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            if(CallBack != null){
                CallBack(null, e.Item);
                // Clearing the handler means a second tap before the pop completes cannot fire it
                // again.
                CallBack = null;
            }

            await PopupNavigation.Instance.PopAsync();
        }




        async void onBack(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
