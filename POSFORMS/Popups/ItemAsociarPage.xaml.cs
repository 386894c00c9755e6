/*
 * Popup for searching inventory and picking an item other than the one it was opened with. Each
 * non-empty search refills the bound list from the database, leaving out the starting item.
 * Tapping a row passes that item to CallBack once and then closes the popup.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemAsociarPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ObservableListCollection<Inventario> Items { get => _items; set { _items = value; OnPropertyChanged(nameof(Items)); } }

        public EventHandler<Inventario> CallBack;

        ObservableListCollection<Inventario> _items = new ObservableListCollection<Inventario>();

        Inventario Item;

        public ItemAsociarPage(Inventario item)
        {
            InitializeComponent();
            Item = item;
            // Binding the collection once works because the search clears and refills this same
            // instance rather than replacing it.
            Data.ItemsSource = Items;
            BindingContext = this;
        }

        private async void onClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        void onSearchBar(object sender, EventArgs e)
        {
            var s = sender as SearchBar;

            // An empty or cleared search leaves the previous results in place.
            if (s != null && !string.IsNullOrEmpty(s.Text))
            {
                var list = ManagerDB.FilterForSubArticulo(s.Text);
                Items.Clear();
                foreach (var item in list)
                {
                    if (Item.Id != item.Id)
                    {
                        Items.Add(item);
                    }
                }
            }
        }

        private async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            if (CallBack != null)
            {
                CallBack.Invoke(null, e.Item as Inventario);
                // Clearing the handler makes the selection fire at most once, even if a second tap
                // arrives before the popup has closed.
                CallBack = null;
            }

            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
