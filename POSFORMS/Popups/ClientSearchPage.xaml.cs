/*
 * Shows a popup where the user searches clients by name and picks one, passing the tapped item to
 * a callback before closing. The static window property tracks the shown instance: it is set on
 * construction and appearing and cleared on disappearing. Each search replaces the list bound to
 * Data.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientSearchPage : PopupPage
    {
        /// <summary>
        /// Receives the tapped item as its second argument, at most once per assignment.
        /// </summary>
        public EventHandler<Object> CallBack;
        public static ClientSearchPage window { get; private set; }

        private List<Clients> items = new List<Clients>();

        public ClientSearchPage()
        {
            InitializeComponent();
            Data.ItemsSource = items;
            BindingContext = this;
            window = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            window = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            window = null;
        }

        private async void onSearchBar(object sender, EventArgs e)
        {
            // Null or empty text keeps the previous results listed.
            if (sender is SearchBar s && !String.IsNullOrEmpty(s.Text))
            {
                items = ManagerDB.FilterClientByName(s.Text);
                // The filter returns a new list, so the view must be rebound to show it.
                Data.ItemsSource = items;
            }
        }
        private async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            if (CallBack != null)
            {
                CallBack.Invoke(null, e.Item);
                // Clearing stops a second tap, made before the pop finishes, from firing the
                // callback again.
                CallBack = null;
            }
            await PopupNavigation.Instance.PopAsync();
        }

        private async void onBack(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
