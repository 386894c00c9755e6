/*
 * Popup that lets the user raise or lower the unit count of an associated item and saves it on
 * close. The static window property refers to the page while it is on screen. The page closes only
 * after ManagerDB.AsociadoUpdate reports success.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemAsociadoUnitsPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        private ItemsAsociados _item;


        /// <summary>
        /// Set in the constructor and OnAppearing, and cleared to null in OnDisappearing.
        /// </summary>
        public static ItemAsociadoUnitsPage window { get; private set; }


        public ItemsAsociados Item
        {
            get => _item;
            set
            {
                _item = value;
                OnPropertyChanged(nameof(Item));
            }
        }

        public ItemAsociadoUnitsPage(ItemsAsociados item)
        {
            InitializeComponent();
            Item = item;
            // The page is its own binding context, so XAML bindings reach the item through Item.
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

        void onMinus(object sender, EventArgs e)
        {
            // Keeps units at 1 or more; at 1, minus does nothing.
            if (Item.units > 1)
            {
                Item.units--;
            }
        }

        void onPlus(object sender, EventArgs e)
        {
            Item.units++;
        }

        async void onClose(object sender, EventArgs e)
        {
            // If the update returns false, the popup stays open.
            if (ManagerDB.AsociadoUpdate(Item))
                await PopupNavigation.Instance.PopAsync();
        }
    }
}
