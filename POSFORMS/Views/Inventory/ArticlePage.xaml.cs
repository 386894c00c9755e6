/*
 * Lets the user create or edit one inventory article (Inventario) on a Xamarin.Forms page that
 * binds to itself. One constructor starts a new article from a category ID, and the other loads an
 * existing article. Picker handlers write into item, and the isLoaded flag blocks them until the
 * page has first appeared. onAction validates the entry, asks for confirmation and then hands off
 * to onEdit or onNew. Both check through ManagerDB that the article code is free, then save and
 * pop the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;

namespace POS_FORMS.Views.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticlePage : ContentPage, INotifyPropertyChanged
    {
        Inventario _item;
        /// <summary>
        /// Raises the change notification only when the whole article is replaced. Changes to
        /// fields inside the article depend on Inventario itself.
        /// </summary>
        public Inventario item
        {
            get { return _item; }
            set
            {
                _item = value;
                OnPropertyChanged("item");
            }
        }

        /// <summary>
        /// The add constructor and every OnAppearing set this static reference to the current page,
        /// and OnDisappearing clears it again.
        /// </summary>
        public static ArticlePage window { get; private set; }
        bool isEdit;
        /// <summary>
        /// Stays false until the first OnAppearing. While the constructors set picker selections,
        /// the category, unit and price handlers see false and ignore the events, so item is not
        /// overwritten during setup.
        /// </summary>
        bool isLoaded;

        Command _onAsociateItemCommand;
        public Command onAsociateItemCommand
        {
            get
            {
                // The command is created on first access and then cached, so every later binding
                // gets the same instance.
                return _onAsociateItemCommand ?? (_onAsociateItemCommand = new Command(async () => {
                    await onItemAsociate();
                }));
            }
        }

        private async Task onItemAsociate()
        {
            // An Id of 0 marks an article that has not been stored yet. Associated articles need a
            // saved article, so the method stops here.
            if (this.item.Id == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Requerido", "Primero debes agregar el artículo para poder agregar los artículos asociados.", "Ok");
                return;
            }

            await Navigation.PushAsync(new ArticleAsociate(this.item));
        }

        //Agregar articulo nuevo
        public ArticlePage(int CategoryID)
        {
            InitializeComponent();

            isEdit = false;

            item = new Inventario();
            item.Category = CategoryID;
            item.Inventariar = true;
            // The suggested code is the last inventory ID plus one, formatted with
            // Globals.FormatCode. For example, a last ID of 41 gives 42 in that format. onNew
            // still checks that the code is unused before inserting.
            item.Codigo = (ManagerDB.GetInvenaryLastID() + 1).ToString(Globals.FormatCode);

            BtnAction.Text = "Agregar";
            onLoadCategories();
            BindingContext = this;
            window = this;
        }

        //Editar y ver articulo
        public ArticlePage(Inventario item)
        {
            InitializeComponent();

            isEdit = true;
            this.item = item;

            // Only the Grupo unit type shows ItemContent. The add constructor leaves the section
            // as the XAML sets it.
            if (item.TypeUnit == (int)TypeUnits.Grupo)
                ItemContent.IsVisible = true;
            else
                ItemContent.IsVisible = false;

            onLoadCategories();
            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            isLoaded = true;
            window = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            window = null;
        }

        private void onLoadCategories()
        {
            List<Categorias> cats = ManagerDB.GetCategorias();
            PickerCat.ItemsSource = cats;

            // The article's category is found by Id. The picker row is then matched by comparing
            // names without regard to case, because SelectedIndex takes a position. If two rows
            // match, the first one wins. If none match, nothing is selected. Setting SelectedIndex
            // here fires onCategoryIndexSelect, but isLoaded is still false at that point.
            var cat = cats.Find(x => x.Id == item.Category);
            if (cat != null)
                for (int i = 0; i < PickerCat.Items.Count; i++)
                    if (PickerCat.Items[i].ToLower() == cat.Name.ToLower())
                    {
                        PickerCat.SelectedIndex = i;
                        break;

                    }
        }

        private void onCategoryIndexSelect(object sender, EventArgs e)
        {
            if (isLoaded)
            {
                var category = (sender as Picker).SelectedItem as Categorias;
                if (category != null)
                    item.Category = category.Id;
            }
        }

        private void onTypeImpuestoIndexSelect(object sender, EventArgs e)
        {
            // Unlike the other picker handlers, this one is not gated by isLoaded. It stores the
            // raw index, so the order of the picker items must match the tax type values.
            var selected = sender as Picker;
            if (selected != null)
                item.TypeImpuesto = selected.SelectedIndex;
        }

        private void onTypeUnitIndexSelect(object sender, EventArgs e)
        {
            if (isLoaded)
            {
                var selected = sender as Picker;
                if (selected != null)
                    item.TypeUnit = selected.SelectedIndex;

                // Unit type Grupo is the only one that shows the ItemContent section. The edit
                // constructor applies the same rule when it loads an article.
                if (item.TypeUnit == (int)TypeUnits.Grupo)
                    ItemContent.IsVisible = true;
                else
                    ItemContent.IsVisible = false;

                // In edit mode a change of unit type is saved at once. It skips the validation and
                // confirmation in onAction, and the result of the update is not checked.
                if (isEdit)
                    ManagerDB.UpdateArticulo(item);
            }
        }

        private async void onDelete(object sender, EventArgs e)
        {
            if (isEdit)
            {
                if (!await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Está seguro que deseas eliminar este artículo?", "Si", "No"))
                    return;
                else
                {
                    // The page closes only when the delete succeeds. Otherwise it stays open with
                    // no message.
                    if (ManagerDB.DelArticulo(item.Id))
                        await Navigation.PopAsync();
                }
            }
        }

        private async void onAction(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(item.Description))
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "Debes colocar una descripción del artículo", "Ok");
                return;
            }

            if (item.Price < 0 || item.PriceUnit < 0)
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "No puedes colocar precios negativos en los artículos.", "Ok");
                return;
            }

            // The first price must be at least PriceUnit. Equal prices pass, while Price 10 with
            // PriceUnit 12 is rejected.
            if (item.Price < item.PriceUnit)
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "No puedes colocar precios menor al precio de venta.", "Ok");
                return;
            }

            if (!await Application.Current.MainPage.DisplayAlert("Artículo", "¿Son correctos los datos del artículo que desea agregar?", "Si", "No"))
                return;

            // onEdit and onNew are async void and are not awaited, so onAction returns as soon as
            // their first await begins.
            if (isEdit)
                onEdit();
            else
                onNew();
        }

        private async void onEdit()
        {
            var check = ManagerDB.GetArticuloByCode(item.Codigo);

            // A matching code is a conflict only when it belongs to a different Id, so the
            // article's own stored record passes.
            if (check != null && item.Id != check.Id)
            {
                await DisplayAlert("Código en uso", "Este código de artículo ya esta siendo usado.", "Ok");
                return;
            }

            if (ManagerDB.UpdateArticulo(item))
            {
                LOG.Write("Se actualizó artículo: " + item.Description, "");
                await Navigation.PopAsync();
            }
            else
                await DisplayAlert("Artículo", "No fue posible actualizar el artículo.", "Ok");
        }

        private async void onNew()
        {
            try
            {
                if (ManagerDB.GetArticuloByCode(item.Codigo) != null)
                {
                    await DisplayAlert("Código en uso", "Este código de artículo ya esta siendo usado.", "Ok");
                    return;
                }

                // ItemID is computed again at save time, separately from the Codigo suggested in
                // the constructor. The two can differ if the inventory changed in the meantime.
                int id = ManagerDB.GetInvenaryLastID() + 1;
                item.ItemID = id;

                if (ManagerDB.DB_AddArticulo(item))
                {
                    await Navigation.PopAsync();
                }
                else
                    await Application.Current.MainPage.DisplayAlert("Oops", "¡Algo ha salido mal!, por favor revisa todos los campos del artículo.", "Ok");

            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "No fue posible agregar el artículo.", "Continuar");
            }
        }

        private void onPriceMayoreo(object sender, TextChangedEventArgs e)
        {
            // When the page is loaded, commas become dots. Writing Text raises this handler again
            // with text that has no commas left, so the change settles. The profit label is
            // refreshed only when both sale and cost have text.
            if (isLoaded)
                TxtMayoreo.Text = e.NewTextValue.Replace(",", ".");

            if (!string.IsNullOrEmpty(TxtVenta.Text) && !string.IsNullOrEmpty(TxtCosto.Text))
                LblGanancias.Text = string.Format("{0:C}", Ganancias());
        }

        private void onPriceVenta(object sender, TextChangedEventArgs e)
        {
            if (isLoaded)
                TxtVenta.Text = e.NewTextValue.Replace(",", ".");

            if (!string.IsNullOrEmpty(TxtVenta.Text) && !string.IsNullOrEmpty(TxtCosto.Text))
                LblGanancias.Text = string.Format("{0:C}", Ganancias());
        }

        private void onPriceCosto(object sender, TextChangedEventArgs e)
        {
            if (isLoaded)
                TxtCosto.Text = e.NewTextValue.Replace(",", ".");

            if (!string.IsNullOrEmpty(TxtVenta.Text) && !string.IsNullOrEmpty(TxtCosto.Text))
                LblGanancias.Text = string.Format("{0:C}", Ganancias());
        }

        private decimal Ganancias()
        {
            // Continuing the example above: 16 / 1.16 is about 13.793, and times 0.16 that is
            // about 2.207, which rounds to 2.21. The method therefore returns 13.79. Any
            // conversion failure, such as an empty or non-numeric TxtIva, returns 0 instead.
            try
            {
                if (!string.IsNullOrEmpty(TxtVenta.Text) && !string.IsNullOrEmpty(TxtCosto.Text))
                {
                    var total = Convert.ToDecimal(TxtVenta.Text) - Convert.ToDecimal(TxtCosto.Text);
                    // Gross margin minus the tax share it contains, rounded to cents. For example,
                    // with sale 116, cost 100 and TxtIva 16, total is 16, the divisor is 1.16 and
                    // the factor is 0.16.
                    return (total - Math.Round(total / (1 + Convert.ToDecimal(TxtIva.Text) / 100) * (Convert.ToDecimal(TxtIva.Text) / 100), 2));
                }
                else
                    return 0;
            }
            catch
            {
                return 0;
            }
        }

        private async void onCamera(object sender, EventArgs e)
        {
            // Scanner_Return receives the scan result and overwrites item.Codigo with the decoded
            // text.
            ScannerPage scan = new ScannerPage(true);
            scan.ResultReturn += Scanner_Return;
            await Navigation.PushModalAsync(scan);
        }

        private void Scanner_Return(object sender, Result e)
        {
            item.Codigo = e.Text;
        }

        private async void onSubArticle(object sender, EventArgs e)
        {
            // Sub-articles need a stored article, so they are only offered in edit mode.
            if (isEdit)
                await Navigation.PushAsync(new ArticlesSubPage(item));
            else
                await DisplayAlert("Requerido", "Debes primero agregar el artículo antes de agregar sub artículos", "Ok");
        }

        private void onAddSubItem(object sender, object e)
        {
        }

        /// <summary>
        /// New articles start with Inventariar set to true, and this message explains what turning
        /// it off means.
        /// </summary>
        private async void onInfoInventariar(object sender, object e)
        {
            await DisplayAlert("Artículo Ilimitado", "Al apagar esta función usted esta indicando que posee ilimitadamente este artículo o servicio.", "Ok");
        }

        private async void onInfoAutoDelete(object sender, object e)
        {
            await DisplayAlert("Auto Eliminar Artículo", "Use esta función solamente cuando el artículo a agregar sea 'Edición Limitada' o sea la unica vez que lo venderá, ya que desaparecerá del inventario.", "Ok");
        }
    }
}
