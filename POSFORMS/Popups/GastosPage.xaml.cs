/*
 * Popup form that starts a new Movimiento dated now, binds the page to itself so the XAML edits
 * Item, and saves the entry when onGasto fires.
 */
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GastosPage : PopupPage, INotifyPropertyChanged
    {
        Movimiento _item;
        public Movimiento Item
        {
            set
            {
                _item = value;
                OnPropertyChanged("item");
            }
            get
            {
                return _item;
            }
        }
        public GastosPage()
        {
            InitializeComponent();
            Item = new Movimiento();
            Item.Fecha = DateTime.Now.ToString(Globals.FormatValidDate);
            // The page is its own binding source, so XAML paths resolve against Item.
            this.BindingContext = this;
        }
        async void onGasto(object sender, EventArgs e)
        {
            // If the add returns false, the popup stays open with the entered data.
            if (ManagerDB.MovimientoADD(Item))
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }
    }
}
