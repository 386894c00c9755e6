using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemUnitsPage : PopupPage
    {
        public EventHandler<object> ResultReturn;
        Inventario Item;
        Inventario real;
        public ItemUnitsPage(Inventario _item)
        {
            InitializeComponent();
            Item = _item;
            // Fresh copy from the database: its Units is the stock limit for tracked items. Its
            // Price becomes the line's own unit price, since the line's Price covers its units
            // (a weighed line of 1500 g priced 150 gives 0.10 a gram).
            real = ManagerDB.GetArticulo(Item.Id);
            if (Item.Units != 0) real.Price = Item.Price / Item.Units;
            // Binding to the caller's object lets the entry and buttons write to it directly.
            BindingContext = Item;
        }

        async void onClose(object sender, EventArgs e)
        {
            Inventario InventoryItem = null;
            // On-screen stock lives in a static list on the phone or default sell page, chosen by
            // device type. If no entry matches, stock is left as is. The steps have already moved
            // it, so it is recomputed from the cart rather than lowered by the line's units again.
            if (Globals.isPhone())
                InventoryItem = Views.Phone.SellPagePhone.Items.Where(x => x.Id == Item.Id).FirstOrDefault();
            else
                InventoryItem = Views.Default.SellPageDefault.Items.Find(x => x.Id == Item.Id);

            if (InventoryItem != null)
                InventoryItem.Units = Functions.GetRealCurrentCount(Globals.isPhone() ? Views.Phone.SellPagePhone.SellItems : Views.Default.SellPageDefault.SellItems, Item, Item, true);

            if (ResultReturn != null)
                ResultReturn(null, Item);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        void onMinus(object sender, EventArgs e)
        {
            // Minus stops at 1. Each step hands one unit back to on-screen stock.
            if (Item.Units > 1)
            {
                Item.Units -= 1;
                // Price holds the line total, so a unit price of 2.50 at 3 units gives 7.50.
                Item.Price = real.Price * Item.Units;

                Inventario InventoryItem = null;
                if (Globals.isPhone())
                    InventoryItem = Views.Phone.SellPagePhone.Items.Where(x => x.Id == Item.Id).FirstOrDefault();
                else
                    InventoryItem = Views.Default.SellPageDefault.Items.Find(x => x.Id == Item.Id);

                if (InventoryItem != null)
                    InventoryItem.Units += 1;
            }
        }

        void onPlus(object sender, EventArgs e)
        {
            // Only tracked items are capped at the stock read when the popup opened. Untracked
            // items have no upper limit.
            if (Item.Inventariar)
            {
                if(Item.Units < real.Units)
                {
                    Item.Units += 1;
                    Item.Price = real.Price * Item.Units;

                    Inventario InventoryItem = null;
                    if (Globals.isPhone())
                        InventoryItem = Views.Phone.SellPagePhone.Items.Where(x => x.Id == Item.Id).FirstOrDefault();
                    else
                        InventoryItem = Views.Default.SellPageDefault.Items.Find(x => x.Id == Item.Id);

                    if (InventoryItem != null)
                        InventoryItem.Units -= 1;
                }
            }
            else
            {
                Item.Units += 1;
                Item.Price = real.Price * Item.Units;
                Inventario InventoryItem = null;
                if (Globals.isPhone())
                    InventoryItem = Views.Phone.SellPagePhone.Items.Where(x => x.Id == Item.Id).FirstOrDefault();
                else
                    InventoryItem = Views.Default.SellPageDefault.Items.Find(x => x.Id == Item.Id);

                if (InventoryItem != null)
                    InventoryItem.Units -= 1;
            }
        }

        async void onDescuento(object sender, EventArgs e)
        {
            NumberPadPage page = new NumberPadPage();
            page.Caption = "Ingrese Monto";
            page.ResultReturn += onBackDescuento;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page);
        }

        void onBackDescuento(object sender, decimal e)
        {
            // The discount is stored apart and never changes Price here.
            Item.Descuento = e;
        }

        void onUnitsChanged(object sender, TextChangedEventArgs e)
        {
            Item.Price = real.Price * Item.Units;
        }
    }
}
