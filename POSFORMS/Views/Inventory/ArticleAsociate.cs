/*
 * Shows the items associated with one inventory article and lets the user add, open and delete
 * them. The list is reloaded from ManagerDB each time the page appears. Picking an article in the
 * ItemAsociarPage popup stores a new association and appends it to the list. Tapping an entry
 * opens its units popup, and a menu delete removes the entry from the list and then from the
 * database.
 */
using POS_FORMS.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Services;
using System.ComponentModel;
using Plugin.Permissions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using POS_FORMS.Dictionary;
using Xamarin.Essentials;
using FFImageLoading.Svg.Forms;

using ZXing.Net.Mobile.Forms;

namespace POS_FORMS.Views.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticleAsociate : ContentPage
    {
        public static ArticleAsociate window { get; private set; }
        public ObservableCollection<ItemsAsociados> _items = new ObservableCollection<ItemsAsociados>();
        public ObservableCollection<ItemsAsociados> Items
        {
            set
            {
                _items = value;
                OnPropertyChanged("item");
            }
            get
            {
                return _items;
            }
        }

        private Inventario _item;
        public Inventario Item
        {
            set
            {
                _item = value;
                OnPropertyChanged(nameof(Item));
            }
            get
            {
                return _item;
            }
        }

        /// <summary>
        /// Item must be non-null, since its Description becomes the page title.
        /// </summary>
        public ArticleAsociate(Inventario item)
        {
            InitializeComponent();
            Item = item;
            Title = Item.Description;
            Data.ItemsSource = Items;
            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Replaces the collection with the stored associations of this article, so ItemsSource
            // is set again to show the new instance.
            Items = new ObservableCollection<ItemsAsociados>(ManagerDB.GetAsociadoItems(Item.Id));
            Data.ItemsSource = Items;
        }


        async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            // Pushes no units popup while ItemAsociadoUnitsPage.window holds a value.
            if (ItemAsociadoUnitsPage.window == null)
            {
                ItemsAsociados item = e.Item as ItemsAsociados;
                if (item != null)
                {

                    var page = new ItemAsociadoUnitsPage(item);
                    await PopupNavigation.Instance.PushAsync(page);
                }
            }
        }

        async void onAction(object sender, EventArgs e)
        {
            var page = new ItemAsociarPage(Item);
            page.CallBack += this.onReturnBack;
            await PopupNavigation.Instance.PushAsync(page);
        }
    
        async void onReturnBack(object sender, Inventario e)
        {
           // The picked article becomes item_id under this page's article as owner, starting at
           // one unit; nothing is added if the insert fails.
           if(ManagerDB.AsociarItemADD(new ItemsAsociados { owner_id = Item.Id, item_id = e.Id, name = e.Description, units = 1 }))
            {
                // Reads the row back rather than reusing the new object, so the listed entry
                // carries the stored id that onDelete passes to AsociadoDelete.
                var added = ManagerDB.GetAsociadoItemLast();
                if (added != null)
                {
                    Items.Add(added);
                }
            }
        }

        void onDelete(object sender, EventArgs e)
        {
            ItemsAsociados obj = (sender as MenuItem).BindingContext as ItemsAsociados;
            if (obj != null)
            {
               // The database row is deleted only if the entry was actually in the list.
               if( Items.Remove(obj))
                {
                    ManagerDB.AsociadoDelete(obj.id);
                }
            }
        }
    }
}
