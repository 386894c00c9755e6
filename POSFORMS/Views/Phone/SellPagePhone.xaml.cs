/*
 * Drives a phone point-of-sale screen: the user picks a category, taps articles to add them to a
 * cart, sets the client and a note, then either charges the sale or, for a table, parks the cart
 * on that table. The cart collection SellItems is the shared state. ItemToSell,
 * onItemAddFromBascula, onDelete and onTableLoad change it, and after each change CurrentTotal is
 * recomputed through Total, which draws on SubTotal, the two tax methods and Descuento. Items
 * holds the open category's articles, whose Units are shown net of what the cart already holds.
 * Popups and pages report back through callback events that set Client, Anotacion or cart lines.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using POS_FORMS.Popups;
using POS_FORMS.Views.Client;
using POS_FORMS.Views.Reports;
using Rg.Plugins.Popup.Services;
using POS_FORMS.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SellPagePhone : ContentView, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the most recently constructed instance, assigned in the constructor, so other code
        /// can reach the current sell view through the class.
        /// </summary>
        public static SellPagePhone window { get; private set; }

        private string _employed;
        private string _currentNote;
        private string _anotacion;
        /// <summary>
        /// True while a category's article list is showing instead of the category list; set on
        /// category tap and cleared by onItemBack and ClearVenta.
        /// </summary>
        private bool isOpenItems;
        private decimal _total;
        private string _ventacode;
        /// <summary>
        /// The client the sale is charged to; the client with ID 1 is the default in the
        /// constructor, onUserDelete and ClearVenta.
        /// </summary>
        private Clients _client;
        /// <summary>
        /// Set only when the view is opened for a table; it switches onSell between postponing and
        /// charging, and onTableLoad restores the table's saved client and cart from it.
        /// </summary>
        private Tables _table;

        /// <summary>
        /// Raises change notification so the bound total updates; callers assign it from Total()
        /// after each cart change.
        /// </summary>
        public decimal CurrentTotal
        {
            get
            {
                return _total;
            }
            set
            {
                _total = value;
                OnPropertyChanged("CurrentTotal");
            }
        }

        public string Employed
        {
            get
            {
                return _employed;
            }
            set
            {
                _employed = value;
                OnPropertyChanged("Employed");
            }
        }

        public string CurrentNote
        {
            get
            {
                return _currentNote;
            }
            set
            {
                _currentNote = value;
                OnPropertyChanged("CurrentNote");
            }
        }

        public string Anotacion
        {
            get
            {
                return _anotacion;
            }
            set
            {
                _anotacion = value;
                OnPropertyChanged("Anotacion");
            }
        }

        public string VentaCode
        {
            get { return _ventacode; }
            set
            {
                _ventacode = value;
                OnPropertyChanged("VentaCode");
            }
        }

        public Clients Client
        {
            get { return _client; }
            set
            {
                _client = value;
                OnPropertyChanged("Client");
            }
        }

        public Tables Table
        {
            get { return _table; }
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        #region Commands

        private Command _userAddCommand;
        /// <summary>
        /// Created on first access and cached, so bindings always get the same Command instance;
        /// the other command properties follow the same pattern.
        /// </summary>
        public Command UserAddCommand
        {
            get { return _userAddCommand ?? (_userAddCommand = new Command(async () => await onUserAdd())); }
        }

        /// <summary>
        /// In scan-only client mode manual creation is refused. The window check keeps a second
        /// ClientInfoPage from being pushed while one is still open.
        /// </summary>
        private async Task onUserAdd()
        {
            if (Globals.Config.UseScanClients)
            {
                await Application.Current.MainPage.DisplayAlert("Restringido", "Estas utilizando el modo solo escaneo de clientes.", "Ok");
                return;
            }

            if (ClientInfoPage.window == null)
            {
                var modal = new ClientInfoPage();
                modal.CallBack += AddClient_Callback;
                await Navigation.PushAsync(modal);
            }
        }

        /// <summary>
        /// Accepts the result only when it is a Clients, so a cancel or any other result leaves the
        /// current client in place.
        /// </summary>
        private void AddClient_Callback(object sender, object e)
        {
            var client = e as Clients;
            if (client != null)
            {
                Client = client;
            }
        }

        private Command _userSearchCommand;

        public Command UserSearchCommand
        {
            get { return _userSearchCommand ?? (_userSearchCommand = new Command(async () => await onUserSearch())); }
        }

        /// <summary>
        /// In scan-only mode, searching means scanning, so the scanner page opens instead of the
        /// search popup; onScanClient is not awaited, and its result arrives later through
        /// Scanner_Return.
        /// </summary>
        private async Task onUserSearch()
        {
            if (Globals.Config.UseScanClients)
            {
                onScanClient();
                return;
            }

            if (ClientSearchPage.window == null)
            {
                var popup = new ClientSearchPage();
                popup.CallBack += onclientSearchBack;
                await PopupNavigation.Instance.PushAsync(popup);
            }
        }

        /// <summary>
        /// Unlike AddClient_Callback, this assigns whatever comes back, so a result that is not a
        /// Clients sets Client to null.
        /// </summary>
        private void onclientSearchBack(object sender, object e)
        {
            Client = e as Clients;
        }

        private Command _userDeleteCommand;

        public Command UserDeleteCommand
        {
            get { return _userDeleteCommand ?? (_userDeleteCommand = new Command(async () => await onUserDelete())); }
        }

        /// <summary>
        /// After the user confirms, the client is reset to the one with ID 1, the same default the
        /// constructor and ClearVenta use; in scan-only mode removal is refused before any prompt.
        /// </summary>
        private async Task onUserDelete()
        {
            if (Globals.Config.UseScanClients)
            {
                await Application.Current.MainPage.DisplayAlert("Restringido", "Estas utilizando el modo solo escaneo de clientes.", "Ok");
                return;
            }

            if (await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Está seguro que desea quitar este cliente de la venta?", "Si", "No") == false) return;

            Client = ManagerDB.GetClientByID(1);
        }


        private Command _noteCommand;

        public Command NoteCommand
        {
            get { return _noteCommand ?? (_noteCommand = new Command(async () => await onNote())); }
        }

        #endregion



        /// <summary>
        /// Categories from the database, bound to the category list by onLoadCategorias.
        /// </summary>
        private List<Categorias> Cats = new List<Categorias>();

        string PromoCode = string.Empty;
        string PromoInvoiceID = string.Empty;

        /// <summary>
        /// Order matters here: the named controls exist only after InitializeComponent, the cart is
        /// bound before onTableLoad may replace it with the table's saved lines, and BindingContext
        /// is set last so bindings read the values already assigned.
        /// </summary>
        public SellPagePhone(Tables table = null)
        {
            InitializeComponent();

            window = this;

            Table = table;

            isOpenItems = false;

            // The note number is the next invoice ID: with a last ID of 41 it shows 42, formatted
            // with Globals.FormatNotes.
            CurrentNote = "Nota: " + (ManagerDB.GetInvoiceLastID() + 1).ToString(Globals.FormatNotes);

            Client = ManagerDB.GetClientByID(1);
            Employed = Globals.Employer.Name;

            //Load Categories
            onLoadCategorias();
            // onLoadCategorias and onLoadCarrito contain no await, so each runs to completion
            // before the constructor moves on.
            onLoadCarrito();


            onTableLoad();
            // Not awaited: in scan-only mode the scanner page is pushed modally while construction
            // continues.
            onScanClient();
            onTrial();

            BindingContext = this;

        }

        /// <summary>
        /// Without full access, the count from Globals.ReadSystem is matched against the listed
        /// values, every tenth from 400 to 500. At those values a warning shows 500 minus the
        /// count, so a count of 450 shows 50. Counts above 500 are stopped in onSell.
        /// </summary>
        private async void onTrial()
        {
            if (Globals.FullAccess == false)
            {
                int Num = Globals.ReadSystem();

                bool Trial = false;
                switch (Num)
                {
                    case 400: Trial = true; break;
                    case 410: Trial = true; break;
                    case 420: Trial = true; break;
                    case 430: Trial = true; break;
                    case 440: Trial = true; break;
                    case 450: Trial = true; break;
                    case 460: Trial = true; break;
                    case 470: Trial = true; break;
                    case 480: Trial = true; break;
                    case 490: Trial = true; break;
                    case 500: Trial = true; break;
                }
                if (Trial)
                {
                    MesssageView.window.MessageShow($"Modo de prueba ventas restantes: [{(500 - Num)}]", Color.FromHex("#fa3a39"));
                }
            }
        }

        /// <summary>
        /// Acts only in scan-only client mode; the scanned client comes back through
        /// Scanner_Return, which ignores a null result.
        /// </summary>
        private async Task onScanClient()
        {
            if (Globals.Config.UseScanClients)
            {
                var scan = new ScanClientPage();
                scan.ResultReturn += Scanner_Return;
                await Navigation.PushModalAsync(scan);
            }
        }

        private void Scanner_Return(object sender, Clients e)
        {
            if (e != null)
            {
                Client = e;
            }
        }

        /// <summary>
        /// Restores a table's saved state: the client by its stored UserID, kept only if found, and
        /// the cart from the JSON in Table.Items, the same format onSell writes when postponing.
        /// </summary>
        private void onTableLoad()
        {
            if (Table != null)
            {
                var user = ManagerDB.GetClientByID(Table.UserID);
                if (user != null)
                {
                    Client = user;
                }

                if (string.IsNullOrEmpty(Table.Items) == false)
                {
                    //Cargar en el carrito
                    SellItems = new ObservableCollection<Inventario>(JsonConvert.DeserializeObject<List<Inventario>>(Table.Items));
                    // The deserialized list is a new collection, so the cart control must be
                    // rebound to it.
                    Carrito.ItemsSource = SellItems;

                    //Total update
                    TotalUpdate();
                }
                else
                {
                    // A free table starts with an empty cart, not the one the last table left.
                    SellItems.Clear();
                }
            }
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

        /// <summary>
        /// Replaces Items with a fresh collection for the category and rebinds the article list;
        /// the Units shown are raw stock until UpdateCurrentUnits adjusts them.
        /// </summary>
        private void onLoadArticulos(int categoryID)
        {
            Items = new ObservableCollection<Inventario>(ManagerDB.GetArticuloByCategory(categoryID, "id", false));
            Articulos.ItemsSource = Items;
        }

        /// <summary>
        /// Lets other code hand in a cart collection; it becomes SellItems and is rebound, but
        /// CurrentTotal is not recomputed here.
        /// </summary>
        public void SetCarrito(ObservableCollection<Inventario> items)
        {
            SellItems = items;
            Carrito.ItemsSource = SellItems;
        }

        /// <summary>
        /// Opens the note popup seeded with the current Anotacion, only if no NotePage is already
        /// open; onNoteBack stores the result, and a null result keeps the old note.
        /// </summary>
        private async Task onNote()
        {
            if (NotePage.window == null)
            {
                var modal = new NotePage(Anotacion);
                modal.CallBack += onNoteBack;
                await PopupNavigation.Instance.PushAsync(modal);
            }
        }

        private void onNoteBack(object sender, object e)
        {
            if (e != null)
            {
                Anotacion = e.ToString();
            }
        }

        /// <summary>
        /// The old Items is cleared before it is replaced. Cart quantities are then subtracted from
        /// the fresh stock, and after a short delay the panel switches from categories to articles.
        /// </summary>
        private async void onCategoryCommand(object sender, ItemTappedEventArgs e)
        {
            Categorias item = e.Item as Categorias;
            if (item != null)
            {
                Items.Clear();
                onLoadArticulos(item.Id);
                UpdateCurrentUnits();
                
                await Task.Delay(100);
                Categorias.IsVisible = false;
                ItemsContent.IsVisible = true;
                isOpenItems = true;
            }
        }

        /// <summary>
        /// Makes the article list show stock net of the cart: an article with Units 10 and a cart
        /// line of the same Id with Units 3 shows 7. Articles without a cart line stay as loaded.
        /// </summary>
        private void UpdateCurrentUnits()
        {
            foreach (Inventario item in SellItems)
            {
                Inventario res = Items.Where(x => x.Id == item.Id).FirstOrDefault();
                if (res != null)
                {
                    res.Units -= item.Units;
                }
            }
        }

        /// <summary>
        /// Tapping a cart line opens the units popup for that line; its result comes to
        /// onItemUnitsResult.
        /// </summary>
        private async void onCarritoCommand(object sender, ItemTappedEventArgs e)
        {
            Inventario item = e.Item as Inventario;
            if (item != null)
            {
                var popup = new ItemUnitsPage(item);
                popup.ResultReturn += onItemUnitsResult;
                await PopupNavigation.Instance.PushAsync(popup);
            }
        }

        /// <summary>
        /// Only an Inventario result triggers a recount of the totals; any other result leaves them
        /// as they were.
        /// </summary>
        private void onItemUnitsResult(object sender, object e)
        {
            if (e is Inventario item)
            {
                TotalUpdate();
            }
        }

        /// <summary>
        /// Checks run in order: an empty cart is refused, then a count over 500 without full access
        /// stops the sale, and only then is the sale postponed or charged.
        /// </summary>
        private async void onSell(object sender, EventArgs e)
        {
            if (SellItems.Count == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Carrito", "No hay artículos agregados a la venta.", "Aceptar");
                return;
            }

            if (Globals.FullAccess == false && Globals.ReadSystem() > 500)
            {
                if (await Application.Current.MainPage.DisplayAlert("Comprar Licencia", "Para seguir realizando ventas es nesesario que compre su licencia de TeltelinPOS.\n\n¿Desea acceder a nuestro sitio para mas información?", "Comprar", "Cancelar"))
                {
                    System.Diagnostics.Process.Start(@"http://pos-shop.example/tienda/");
                }
                return;
            }

            if (Table != null)
            {
                // The accept button is Posponer, so true parks the sale on the table and false
                // goes on to payment.
                if (await Application.Current.MainPage.DisplayAlert("Acción", "Seleccione una acción.", "Posponer", "Cobrar"))
                {
                    // Postponing stores the client ID, the cart as JSON and the busy flag on the
                    // table; the view closes only when TableUpdate reports success.
                    Table.UserID = Client.ID;
                    Table.Items = JsonConvert.SerializeObject(SellItems.ToList());
                    Table.Bussy = true;

                    if (ManagerDB.TableUpdate(Table))
                    {
                        await Navigation.PopAsync();
                    }
                }
                else
                {
                    await Navigation.PushAsync(new SelectPayPage(SellItems.ToList(), Client, CurrentTotal, Descuento(), Promocion(), SubTotal(), TaxWithDescuento(), Anotacion, Table));
                }
            }
            else
            {
                // Each amount is computed at this moment from the current cart, and the payment
                // page gets a list copy, not SellItems itself; Table is null on this path.
                await Navigation.PushAsync(new SelectPayPage(SellItems.ToList(), Client, CurrentTotal, Descuento(), Promocion(), SubTotal(), TaxWithDescuento(), Anotacion, Table));
            }
        }

        /// <summary>
        /// Plain articles go to the cart one unit at a time and groups open the group popup. Every
        /// other unit type opens the scale page, whose amount returns through onItemAddFromBascula.
        /// </summary>
        private async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            Inventario item = e.Item as Inventario;
            if (item != null)
            {
                switch ((TypeUnits)item.TypeUnit)
                {
                    case TypeUnits.Default:
                        await ItemToSell(item, 1);
                        break;

                    case TypeUnits.Grupo:
                        var popup = new ItemGroupSelectPage(item);
                        await PopupNavigation.Instance.PushAsync(popup);
                        break;

                    default:
                        var basc = new BasculaPage(item);
                        basc.ResultReturn += onItemAddFromBascula;
                        await PopupNavigation.Instance.PushAsync(basc);
                        break;
                }
            }
        }

        /// <summary>
        /// The scale page passes the tapped article as sender and the entered amount as e; a zero
        /// amount or a sender that is not an Inventario adds nothing. The cart gets a copy, so the
        /// listed article keeps its price.
        /// </summary>
        private async void onItemAddFromBascula(object sender, decimal e)
        {
            /*Matemática para calcular precio por litros y kilos*/

            Inventario item = sender as Inventario;
            decimal unit = e;

            //zero validation
            if (unit == 0) return;

            if (item != null)
            {
                Inventario work = new Inventario();
                work.Copy(item);

                // An amount written with a decimal point is taken as whole kilos or litres and
                // scaled to thousandths, or to hundredths for ConBascula: 1.5 kilos becomes 1500.
                // A whole number such as 250 is kept as entered. The test reads the current
                // culture's text of the number and looks for a point, not a comma.
                if (unit.ToString().Contains("."))
                {
                    switch (work.TypeUnit)
                    {
                        case (int)TypeUnits.Kilos:
                        case (int)TypeUnits.Litros:
                            unit = unit * 1000;
                            break;
                        case (int)TypeUnits.ConBascula:
                            unit = unit * 100;
                            break;
                    }
                }

                // Units now hold the scaled amount, and the price becomes price per stock unit
                // times that amount: a price of 80 with 1500 gives 80 / 1000 * 1500 = 120, and for
                // ConBascula a price of 20 with 50 gives 20 / 100 * 50 = 10. Other types keep
                // their price.
                work.Units = unit;

                //Calcular precio del pesado
                switch (work.TypeUnit)
                {
                    case (int)TypeUnits.Kilos:
                        work.Price = (work.Price / 1000) * work.Units;
                        break;
                    case (int)TypeUnits.Litros:
                        work.Price = (work.Price / 1000) * work.Units;
                        break;
                    case (int)TypeUnits.ConBascula:
                        work.Price = (work.Price / 100) * work.Units;
                        break;
                }

                work.UnitPeso = unit;
                // Because the copy's type is not Default, ItemToSell adds it as its own cart line,
                // with no merging or stock check.
                await ItemToSell(work, work.Units);
            }
        }

        private void onItemBack(object sender, EventArgs e)
        {
            ItemsContent.IsVisible = false;
            Categorias.IsVisible = true;
            isOpenItems = false;
        }

        /// <summary>
        /// Only CurrentTotal is stored; the value Descuento returns here is not kept.
        /// </summary>
        public void TotalUpdate()
        {
            CurrentTotal = Total();
            Descuento();
        }

        /// <summary>
        /// The cart line is always a copy of the article passed in, so changing its Units and Price
        /// leaves the listed article alone; only the tracked-stock branch lowers the listed
        /// article's Units.
        /// </summary>
        public async Task ItemToSell(Inventario item, decimal units = 1)
        {
            Inventario CurrentItem = new Inventario();
            CurrentItem.Copy(item);

            CurrentItem.Units = units;

            // Group items (TypeUnits.Grupo) never go to the cart directly; the group selection popup
            // handles them.
            if (CurrentItem.TypeUnit == (int)TypeUnits.Grupo)
            {
                var popup = new ItemGroupSelectPage(item);
                await PopupNavigation.Instance.PushAsync(popup);
                return;
            }

            if (item.TypeUnit == (int)TypeUnits.Default)
            {
                if (CurrentItem.Inventariar)
                {
                    // Adding goes ahead only when the value returned here covers the requested
                    // units and is above zero; otherwise the sold-out message shows and the cart
                    // is unchanged.
                    var tempUnits = Functions.GetRealCurrentCount(SellItems, item, CurrentItem, true);

                    if (tempUnits >= units && tempUnits > decimal.Zero)
                    {
                        // The listed article's stock drops by the units added; onDelete puts them
                        // back.
                        item.Units = item.Units - CurrentItem.Units;
                        if (SellItems.Count > 0)
                        {
                            Inventario dup = SellItems.Where(x => x.Id == CurrentItem.Id).FirstOrDefault();
                            if (dup != null)
                            {
                                // A repeated article replaces its old line: the units add up, and
                                // Price becomes the new line's Price times the combined Units. A
                                // Price of 12 with 2 already in the cart gives Units 3 and Price
                                // 36. The merged line moves to the end of the cart.
                                CurrentItem.Units += dup.Units;
                                CurrentItem.Price = CurrentItem.Price * CurrentItem.Units;
                                SellItems.Remove(dup);
                            }
                        }
                        SellItems.Add(CurrentItem);
                        CurrentTotal = Total();
                    }
                    else
                    {
                        MesssageView.window.MessageShow("Artículo agotado", Color.FromHex("#fa3a39"));
                    }
                }
                else
                {
                    // Untracked articles merge the same way, with no stock check.
                    if (SellItems.Count > 0)
                    {
                        Inventario dup = SellItems.Where(x => x.Id == CurrentItem.Id).FirstOrDefault();
                        if (dup != null)
                        {
                            CurrentItem.Units += dup.Units;
                            CurrentItem.Price = CurrentItem.Price * CurrentItem.Units;
                            SellItems.Remove(dup);
                        }
                    }

                    SellItems.Add(CurrentItem);
                    await Task.Delay(10);
                    CurrentTotal = Total();
                }
            }
            else
            {
                // Weighed and other non-Default lines are always appended separately, so two
                // weighings of one article give two cart lines.
                SellItems.Add(CurrentItem);
                await Task.Delay(10);
                CurrentTotal = Total();
            }
        }

        /// <summary>
        /// Included tax is subtracted in SubTotal and added back here, so such lines count at their
        /// full Price. A 116 line with 16 included gives 100 + 16 = 116, and a 100 line with 16
        /// added gives 100 + 16 = 116, before discounts. Promocion is not part of this sum. Any
        /// exception yields 0.
        /// </summary>
        public decimal Total()
        {
            decimal value = decimal.Zero;
            try
            {
                value = SubTotal() + TaxIncluido() + TaxAgregado() - Descuento();
            }
            catch
            {
                return decimal.Zero;
            }
            return value;
        }

        /// <summary>
        /// Sums each line's Descuento over a copy of the cart; an exception yields 0.
        /// </summary>
        public decimal Descuento()
        {
            decimal discont = decimal.Zero;
            try
            {
                var list = SellItems.ToList();
                foreach (Inventario item in list)
                {
                    discont = discont + item.Descuento;
                }
            }
            catch (Exception)
            {
                return decimal.Zero;
            }
            return discont;
        }

        /// <summary>
        /// Line prices are summed, then the tax contained in them is removed, giving the amount
        /// before included tax.
        /// </summary>
        public decimal SubTotal()
        {
            decimal value = decimal.Zero;
            try
            {
                var list = SellItems.ToList();
                foreach (Inventario item in list)
                {
                    value = value + item.Price;
                }

                value = value - TaxIncluido();
            }
            catch (Exception)
            {
                return decimal.Zero;
            }
            return value;
        }

        //imp. Incluido
        public decimal TaxIncluido()
        {
            decimal value = decimal.Zero;
            try
            {
                // Only lines with TypeImpuesto 0 and a positive Iva count. An exception anywhere
                // makes the whole result 0, not a partial sum.
                foreach (Inventario item in SellItems)
                {
                    if (item.TypeImpuesto == 0 && item.Iva > decimal.Zero)
                    {
                        var impuesto = item.Iva;
                        if (impuesto.ToString().Length == 1)
                        {
                            // Included tax is taken back out of a price that already contains it.
                            // The percent is turned into a factor: Iva 5 gives 1.05 and 0.05,
                            // so a price of 105 yields 105 / 1.05 * 0.05 = 5.00. Each line is
                            // rounded to 2 decimals before summing.
                            value = value + Math.Round(item.Price / (1 + impuesto / 100) * (impuesto / 100), 2);
                        }
                        else
                        {
                            // With two or more digits, Iva 16 gives 1.16 and 0.16, so a price of
                            // 116 yields 16.00, and Iva 8.5 gives 1.085 and 0.085.
                            value = value + Math.Round(item.Price / (1 + impuesto / 100) * (impuesto / 100), 2);
                        }
                    }
                }
            }
            catch
            {
                return decimal.Zero;
            }
            return value;
        }

        //imp. Añadido
        public decimal TaxAgregado()
        {
            decimal value = decimal.Zero;
            try
            {
                foreach (Inventario item in SellItems)
                {
                    if (item.TypeImpuesto == 1 && item.Iva > decimal.Zero)
                    {
                        // Added tax is that percent of the line price, not rounded, unlike the
                        // included tax: Iva 16 on 100 gives 16.
                        value = value + (item.Iva / 100) * item.Price;
                    }
                }
            }
            catch
            {
                return decimal.Zero;
            }
            return value;
        }

        //Impuesto total con descuento
        public decimal TaxWithDescuento()
        {
            // The discount correction uses the same included-tax ratio for lines of both tax
            // types. On error the message goes to the console and 0 is returned.
            try
            {
                decimal value = TaxIncluido() + TaxAgregado();
                // Each line's discount is money taken off a price that holds its tax, so the tax
                // within it comes off: 10 off a line at 16 takes 10 * 16 / 116 = 1.38.
                if (Descuento() > decimal.Zero)
                {
                    value = value - SellItems.Where(x => (x.TypeImpuesto == 0 || x.TypeImpuesto == 1) && x.Iva > decimal.Zero).Sum(x => x.Descuento * x.Iva / (100 + x.Iva));
                    return value;
                }
                else
                {
                    return value;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return decimal.Zero;
            }
        }

        /// <summary>
        /// While PromoCode is empty the result is 0. Otherwise the promotion is looked up again for
        /// every cart line and applies only with PromoType 1; its Items text lists item ids
        /// separated by '|'.
        /// </summary>
        public decimal Promocion()
        {
            decimal count = decimal.Zero;
            foreach (Inventario item in SellItems)
            {
                if (PromoCode != null && PromoCode != string.Empty)
                {
                    var promo = ManagerDB.GetPromotionByCode(PromoCode);
                    if (promo != null && promo.PromoType == 1)
                    {
                        string[] array = new string[0];
                        if (promo.Items != string.Empty && promo.Items != null)
                        {
                            try
                            {
                                array = promo.Items.Split('|');
                            }
                            catch (Exception e1)
                            {
                                Console.WriteLine("Error: " + e1);
                            }

                            foreach (string Str in array)
                            {
                                try
                                {
                                    // An entry that is not a number throws inside this try, is
                                    // logged and skipped, and the remaining ids are still checked.
                                    // Matching uses ItemID, not Id.
                                    if (Str != "" && Convert.ToInt32(Str) == item.ItemID)
                                    {
                                        // A one-digit Total is read as single-digit percent: 5
                                        // gives 0.05, and 15 gives 0.15. The rate applies to Price,
                                        // which already covers the line's units. Each line counts
                                        // once, because of the break after the first matching id.
                                        if (promo.Total.ToString().Length == 1)
                                        {
                                            count += item.Price * Convert.ToDecimal("0.0" + promo.Total.ToString());
                                        }
                                        else
                                        {
                                            count += item.Price * Convert.ToDecimal("0." + promo.Total.ToString());
                                        }
                                        break;
                                    }
                                }
                                catch (Exception e2)
                                {
                                    Console.WriteLine("Error: " + e2.ToString());
                                }
                            }
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// The line comes from the menu item's binding context. Only when it was really removed are
        /// its units returned to the matching article in Items, undoing the decrease made when it
        /// was added, and the total recounted.
        /// </summary>
        private void onDelete(object sender, EventArgs e)
        {
            Inventario item = (sender as MenuItem).BindingContext as Inventario;
            if (item != null && SellItems.Remove(item))
            {
                Inventario res = Items.Where(x => x.Id == item.Id).FirstOrDefault();
                if (res != null)
                {
                    res.Units += item.Units;
                }
                CurrentTotal = Total();
            }
        }

        /// <summary>
        /// Both collections are cleared in place, so the controls bound to them stay bound. The
        /// total recomputes to 0 from the empty cart, the client goes back to ID 1 and the category
        /// list shows again. CurrentNote is not changed here.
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
