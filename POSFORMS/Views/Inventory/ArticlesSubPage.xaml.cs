/*
 * Shows the sub-items of one parent inventory item and lets the user add, edit and delete them.
 * The list is reloaded from ManagerDB every time the page appears. Adding and editing both open an
 * ArticleSubPage popup whose CallBack reloads the list. Deleting asks for confirmation, then
 * removes the row from the bound collection before deleting it from the database.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using POS_FORMS.Popups;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticlesSubPage : ContentPage
    {
        /// <summary>
        /// Parent item whose Id scopes the loaded sub-items and which is passed to every popup.
        /// </summary>
        Inventario item;
        Command _onNewItemCommand;
        /// <summary>
        /// Built on first access and cached, so bindings always get the same Command instance.
        /// </summary>
        public Command onNewItemCommand => _onNewItemCommand ?? (_onNewItemCommand = new Command(async () => await onNewItem() ));
        async Task onNewItem()
        {
            // A null second argument opens the popup for a new sub-item, where editing passes the
            // selected one.
            var page = new ArticleSubPage(item, null);
            page.CallBack += onAddSubItem;
            await PopupNavigation.Instance.PushAsync(page);
        }

        ObservableCollection<Inventario> Items = new ObservableCollection<Inventario>();

        public ArticlesSubPage(Inventario item)
        {
            InitializeComponent();
            this.item = item;
            Title = item.Description;
            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            onLoadItems();
        }
        async void onLoadItems()
        {
            Globals.Dialog.ShowLoading("Cargando Articulos...");
            // Detaching first makes the list bind to the new collection instead of the one being
            // replaced.
            Data.ItemsSource = null;
            Items = new ObservableCollection<Inventario>(ManagerDB.GetSubitems(item.Id));
            Data.ItemsSource = Items;
            await Task.Delay(100);
            Globals.Dialog.HideLoading();
        }
        void onAddSubItem(object sender, object e)
        {
            // Any save in the popup triggers a full reload from the database rather than patching
            // the collection.
            onLoadItems();
        }
        async void onEditar(object sender, EventArgs e)
        {
            // The sender is the context-menu item, and its BindingContext is the row's Inventario.
            Inventario subItem = (sender as MenuItem).BindingContext as Inventario;
            if (subItem != null)
            {
                var page = new ArticleSubPage(this.item, subItem);
                page.CallBack += onAddSubItem;
                await PopupNavigation.Instance.PushAsync(page);
            }
        }
        async void onDelete(object sender, EventArgs e)
        {
            Inventario subItem = (sender as MenuItem).BindingContext as Inventario;
            if (subItem != null)
            {
                if (await DisplayAlert("Confirmacion","¿Deseas eliminar este articulo?", "SI", "NO") )
                {
                    // The database row is deleted only if the sub-item was actually in the current
                    // collection.
                    if (Items.Remove(subItem))
                    {
                        ManagerDB.DelArticulo(subItem.Id);
                    }
                }
            }
        }
        async void onItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection lets the same row be tapped again and leaves no row
            // highlighted.
            Data.SelectedItem = null;
        }
    }
}
