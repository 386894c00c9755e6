/*
 * Shows a popup listing the subitems of a parent inventory item, loaded from the database, with
 * each unit count reduced by the units already in the current sale. Tapping a subitem adds one
 * unit of it to the active sell page, which is the phone or default layout, and then closes the
 * popup. The close button only closes it.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemGroupSelectPage : PopupPage
    {
        Inventario owner;

        private string _caption;

        public string Caption
        {
            set
            {
                _caption = value;
                // Raising the change lets bindings on Caption refresh, since the page is its own
                // BindingContext.
                OnPropertyChanged(nameof(Caption));
            }

            get
            {
                return _caption;
            }
        }

        ObservableCollection<Inventario> items = new ObservableCollection<Inventario>();

        public ItemGroupSelectPage(Inventario owner)
        {
            InitializeComponent();
            this.owner = owner;
            Caption = this.owner.Description;
            items = new ObservableCollection<Inventario>(ManagerDB.GetSubitems(owner.Id));
            Data.ItemsSource = items;
            // This must run after items is filled, because it adjusts the same objects the list
            // shows.
            UpdateCurrentUnits();
            BindingContext = this;
        }

        private void UpdateCurrentUnits()
        {
            if (Globals.isPhone())
            {
                foreach (var item in items)
                {
                    var itemSale = POS_FORMS.Views.Phone.SellPagePhone.SellItems.Where(x => x.Id == item.Id).FirstOrDefault();
                    // Only the first matching sale line is subtracted. For example, a stock of 10
                    // with 3 in the sale shows 7.
                    if (itemSale != null)
                        item.Units = item.Units - itemSale.Units;
                }
            }
            else
            {
                foreach (var item in items)
                {
                    var itemSale = POS_FORMS.Views.Default.SellPageDefault.SellItems.Where(x => x.Id == item.Id).FirstOrDefault();
                    if (itemSale != null)
                        item.Units = item.Units - itemSale.Units;
                }
            }
        }

        private async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as Inventario;
            if (item != null)
            {
                // The tapped object itself is renamed, so an owner "Shirt" and subitem "Red" go to
                // the sale as "Shirt - Red".
                item.Description = owner.Description + " - " + item.Description;
                if (Globals.isPhone())
                    await POS_FORMS.Views.Phone.SellPagePhone.window.ItemToSell(item, 1);
                else
                    await POS_FORMS.Views.Default.SellPageDefault.window.ItemToSell(item, 1);

                // The popup closes only after ItemToSell has finished.
                await PopupNavigation.Instance.PopAsync();
            }
        }

        private async void onClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
