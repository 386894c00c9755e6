/*
 * A point-of-sale sell view where the user picks a category, taps articles into a cart, attaches a
 * client and a note, and then passes the cart and its totals to a payment page. Taps go through
 * ItemToSell, which copies the article, merges it with any cart line of the same Id and recomputes
 * CurrentTotal. Weighed articles first pass through a scale popup that scales their price. Totals
 * are derived on demand from SellItems by SubTotal, TaxIncluido, TaxAgregado, Descuento,
 * TaxWithDescuento and Promocion. Popups report back through CallBack or ResultReturn events that
 * set bound properties, and ClearVenta resets the sale.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using POS_FORMS.Popups;
using POS_FORMS.Views.Client;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Default
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SellPageDefault : ContentView, INotifyPropertyChanged
    {
        private string _employed;
        private string _currentNote;
        private string _anotacion;
        /// <summary>
        /// True while the article list is showing instead of the category list; onCategoryCommand
        /// sets it and onItemBack and ClearVenta clear it.
        /// </summary>
        private bool isOpenItems;
        private decimal _total;
        private string _ventacode;
        private Clients _client;
        private Command _userAddCommand;
        private Command _userSearchCommand;
        private Command _userDeleteCommand;
        private Command _noteCommand;
        /// <summary>
        /// Holds the last SellPageDefault constructed; each constructor call overwrites it.
        /// </summary>
        public static SellPageDefault window { get; private set; }

        /// <summary>
        /// Holds the last computed total and is not recomputed on read, so code that changes
        /// SellItems assigns Total() here afterwards, as ItemToSell, onDelete and ClearVenta do.
        /// </summary>
        public decimal CurrentTotal
        {
            get { return _total; }
            set
            {
                _total = value;
                OnPropertyChanged();
            }
        }

        public string Employed
        {
            get { return _employed; }
            set
            {
                _employed = value;
                OnPropertyChanged();
            }
        }

        public string CurrentNote
        {
            get { return _currentNote; }
            set
            {
                _currentNote = value;
                OnPropertyChanged();
            }
        }

        public string VentaCode
        {
            get { return _ventacode; }
            set
            {
                _ventacode = value;
                OnPropertyChanged();
            }
        }

        public string Anotacion
        {
            get { return _anotacion; }
            set
            {
                _anotacion = value;
                OnPropertyChanged();
            }
        }

        public Clients Client
        {
            get { return _client; }
            set
            {
                _client = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The command is created on first access and cached, so every binding read gets the same
        /// instance.
        /// </summary>
        public Command UserAddCommand => _userAddCommand ?? (_userAddCommand = new Command(async () => await onUserAdd()));

        /// <summary>
        /// Pushes a client page and listens on its CallBack; AddClient_Callback replaces Client
        /// only when the result is a Clients, so a null or other result keeps the current client.
        /// </summary>
        private async Task onUserAdd()
        {
            var userpage = new ClientInfoPage();
            userpage.CallBack += AddClient_Callback;
            await Navigation.PushAsync(userpage);
        }

        private void AddClient_Callback(object sender, object e)
        {
            var client = e as Clients;
            if (client != null) Client = client;
        }

        public Command UserSearchCommand => _userSearchCommand ?? (_userSearchCommand = new Command(async () => await onUserSearch()));

        private async Task onUserSearch()
        {
            // In scan-only client mode the search is refused with an alert and returns before any
            // popup opens.
            if (Globals.Config.UseScanClients)
            {
                await Application.Current.MainPage.DisplayAlert("Restringido",
                    "Estas utilizando el modo solo escaneo de clientes.", "OK");
                return;
            }
            var userpage = new ClientSearchPage();
            userpage.CallBack += onclientSearchBack;
            await PopupNavigation.Instance.PushAsync(userpage);
        }

        /// <summary>
        /// Rebinds the cart list as well as replacing the field, because ItemsSource keeps the
        /// reference to the collection it was given.
        /// </summary>
        public void SetCarrito(ObservableCollection<Inventario> items)
        {
            SellItems = items;
            Carrito.ItemsSource = SellItems;
        }

        private void onclientSearchBack(object sender, object e)
        {
            // Unlike AddClient_Callback, this assigns through as without a null check, so a result
            // that is not a Clients sets Client to null.
            Client = e as Clients;
        }

        public Command UserDeleteCommand => _userDeleteCommand ?? (_userDeleteCommand = new Command(async () => await onUserDelete()));

        private async Task onUserDelete()
        {
            if (Globals.Config.UseScanClients)
            {
                await Application.Current.MainPage.DisplayAlert("Restringido",
                    "Estas utilizando el modo solo escaneo de clientes.", "OK");
                return;
            }
            var resultAnwser = await Application.Current.MainPage.DisplayAlert("Confirmación",
                "¿Esta seguro que desea quitar este cliente de la venta?", "SI", "NO");
            if (!resultAnwser) return;
            // After confirmation the client falls back to the one with ID 1, the same client the
            // constructor and ClearVenta assign.
            Client = ManagerDB.GetClientByID(1);
        }

        public Command NoteCommand => _noteCommand ?? (_noteCommand = new Command(async () => await onNote()));

        #region ControllersDefine

        /// <summary>
        /// Categories loaded by onLoadCategorias and bound to the category list.
        /// </summary>
        private List<Categorias> Cats = new List<Categorias>();

        /// <summary>
        /// Looked up by Promocion for each cart line; it starts empty.
        /// </summary>
        private string PromoCode = string.Empty;
        private string PromoInvoiceID = string.Empty;

        #endregion

        public SellPageDefault()
        {
            InitializeComponent();
            window = this;
            isOpenItems = false;
            // Shows the next invoice number, the last invoice ID plus one formatted with
            // Globals.FormatNotes; a last ID of 41 shows 42 in that format.
            CurrentNote = "Nota: "+(ManagerDB.GetInvoiceLastID() + 1).ToString(Globals.FormatNotes);
            
            Client = ManagerDB.GetClientByID(1);
            Employed = Globals.Employer.Name;
            // Neither call is awaited, but both bodies contain no await, so they run to completion
            // and both lists are bound before the constructor returns.
            onLoadCategorias();
            onLoadCarrito();
            // Binding the view to itself lets the XAML read the properties and commands above;
            // later changes reach it through OnPropertyChanged in each setter.
            BindingContext = this;
        }

        private void onMenu(object sender, EventArgs e)
        {
        }

        private async Task onLoadCategorias()
        {
            Cats = ManagerDB.GetCategorias();
            Categorias.ItemsSource = Cats;
        }

        private async Task onLoadCarrito()
        {
            Carrito.ItemsSource = SellItems;
        }

        private void onLoadArticulos(int categoryID)
        {
            // Replaces Items with the chosen category's articles from the database and binds the
            // article list to the new list.
            Items = ManagerDB.GetArticuloByCategory(categoryID,"id",false);
            Articulos.ItemsSource = Items;
        }

        private async Task onNote()
        {
            // The note popup starts with the current Anotacion; onNoteBack overwrites it only for
            // a non-null result, storing that result's ToString.
            var page = new NotePage(Anotacion);
            page.CallBack += onNoteBack;
            await PopupNavigation.Instance.PushAsync(page);
        }

        /// <summary>
        /// Called after a cart line changes in the units popup so the displayed total follows the
        /// new units.
        /// </summary>
        public void TotalUpdate()
        {
            CurrentTotal = Total();
            Descuento();
        }

        private void onNoteBack(object sender, object e)
        {
            if (e != null)
            {
                Anotacion = e.ToString();
            }
        }

        private async void onCategoryCommand(object sender, ItemTappedEventArgs e)
        {
            var cat = e.Item as Categorias;
            if (cat != null)
            {
                // Items is cleared, refilled with full stock, and then lowered by
                // UpdateCurrentUnits, so the order of these three steps matters: lowering before
                // the reload would be lost.
                Items.Clear();
                onLoadArticulos(cat.Id);
                UpdateCurrentUnits();
                await Task.Delay(100);
                Categorias.IsVisible = false;
                ItemsContent.IsVisible = true;
                isOpenItems = true;
            }
        }

        /// <summary>
        /// Shows remaining stock by subtracting each cart line's units from the article with the
        /// same Id; stock of 10 with 3 in the cart shows 7. Cart lines with no matching article are
        /// ignored.
        /// </summary>
        private void UpdateCurrentUnits()
        {
            foreach (var item in SellItems)
            {
                var finded = Items.Where(x => x.Id == item.Id).FirstOrDefault();
                if (finded != null)
                {
                    finded.Units -= item.Units;
                }
            }
        }

        /// <summary>
        /// Tapping a cart line opens a popup for its units; onItemUnitsResult recalculates totals
        /// only when an Inventario comes back.
        /// </summary>
        private async void onCarritoCommand(object sender, ItemTappedEventArgs e)
        {

            var item = e.Item as Inventario;
            if (item != null)
            {
                var page = new ItemUnitsPage(item);
                page.ResultReturn += onItemUnitsResult;
                await PopupNavigation.Instance.PushAsync(page);

            }
        }

        private void onItemUnitsResult(object sender, object e)
        {
            if (e is Inventario)
            {
                TotalUpdate();
            }
        }

        private async void onSell(object sender, EventArgs e)
        {
            // An empty cart stops the sale with an alert and no navigation.
            if (SellItems.Count == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Carrito","No hay artículos agregados a la venta.", "Aceptar");
                return;
            }
            // The payment page gets a copy of the cart list and totals computed at this moment, so
            // later cart changes do not reach it.
            await Navigation.PushAsync(new SelectPayPage(SellItems.ToList(),
                Client,
                CurrentTotal,
                Descuento(),
                Promocion(),
                SubTotal(),
                TaxWithDescuento(),
                Anotacion));
        }

        private async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as Inventario;
            if (item != null)
            {
                // Articles sold by the default unit go straight to the cart as one unit; every
                // other unit type opens the scale popup first.
                if (item.TypeUnit == (int)TypeUnits.Default)
                {
                    await ItemToSell(item);
                }
                else
                {
                    var page = new BasculaPage(item);
                    page.ResultReturn += onItemAddFromBascula;
                    await PopupNavigation.Instance.PushAsync(page);
                }
            }
        }

        private async void onItemAddFromBascula(object sender, decimal e)
        {
            // The scale popup passes the article as sender and the reading as the value; a zero
            // reading adds nothing.
            var item = sender as Inventario;
            var val = e;
            if (val == 0) return;
            if (item != null)
            {
                var _item = new Inventario();
                // Works on a copy so the listed article keeps its per-unit price while the copy's
                // price is scaled below.
                _item.Copy(item);
                _item.Units = val;
                switch (_item.TypeUnit)
                {
                    case (int)TypeUnits.Kilos:
                        // Weighed prices are per 1000 units for Kilos and Litros and per 100 units
                        // for ConBascula. A price of 20 per 1000 at 250 units gives 5. Other types
                        // keep their price unchanged.
                        _item.Price = _item.Price / 1000 * _item.Units;
                        break;
                    case (int)TypeUnits.Litros:
                        _item.Price = _item.Price / 1000 * _item.Units;
                        break;
                    case (int)TypeUnits.ConBascula:
                        _item.Price = _item.Price / 100 * _item.Units;
                        break;
                }
                // Records the scale reading, which also becomes the units passed on to ItemToSell.
                _item.UnitPeso = val;
                await ItemToSell(_item, _item.Units);
            }
        }

        private void onItemBack(object sender, EventArgs e)
        {
            ItemsContent.IsVisible = false;
            Categorias.IsVisible = true;
            isOpenItems = false;
        }

        /// <summary>
        /// Adds units of an article to the cart as a copy; the listed article itself is only
        /// touched to lower its shown stock.
        /// </summary>
        public async Task ItemToSell(Inventario item,decimal units = 1)
        {
            var _item = new Inventario();
            _item.Copy(item);
            _item.Units = units;
            // Grouped items (Grupo) are chosen in their own popup. Nothing is added to the cart
            // or the totals here.
            if (_item.TypeUnit == (int)TypeUnits.Grupo)
            {
                var page = new ItemGroupSelectPage(item);
                await PopupNavigation.Instance.PushAsync(page);
                return;
            }

            if (_item.Inventariar)
            {
                // For inventoried articles the stock count from GetRealCurrentCount must cover the
                // requested units and be above zero; a count of 2 for 3 units shows the
                // out-of-stock message and adds nothing.
                var currentUnitsInSP = Functions.GetRealCurrentCount(SellItems, item, _item, true);
                if (currentUnitsInSP >= units && currentUnitsInSP > 0)
                {
                    // Lowers the listed article's stock by the units just added, keeping the shown
                    // stock in step with the cart.
                    item.Units -= _item.Units;
                    if (SellItems.Count > 0)
                    {
                        var finded = SellItems.Where(x => x.Id == _item.Id).FirstOrDefault();
                        if (finded != null)
                        {
                            // A repeated article is merged into one cart line. Both prices already
                            // cover their own units, so they are added: 2 units at 10 plus 1 more
                            // gives 3 units priced 30, and two weighings keep their weighed prices.
                            _item.Units = _item.Units + finded.Units;
                            _item.Price = _item.Price + finded.Price;
                            SellItems.Remove(finded);
                        }
                    }
                    SellItems.Add(_item);

                    await Task.Delay(10);

                    CurrentTotal = Total();
                }
                else
                {
                    MesssageView.window.MessageShow("Artículo agotado",Color.FromHex("#fa3a39"));
                }
            }
            else
            {
                // Articles that are not inventoried skip the stock check but merge with an
                // existing line the same way.
                if (SellItems.Count > 0)
                {
                    var finded = SellItems.Where(x => x.Id == _item.Id).FirstOrDefault();
                    if (finded != null)
                    {
                        _item.Units = _item.Units + finded.Units;
                        _item.Price = _item.Price + finded.Price;
                        SellItems.Remove(finded);
                    }
                }
                SellItems.Add(_item);
                CurrentTotal = Total();
            }
        }

        /// <summary>
        /// SubTotal already has included tax taken out, so both taxes are added back before the
        /// discount comes off. A line priced 105 with 5 percent included gives 100 + 5 = 105; a
        /// line priced 100 with 16 percent added gives 100 + 16 = 116. Any error gives 0.
        /// </summary>
        public decimal Total()
        {
            var total = decimal.Zero;
            try
            {
                 total = SubTotal() + (TaxIncluido()+TaxAgregado()) - Descuento();
            }
            catch
            {
                return 0;
            }
            return total;
        }

        public decimal Descuento()
        {
            var des = decimal.Zero;
            try
            {
                // Sums each line's discount over a snapshot of the cart; an empty cart gives 0.
                foreach (var item in SellItems.ToList())
                {
                    des = des + item.Descuento;
                }
            }
            catch
            {
                return decimal.Zero;
            }

            return des;
        }

        public decimal SubTotal()
        {
            var subtotal = decimal.Zero;
            try
            {
                // Sums line prices, which already cover each line's units, then removes included
                // tax so the result is the net amount.
                foreach (var item in SellItems.ToList())
                {
                    subtotal += item.Price;
                }

                subtotal = subtotal - TaxIncluido();
            }
            catch
            {
                return decimal.Zero;
            }

            return subtotal;
        }

        public decimal TaxIncluido()
        {
            var tax = decimal.Zero;
            try
            {
                foreach (var item in SellItems)
                {
                    // Only lines with TypeImpuesto 0 and a positive rate have tax inside their
                    // price; TypeImpuesto 1 is handled by TaxAgregado, and a zero rate adds
                    // nothing.
                    if (item.TypeImpuesto == 0 && item.Iva > decimal.Zero)
                    {
                        // Iva is a percent turned into a rate: 5 gives a divisor of 1.05 and a rate
                        // of 0.05, 16 gives 1.16 and 0.16, and 8.5 gives 1.085 and 0.085. With a
                        // price of 105 at 5, this adds 105 / 1.05 * 0.05 = 5. Each item's share is
                        // rounded to 2 decimals before it is summed.
                        if (item.Iva.ToString().Length == 1)
                            tax = tax + Math.Round((item.Price / (1 + item.Iva / 100)) * (item.Iva / 100), 2);
                        else
                            tax = tax + Math.Round((item.Price / (1 + item.Iva / 100)) * (item.Iva / 100), 2);
                    }
                }
            }
            catch
            {
                return decimal.Zero;
            }

            return tax;
        }

        public decimal TaxAgregado()
        {
            var tax = decimal.Zero;
            try
            {
                foreach (var item in SellItems)
                {
                    if (item.TypeImpuesto == 1 && item.Iva > decimal.Zero)
                    {
                        // Added tax goes on top of the price without rounding: a price of 50 at 16
                        // adds 8.
                        tax = tax + (item.Iva / 100) * item.Price;
                    }
                }
            }
            catch
            {
                return decimal.Zero;
            }

            return tax;
        }

        /// <summary>
        /// Returns the total tax of both kinds less the tax inside the lines' discounts; an error
        /// is written to the console and gives 0.
        /// </summary>
        public decimal TaxWithDescuento()
        {
            try
            {
                var tax = TaxIncluido() + TaxAgregado();
                if (Descuento() > decimal.Zero)
                {
                    // Each line's discount is money taken off a price that holds its tax, so the
                    // tax within it comes off: 10 off a line at 16 takes 10 * 16 / 116 = 1.38.
                    tax = tax - SellItems.Where(x => (x.TypeImpuesto == 0 || x.TypeImpuesto == 1) && x.Iva > decimal.Zero).Sum(x => x.Descuento * x.Iva / (100 + x.Iva));
                    return tax;
                }
                else
                {
                    return tax;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return decimal.Zero;
            }
        }

        /// <summary>
        /// For each cart line, looks up the promotion for PromoCode and applies it only when its
        /// PromoType is 1. Its Items field is a pipe-separated list of item IDs compared with the
        /// line's ItemID. The lookup repeats for every line, and an empty cart gives 0.
        /// </summary>
        public decimal Promocion()
        {
            var prom = decimal.Zero;
            foreach (var item in SellItems)
            {
                if (PromoCode != null || PromoCode != string.Empty)
                {
                    var promo = ManagerDB.GetPromotionByCode(PromoCode);
                    if (promo != null)
                    {
                        if (promo.PromoType == 1)
                        {
                            var strsplited = new string[] { };
                            if (promo.Items != string.Empty || promo.Items != null)
                            {
                                try
                                {
                                    strsplited = promo.Items.Split('|');
                                }
                                catch (Exception e)
                                {

                                    Console.WriteLine("Error: " + e?.ToString());
                                }

                                foreach (var item2 in strsplited)
                                {
                                    try
                                    {
                                        // Empty entries, such as the one after a trailing pipe in
                                        // 3|7|, are skipped; an entry that cannot convert to a
                                        // number is logged and the scan goes on with the next
                                        // entry.
                                        if (item2 != "")
                                        {
                                            if (Convert.ToInt32(item2) == item.ItemID)
                                            {
                                                // promo.Total is a whole percent built into a rate:
                                                // 5 gives 0.05 and 25 gives 0.25. Price already
                                                // covers the line's units, so 3 units at 10 (a price
                                                // of 30) at 25 adds 7.5.
                                                if (promo.Total.ToString().Length == 1)
                                                    prom = prom + item.Price * Convert.ToDecimal("0.0" + promo.Total.ToString());
                                                else
                                                    prom = prom + item.Price * Convert.ToDecimal("0." + promo.Total.ToString());
                                                // Stops at the first matching ID, so an ID listed
                                                // twice still adds the promotion to that line only
                                                // once.
                                                break;
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {

                                        Console.WriteLine("Error: " + e.ToString());
                                    }

                                }
                            }
                        }

                    }

                }


            }
            return prom;
        }

        private void onDelete(object sender, EventArgs e)
        {
            // The swiped menu item's BindingContext is the cart line it belongs to.
            var info = (sender as MenuItem).BindingContext as Inventario;
            if (info != null)
            {
                // Totals and stock change only if the line was really in the cart.
                if (SellItems.Remove(info))
                {
                    CurrentTotal = Total();

                    var item = Items.Find(x => x.Id == info.Id);
                    if (item != null)
                    {
                        var currentUnitsInSP = Functions.GetRealCurrentCount(SellItems, info, item, true);
                        // Resets the listed article's shown stock from GetRealCurrentCount now
                        // that the removed line no longer holds its units.
                        item.Units = currentUnitsInSP;
                    }
                }
            }
        }

        /// <summary>
        /// Empties both lists, so the recomputed total is 0, restores the client with ID 1 and
        /// shows the category list again; CurrentNote is left as it was.
        /// </summary>
        public void ClearVenta()
        {
            VentaCode = string.Empty;
            Anotacion = string.Empty;
            Items.Clear();
            SellItems.Clear();
            CurrentTotal = Total();
            Client = ManagerDB.GetClientByID(1);
            Categorias.IsVisible = true;
            ItemsContent.IsVisible = false;
            isOpenItems = false;
        }
    }
}
