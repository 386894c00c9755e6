using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Inventory
{
    /// <summary>
    /// The articles of one category; the way into ArticlePage, and from there to sub-articles and
    /// associated items.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryPage : ContentPage
    {
        /// <summary>
        /// The page while it is open in front; CategoriesPage opens no second one while it is set.
        /// </summary>
        public static InventoryPage window { get; private set; }

        Categorias category;

        ObservableCollection<Inventario> Items = new ObservableCollection<Inventario>();

        public InventoryPage(Categorias category)
        {
            InitializeComponent();
            this.category = category;
            Title = category.Name;
            BindingContext = this;
            window = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            window = this;
            // Reloaded on every appearance, so what ArticlePage added, changed or deleted shows on
            // return.
            Items = new ObservableCollection<Inventario>(ManagerDB.GetArticuloByCategory(category.Id, "id", false));
            Data.ItemsSource = Items;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            window = null;
        }

        async void onNewItem(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ArticlePage(category.Id));
        }

        async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as Inventario;
            if (item != null)
                await Navigation.PushAsync(new ArticlePage(item));

            Data.SelectedItem = null;
        }
    }
}
