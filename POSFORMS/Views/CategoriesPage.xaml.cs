/*
 * Lists the product categories from the local database and lets the user open, add, edit, delete
 * or print them. The list is reloaded each time the page appears, so changes made on pages pushed
 * from here show up on return. Deleting runs in two steps: after the user confirms, the chosen row
 * is kept in a field while an administrator access popup is shown, and the popup's callback then
 * removes the category, its articles and the list row.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using POS_FORMS.Dictionary;
using POS_FORMS.Popups;
using POS_FORMS.Print;
using POS_FORMS.Views.Inventory;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriesPage : ContentPage
    {
        public static CategoriesPage window { get; private set; }

        /// <summary>
        /// Holds the category picked for deletion between onDelete and the access popup's callback
        /// onBackDelete, which reads it later.
        /// </summary>
        private Categorias itemSelect = null;

        private ObservableCollection<Categorias> Items = new ObservableCollection<Categorias>();

        public CategoriesPage()
        {
            InitializeComponent();
            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A new collection replaces the old one on every appearance, so ItemsSource must be
            // set again to point at it.
            Items = new ObservableCollection<Categorias>(ManagerDB.GetCategorias());
            Data.ItemsSource = Items;
        }
        private async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            // The tap opens the category's inventory only while InventoryPage.window is null;
            // otherwise it is ignored.
            if (InventoryPage.window == null)
            {
                var category = e.Item as Categorias;
                if (category != null)
                    await Navigation.PushAsync(new InventoryPage(category));

                // Clearing the selection lets the same row be tapped again.
                Data.SelectedItem = null;
            }
        }
        private async void onNewItem(object sender, EventArgs e)
        {
            var page = new Inventory.CategoryInfoPage();
            page.CallBack += onAddCallBack;
            await Navigation.PushAsync(page);
        }
        private void onAddCallBack(object sender, Categorias e)
        {
        }
        private async void onDelete(object sender, EventArgs e)
        {
            if (!await DisplayAlert("Categoría", "¿Está seguro que desea eliminar esta categoría?" + "\n" + "\n" + "Todos los artículos relacionados a esta categorías tambien seran eliminados.", "Si", "No"))
                return;

            itemSelect = (sender as MenuItem).BindingContext as Categorias;

            var accessPage = new AccessPage("Codigo de acceso", UserAccess.Administrador);
            accessPage.CallBack += onBackDelete;
            await PopupNavigation.Instance.PushAsync(accessPage);
        }
        private async void onBackDelete(object sender, Users e)
        {
            // Stops here when the returned user fails the access check, leaving the category in
            // place.
            if (!Globals.IsAccess(e))
                return;

            if (itemSelect != null)
            {
                if (ManagerDB.DelCategory(itemSelect.Id))
                {
                    // The category's articles are fetched and deleted only after the category
                    // itself was deleted.
                    var arList = ManagerDB.GetArticuloByCategory(itemSelect.Id, "id", false);
                    foreach (var ar in arList)
                    {
                        ManagerDB.DelArticulo(ar.Id);
                    }
                }
                else
                {
                    await DisplayAlert("Categoría", "No fue posible eliminar la categoría.", "Ok");
                    return;
                }

                // The row leaves the list only once the database delete succeeded.
                var cate = Items.Where(x => x.Id == itemSelect.Id).FirstOrDefault();
                if (cate != null)
                    Items.Remove(cate);
            }
        }
        private async void onEditar(object sender, EventArgs e)
        {
            var cate = (sender as MenuItem).BindingContext as Categorias;

            if (cate != null)
                await Navigation.PushAsync(new Inventory.CategoryInfoPage(cate));
        }
        private async void onPrint(object sender, EventArgs e)
        {
            // Printing runs on its own and does not depend on the selected row or the list.
            var print = new PrintInventary();
            await print.Print();
        }
    }
}
