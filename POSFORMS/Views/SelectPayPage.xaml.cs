/*
 * Runs the payment step of a sale: the page receives the cart, client, totals and an optional
 * table, collects cash or card amounts from a keypad or from the card dependency service, and
 * turns them into a stored invoice. Amounts pass through AddMoney into Items, GetRecidido sums
 * them into Recibido, and onAccept, onCobrar, onPending or the card callback then call CreateSell.
 * CreateSell checks the client and the invoice limit, and CreateInvoice stores the invoice, its
 * paid or abono state, the history and the promotion updates. On success the table is released and
 * SellOkPage is pushed, with SelectPayed, Items, Recibido and InvoiceCreate as the state these
 * handlers share.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using POS_FORMS.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPayPage : ContentPage, INotifyPropertyChanged
    {
        #region init
        private decimal _total = 0;
        private decimal _recibido = 0;
        /// <summary>
        /// Change is set only in CreateSell and only when Recibido exceeds CurrentTotal, so
        /// otherwise it keeps its earlier value, which starts at 0.
        /// </summary>
        private decimal _cambio = 0;
        private decimal _tax = 0;
        int invoiceID, invoiceCode = 0;
        /// <summary>
        /// Re-entry guard for CreateInvoice; while it is true, a second call builds no invoice and
        /// returns false.
        /// </summary>
        bool InvoiceCreate = false;
        Invoice _invoice;

        string _caption;
        string _numbers;
        /// <summary>
        /// Each command is created on first access and then reused, and it wraps the matching async
        /// Task method of the same name.
        /// </summary>
        public Xamarin.Forms.Command onCancelCommand => _onCancelCommand ?? (_onCancelCommand = new Xamarin.Forms.Command(async () => await onCancel()));
        private Xamarin.Forms.Command _onCancelCommand;

        public Xamarin.Forms.Command onDeleteCommand => _onDeleteCommand ?? (_onDeleteCommand = new Xamarin.Forms.Command(async () => await onDelete()));
        private Xamarin.Forms.Command _onDeleteCommand;

        public Xamarin.Forms.Command onPendingCommand => _onPendingCommand ?? (_onPendingCommand = new Xamarin.Forms.Command(async () => await onPending()));
        private Xamarin.Forms.Command _onPendingCommand;

        public Xamarin.Forms.Command onAcceptCommand => _onAcceptCommand ?? (_onAcceptCommand = new Xamarin.Forms.Command(async () => await onAccept()));
        private Xamarin.Forms.Command _onAcceptCommand;

        /// <summary>
        /// Keypad text that onAccept and onPending parse into an amount; "0" is the idle value that
        /// the first digit replaces.
        /// </summary>
        public string Numbers
        {
            get { return _numbers; }
            set
            {
                _numbers = value;
                OnPropertyChanged(nameof(Numbers));

            }
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                OnPropertyChanged(nameof(Caption));

            }
        }

        public decimal CurrentTotal
        {
            get { return _total; }
            set
            {
                _total = value;
                OnPropertyChanged(nameof(CurrentTotal));

            }
        }

        public decimal Recibido
        {
            get { return _recibido; }
            set
            {
                _recibido = value;
                OnPropertyChanged(nameof(Recibido));
            }
        }

        public decimal Cambio
        {
            get { return _cambio; }
            set
            {
                _cambio = value;
                OnPropertyChanged(nameof(Cambio));
            }
        }

        Clients _client;
        public Clients Client
        {
            get { return _client; }
            set
            {
                _client = value;
                OnPropertyChanged(nameof(Client));
            }
        }
        string _anotacion;
        public string Anotacion
        {
            get { return _anotacion; }
            set
            {
                _anotacion = value;
                OnPropertyChanged(nameof(Anotacion));
            }
        }
        decimal _descuento=0;
        public decimal Descuento
        {
            get { return _descuento; }
            set
            {
                _descuento = value;
                OnPropertyChanged(nameof(Descuento));
            }
        }
        decimal _promocion = 0;
        public decimal Promocion
        {
            get { return _promocion; }
            set
            {
                _promocion = value;
                OnPropertyChanged(nameof(Promocion));
            }
        }
        decimal _subTotal = 0;
        public decimal SubTotal
        {
            get { return _subTotal; }
            set
            {
                _subTotal = value;
                OnPropertyChanged(nameof(SubTotal));
            }
        }
        decimal _taxWithDescuento = 0;
        public decimal TaxWithDescuento
        {
            get { return _taxWithDescuento; }
            set
            {
                _taxWithDescuento = value;
                OnPropertyChanged(nameof(TaxWithDescuento));
            }
        }
        /// <summary>
        /// Tax added by onAddTax on top of the total; CreateInvoice stores it as part of Impuesto
        /// along with TaxWithDescuento.
        /// </summary>
        public decimal Tax
        {
            get { return _tax; }
            set
            {
                _tax = value;
                OnPropertyChanged(nameof(Tax));
            }
        }
        Tables _table;
        public Tables Table
        {
            get { return _table; }
            set
            {
                _table = value;
                OnPropertyChanged(nameof(Table));
            }
        }
        /// <summary>
        /// Payment entries shown in the Data list; AddMoney keeps at most one entry per PayType.
        /// </summary>
        ObservableCollection<MoneyItem> Items = new ObservableCollection<MoneyItem>();

        List<Inventario> SellItems = new List<Inventario>();
        string PromoCode = string.Empty;
        string PromoInvoiceID = string.Empty;

        #endregion

        /// <summary>
        /// Needs a non-null client because its Name becomes the page title; the table is optional
        /// and is released after a successful sale.
        /// </summary>
        public SelectPayPage(List<Inventario> sellItems, Clients client, decimal total, decimal descuento, decimal promocion, decimal subTotal, decimal taxWithDescuento, string anotacion, Tables table = null)
        {
            InitializeComponent();
            Caption = "EFECTIVO";
            Title = client.Name;
            SellItems = sellItems;
            Client = client;
            CurrentTotal = total;
            Descuento = descuento;
            Promocion = promocion;
            SubTotal = subTotal;
            TaxWithDescuento = taxWithDescuento;
            Anotacion = anotacion;
            Table = table;

            Data.ItemsSource = Items;
            barEfectivo.BackgroundColor = Color.FromHex("#007AFE");
            barTarjeta.BackgroundColor = Color.White;
            labelEfectivo.TextColor = Color.White;
            labelTarjeta.TextColor = Color.Black;
            Numbers = "0";
            BindingContext = this;
        }

        /// <summary>
        /// Sets up only the display state, with no client, items or totals.
        /// </summary>
        public SelectPayPage()
        {
            InitializeComponent();
            Caption = "EFECTIVO";
            Data.ItemsSource = Items;
            barEfectivo.BackgroundColor = Color.FromHex("#007AFE");
            barTarjeta.BackgroundColor = Color.White;
            labelEfectivo.TextColor = Color.White;
            labelTarjeta.TextColor = Color.Black;
            Numbers = "0";
            BindingContext = this;
        }

        /// <summary>
        /// Records the sale as pending (status 0) with whatever has been received so far.
        /// </summary>
        private void onPendiente(object sender, EventArgs e)
        {
            CreateSell(0);
        }
        /// <summary>
        /// Selected payment mode: 0 is cash and 1 is card; onAccept and onPending use it to choose
        /// the PayType of a typed amount.
        /// </summary>
        int SelectPayed = 0;
        private void onEfectivo(object sender, EventArgs e)
        {
            Caption = "EFECTIVO";
            SelectPayed = 0;
            barEfectivo.BackgroundColor = Color.FromHex("#007AFE");
            barTarjeta.BackgroundColor = Color.White;
            labelEfectivo.TextColor = Color.White;
            labelTarjeta.TextColor = Color.Black;
        }

        /// <summary>
        /// Merges the new amount with any entries of the same type. For example, cash entries of
        /// 100 and 50 followed by AddMoney(20) leave a single cash entry of 170. ToList takes a
        /// snapshot first, so removing from Items inside the loop is allowed.
        /// </summary>
        void AddMoney(decimal cantidad, PayType type = PayType.Money)
        {
            decimal total = 0;
            MoneyItem item = new MoneyItem();
            item.Type = type;
            item.Currency = "MX";
            item.Total = cantidad;
            var current = Items.Where(x => x.Type == item.Type).ToList();
            if (current != null)
            {
                for (int i = 0; i < current.Count(); i++)
                {
                    MoneyItem existing = current[i];
                    total += existing.Total;
                    Items.Remove(existing);
                }
                item.Total += total;

            }
            Items.Add(item);
        }

        /// <summary>
        /// Sums every entry of every type, so Recibido is cash plus card.
        /// </summary>
        decimal GetRecidido()
        {
            decimal total = 0;
            foreach (var item in Items)
            {
                total += item.Total;
            }
            return total;
        }

        private void onTarjeta(object sender, EventArgs e)
        {
            Caption = "TARJETA";
            SelectPayed = 1;
            barTarjeta.BackgroundColor = Color.FromHex("#007AFE");
            barEfectivo.BackgroundColor = Color.White;
            labelEfectivo.TextColor = Color.Black;
            labelTarjeta.TextColor = Color.White;

            // On iOS with the card reader enabled, only the part still owed is charged. For
            // example, a total of 300 with 100 already received in cash charges 200, and nothing
            // is charged once the total is covered.
            if(Globals.Platform == PLATFORM.IOS && Globals.Config.UseiZettle)
            {
                Recibido = GetRecidido();
                decimal Faltante = CurrentTotal - Recibido;
                
                if (Faltante > 0)
                {
                    DependencyService.Get<Services.iZettle>().Charge(SellPage.window, (double)Faltante, onCallbackTarjeta);

                }
            }
        }

        Services.iZettleModel Payment_Info;
        /// <summary>
        /// Result of the card charge. A positive amount is added as a card entry, and the sale
        /// completes here only when that card amount by itself reaches CurrentTotal.
        /// </summary>
        void onCallbackTarjeta(object sender, object e)
        {
            decimal Monto = 0;
            if (Globals.Platform == PLATFORM.IOS)
            {
                // Payment_Info is kept so that card entries become locked in onDelete and so that
                // CreateInvoice can serialize it into Card_Info.
                Payment_Info = e as Services.iZettleModel;
                if (Payment_Info != null)
                {
                    Monto = Payment_Info.amount;
                    if (Monto > 0)
                    {
                        AddMoney(Monto, PayType.CreditCard);
                        Recibido = GetRecidido();
                        if (Monto >= CurrentTotal)
                        {
                            CreateSell(1);
                        }
                    }
                    System.Console.WriteLine("iZettleSDKPaymentInfo: " + Payment_Info.authorizationCode);
                }
            }
        }
        
        /// <summary>
        /// Handler for removing one payment entry through its menu item; a card entry stays in
        /// place once a card result has been received.
        /// </summary>
        private void onDelete(object sender, EventArgs e)
        {
            var item = (sender as MenuItem).BindingContext as MoneyItem;
            if (item != null)
            {
                if (item.Type == PayType.CreditCard && Payment_Info != null)
                {
                    return;
                }
                else
                {
                    if(Items.Remove(item))
                    {
                        Recibido = GetRecidido();
                    }
                    
                }
            }
        }

        /// <summary>
        /// Completes a paid sale only when the entries already received cover the total; otherwise
        /// it shows an alert and nothing is saved.
        /// </summary>
        async void onCobrar(object sender, EventArgs e)
        {
            if (Recibido < CurrentTotal)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Monto Insuficiente", "Debes cubrir el monto del total a cobrar.", "Aceptar");
            }
            else
            {
                CreateSell(1);
            }

        }

        /// <summary>
        /// isPayed is passed to CreateInvoice as both the invoice status and the pay type, so 1
        /// means paid and 0 means pending.
        /// </summary>
        async void CreateSell(int isPayed)
        {
            // A pending sale for the client with ID 1 asks for confirmation first, and answering
            // No stops here.
            if(isPayed == 0 && Client.ID == 1)
            {
                if(!await DisplayAlert("Requerido", "Para realizar una venta pendiente debes seleccionar un cliente.\n\n¿Deseas continuar de todos modos?", "Si","No"))
                {
                    return;
                }
            }


            // Without full access, once more than 100 invoices are stored the sale is not created;
            // the user can only open the store page.
            if (!Globals.FullAccess && ManagerDB.GetInvoiceCount() > 100)
            {
                if (await DisplayAlert("Comprar Licencia", "Para seguir realizando ventas es necesario que compre su licencia de Nimbus POS.", "Comprar", "Ok"))
                {
                    await Launcher.OpenAsync(new Uri("http://pos-store.example/tienda/"));
                }
            }
            else
            {
                // For example, a total of 250 with 300 received gives a Cambio of 50 before the
                // invoice is written.
                if(Recibido > CurrentTotal)
                {
                    Cambio = Recibido - CurrentTotal;
                }
                if (await CreateInvoice(isPayed, isPayed, Recibido, Cambio))
                {
                    // Frees the table by clearing its employee, user and items and marking it not
                    // busy, then saves it before the confirmation page opens.
                    if (Table != null)
                    {
                        Table.Employee = string.Empty;
                        Table.UserID = 0;
                        Table.Items = String.Empty;
                        Table.Bussy = false;
                        ManagerDB.TableUpdate(Table);
                    }
                    await Navigation.PushAsync(new SellOkPage(_invoice));
                }
            }
        }

        /// <summary>
        /// Returns true only after the invoice is stored and its history is written. Status values
        /// 4 and 5 skip all of this and return true without saving anything. An exception is shown
        /// and returns whether the invoice was already stored, so a stored sale still frees the
        /// table and opens the confirmation page instead of being charged again.
        /// </summary>
        async Task<bool> CreateInvoice(int invoiceStatus, int payType, decimal recibido, decimal cambio)
        {
            // Stays false until InvoiceADD succeeds, so the catch block's return value tells
            // whether the invoice reached the store.
            bool status = false;
            int facturado = 0;
            await Task.Delay(10);
            #region new invoice
            try
            {
                if (invoiceStatus != 4 && invoiceStatus != 5)
                {
                    // With StartNotes at 0, the code continues from the highest stored invoice
                    // number. Otherwise numbering starts after StartNotes and then continues from
                    // the highest stored number; for example StartNotes 500 gives 501, then 502.
                    if (Globals.Business.StartNotes == 0)
                    {
                        // For example, with StartNotes at 0 and the highest stored number at 41,
                        // the new code is 42. The ID is computed the same way from the last stored
                        // ID.
                        invoiceCode = ManagerDB.GetInvoiceNumber() + 1;
                        invoiceID = ManagerDB.GetInvoiceLastID() + 1;
                    }
                    else
                    {
                        invoiceCode = Math.Max(Globals.Business.StartNotes, ManagerDB.GetInvoiceNumber()) + 1;
                        invoiceID = ManagerDB.GetInvoiceLastID() + 1;
                    }

                    // The display code is the number formatted with Globals.FormatNotes, and the
                    // date and time use the configured formats.
                    string strCodigoALN = invoiceCode.ToString(Globals.FormatNotes);
                    var now = DateTime.Now;
                    string Fecha = now.ToString(Globals.FormatDate);
                    string Hora = now.ToString(Globals.FormatTime);
                    string TypeMoney = string.Empty;
                    #region multiform money
                    // All payment entries are turned into one string that is stored on the invoice
                    // as Moneys.
                    TypeMoney = Functions.MoneytoString(Items.ToList());
                    #endregion

                    // The flag is set before the insert, so a repeat call skips building a second
                    // invoice while it is still set. It is cleared at the end of the success path,
                    // when the insert fails, or in the catch block.
                    if (!InvoiceCreate)
                    {
                        InvoiceCreate = true;
                        _invoice = new Invoice();
                        _invoice.UserID = Client.ID;
                        _invoice.InvoiceCode = strCodigoALN;
                        _invoice.Description = Anotacion;
                        _invoice.Fecha = now.ToString(Globals.FormatValidDate);
                        _invoice.Date = Fecha;
                        _invoice.Time = Hora;
                        _invoice.Total = CurrentTotal;
                        _invoice.Ganancia = 0;
                        _invoice.Descuento = Descuento ;
                        _invoice.Promocion = Promocion;
                        _invoice.Employee = Globals.Employer.Name;
                        _invoice.Paid = invoiceStatus;
                        _invoice.SubTotal = SubTotal;
                        // Impuesto combines the tax passed in from the cart with any tax added on
                        // this page.
                        _invoice.Impuesto = TaxWithDescuento + Tax;
                        _invoice.Facturado = facturado;
                        _invoice.PayType = payType;
                        _invoice.Payed = Recibido;
                        _invoice.Change = Cambio;
                        _invoice.Moneys = TypeMoney;
                        _invoice.UsePromocionCode = string.Empty;
                        _invoice.Latitude = Globals.Location.position.Latitude;
                        _invoice.Longitude = Globals.Location.position.Longitude;
                        _invoice.ChangeType = Globals.Config.TypeChange;
                        if (Table != null)
                        {
                            _invoice.Table = Table.Name;
                        }
                        if(Payment_Info != null)
                        {
                            _invoice.Card_Info = JsonConvert.SerializeObject(Payment_Info);
                        }
                        
                        // If the insert fails, the flag is cleared below and the method returns
                        // false, so CreateSell neither frees the table nor navigates.
                        status = ManagerDB.InvoiceADD(_invoice);
                        if (status)
                        {
                            // Reloads the stored invoice so that its ID is available to AddAbono.
                            // A pending invoice with money received becomes paid when Payed covers
                            // Total, and otherwise it is recorded as an abono of the received
                            // amount; for example, a pending total of 250 with 100 received adds
                            // an abono of 100.
                            _invoice = ManagerDB.GetLastInvoice();
                            if (_invoice.Paid == 0 && _invoice.Payed > 0)
                            {
                                if (_invoice.Payed >= _invoice.Total)
                                {
                                    _invoice.Paid = 1;//termina de pagar abono
                                    if (ManagerDB.InvoiceUpdate(_invoice))
                                    {
                                    }
                                }
                                else
                                {
                                    _invoice.isAbono = true;
                                    _invoice.AsAbono = true;
                                    Functions.AddAbono(_invoice.ID, recibido);
                                }
                            }
                        }
                        else
                            InvoiceCreate = false;

                    }

                    if (status)
                    {
                        //agregamos al historial
                        bool isCredit = false;
                        // Reloads the last invoice again; Paid equal to 1 is what marks the
                        // history entry as credit.
                        _invoice = ManagerDB.GetInvoiceLast();
                        if (_invoice.Paid == 1)
                            isCredit = true;
                        Functions.CreateHistorial(_invoice, SellItems, isCredit, false, "");


                        #region promocion descuento por ticket

                        // With a promotion code set, its use count goes up by one, and when
                        // PromoInvoiceID is also set that ID is appended to Tickets followed by
                        // "|".
                        if (!string.IsNullOrEmpty(PromoCode))
                        {
                            Promociones promo = ManagerDB.GetPromotionByCode(PromoCode);
                            promo.Count++;
                            bool updatePromo = ManagerDB.UpdatePromocion(promo);
                            System.Console.WriteLine("Promo Status: " + updatePromo.ToString());

                            if (!string.IsNullOrEmpty(PromoInvoiceID))
                            {
                                if (promo != null)
                                {
                                    promo.Tickets = promo.Tickets + PromoInvoiceID + "|";
                                    updatePromo = ManagerDB.UpdatePromocion(promo);
                                    System.Console.WriteLine("Promo Status: " + updatePromo.ToString());
                                }
                            }
                        }
                        #endregion
                        InvoiceCreate = false;

                        return true;
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                // Clears the guard so the sale can be tried again after the error is shown.
                InvoiceCreate = false;
                await DisplayAlert("Error", "No se pudo completar la venta: " + e.Message, "Aceptar");
                return status;
            }
            #endregion
        }

        /// <summary>
        /// Applies the configured tax once, because it runs only while Tax is 0. A one-digit rate
        /// is padded, so 8 becomes 0.08, and 16 becomes 0.16; for example, a total of 100 at 16
        /// adds a Tax of 16, giving a CurrentTotal of 116.
        /// </summary>
        async void onAddTax(object sender, EventArgs e)
        {
            if (Tax == 0)
            {
                if (Globals.Config.Impuesto.ToString().Length == 1)
                {
                    Tax = CurrentTotal * Convert.ToDecimal("0.0" + Globals.Config.Impuesto.ToString());
                }
                else
                {
                    Tax = CurrentTotal * Convert.ToDecimal("0." + Globals.Config.Impuesto.ToString());
                }
                CurrentTotal += Tax;

                await DisplayAlert("Impuesto Agregado", string.Format("Se ha agregado un impuesto del '{0}%' a la venta", Globals.Config.Impuesto), "Ok");
            }
        }

        /// <summary>
        /// Appends the button's text; a lone "0" is replaced, so pressing 5 on "0" gives "5"
        /// instead of "05".
        /// </summary>
        private void onNumber(object sender, EventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                if (!String.IsNullOrEmpty(Numbers) && Numbers.Length == 1 && Numbers.Substring(0, 1) == "0")
                {
                    Numbers = "";
                }
                Numbers += button.Text;
            }

        }

        /// <summary>
        /// Adds at most one decimal point, and only after something has been typed; after onAccept
        /// clears the text, a digit must come first.
        /// </summary>
        private void onDot(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(Numbers) && !Numbers.Contains("."))
            {
                Numbers += ".";
            }
        }

        /// <summary>
        /// Removes the last character and falls back to "0" when nothing is left, so "7" becomes
        /// "0" and "12" becomes "1".
        /// </summary>
        async Task onDelete()
        {
            string lastValue = Numbers.ToString();
            if (!String.IsNullOrEmpty(lastValue) && lastValue.Length > 0)
            {
                string auxResult = lastValue.Substring(0, lastValue.Length - 1);
                if (!String.IsNullOrEmpty(auxResult))
                    Numbers = auxResult;
                else
                    Numbers = "0";
            }
        }

        async Task onCancel()
        {
            // Closes the current popup through the popup navigation service.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Convert.ToDecimal uses the current culture, and text that does not parse counts as 0.
        /// Any positive amount is added under the selected mode, and the sale is then saved as
        /// pending whether or not the total is covered.
        /// </summary>
        async Task onPending()
        {
            decimal d = 0;

            try
            {
                d = Convert.ToDecimal(Numbers);
            }
            catch
            {
                d = 0;
            }
            //no saber cuanto pagara
            if (SelectPayed == 0)//efectivo
            {                
                if (d > 0)
                {
                    AddMoney(d, PayType.Money);
                    Recibido = GetRecidido();
                }
                CreateSell(0);
            }
            else//tarjeta
            {
                if (d > 0)
                {
                    AddMoney(d, PayType.CreditCard);
                    Recibido = GetRecidido();
                }
                CreateSell(0);
            }

        }

        /// <summary>
        /// Clears the keypad after reading it. The sale completes once the sum of all entries
        /// reaches the total; for example, with a total of 250, accepting 200 in cash saves
        /// nothing, and accepting 100 more makes Recibido 300 and creates a paid sale with 50 in
        /// change.
        /// </summary>
        async Task onAccept()
        {
            decimal d = 0;

            try
            {
                d = Convert.ToDecimal(Numbers);
            }
            catch
            {
                d = 0;
            }
            Numbers = string.Empty;

            if (SelectPayed == 0)//efectivo
            {
                if (d > 0)
                {
                    AddMoney(d, PayType.Money);
                    Recibido = GetRecidido();
                    if (Recibido >= CurrentTotal)
                    {
                        CreateSell(1);
                    }
                }
            }
            else//tarjeta
            {
                // In card mode the typed amount is only recorded as a card entry, with no call to
                // the card reader.
                if (d > 0)
                {
                    AddMoney(d, PayType.CreditCard);
                    Recibido = GetRecidido();

                    if (Recibido >= CurrentTotal)
                    {
                        CreateSell(1);
                    }
                }
            }
        }
    }
}
