// Stand-in for Rg.Plugins.Popup (not served): a page shown over the app's pages, closed by PopupNavigation.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>A tap on the dimmed area around the content closes the popup (Rg's default).</summary>
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        /// <summary>
        /// What the screen does on a tap outside the content: closes this popup when
        /// CloseWhenBackgroundIsClicked, through the same removal as PopAsync.
        /// </summary>
        public Task SendBackgroundClick()
        {
            if (!CloseWhenBackgroundIsClicked)
                return Task.CompletedTask;
            return ((PopupNavigationImpl)PopupNavigation.Instance).RemovePageAsync(this);
        }
    }
}
