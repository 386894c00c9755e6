using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemSearchPage : PopupPage
    {
        /// <summary>
        /// Gets the tapped item as its second argument; it is cleared after one call, so each
        /// assignment delivers at most one selection.
        /// </summary>
        public EventHandler<object> CallBack;

        private List<Inventario> items = new List<Inventario>();

        public ItemSearchPage()
        {
            InitializeComponent();
            Data.ItemsSource = items;
            BindingContext = this;
        }

        private async void onSearchBar(object sender, EventArgs e)
        {
            SearchBar searchBar = sender as SearchBar;
            // Empty or cleared text keeps the previous results instead of resetting the list.
            if (searchBar != null && !string.IsNullOrEmpty(searchBar.Text))
            {
                // Each search replaces the list, and reassigning ItemsSource makes the view show
                // the new one.
                items = ManagerDB.FilterArticulo(searchBar.Text);
                Data.ItemsSource = items;
            }
        }

        private async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            if (CallBack != null)
            {
                CallBack.Invoke(null, e.Item);
                CallBack = null;
            }
            // Closes the popup even when no callback was set.
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void onBack(object sender, EventArgs e)
        {
            // Closes without sending any selection.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
