/*
 * Records partial payments against an invoice. Payment rows are loaded from the invoice's Moneys
 * string into Items. New cash or card amounts come in through a number-pad popup, and each change
 * is written back to the invoice and saved through ManagerDB. Recibido is only ever set to the sum
 * of Items, and Faltante to CurrentTotal minus Recibido, so Items must change before either is
 * recomputed. The page is its own BindingContext, which is why every setter raises a change
 * notification. onCobrar saves, fires CallBack and closes the page.
 */
using POS_FORMS.Models;
using POS_FORMS.Popups;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AbonosPage : ContentPage
    {
        private Invoice _invoice;
        private decimal _total;
        private decimal _recibido;
        private decimal _cambio;
        private decimal _faltante;
        /// <summary>
        /// Raised with null event data by onCobrar, only after the invoice update succeeds.
        /// </summary>
        public EventHandler<object> CallBack;

        public decimal CurrentTotal
        {
            get { return _total; }
            set
            {
                this._total = value;
                OnPropertyChanged("CurrentTotal");
            }
        }
        public decimal Recibido
        {
            get { return _recibido; }
            set
            {
                this._recibido = value;
                OnPropertyChanged("Recibido");
            }
        }

        public decimal Faltante
        {
            get { return _faltante; }
            set
            {
                this._faltante = value;
                OnPropertyChanged("Faltante");
            }
        }

        public decimal Cambio
        {
            get { return _cambio; }
            set
            {
                this._cambio = value;
                OnPropertyChanged("Cambio");
            }
        }

        public Invoice Invoice
        {
            get { return _invoice; }
            set
            {
                this._invoice = value;
                OnPropertyChanged("Invoice");
            }
        }

        /// <summary>
        /// Created on first read and reused afterwards, so bindings always get the same Command
        /// instance.
        /// </summary>
        private Command _onPrintCommand;
        public Command onPrintCommand
        {
            get
            {
                return _onPrintCommand ?? (_onPrintCommand = new Command(async () =>
                {
                    await onPrint();
                }));
            }
        }

        private async System.Threading.Tasks.Task onPrint()
        {
            var print = new Print.PrintAbono(Invoice);
            await print.Print();
        }

        public List<Historial> historial = new List<Historial>();
        /// <summary>
        /// This empty collection is replaced in the constructor by onGetMoneys, and the list view
        /// is bound to the replacement.
        /// </summary>
        ObservableCollection<MoneyItem> Items = new ObservableCollection<MoneyItem>();
        public AbonosPage(Invoice invoice, List<Historial> items)
        {
            InitializeComponent();

            this.Invoice = invoice;
            this.historial = items;

            // CurrentTotal is set only here, so the amount due stays fixed while the page is open.
            this.CurrentTotal = invoice.Total;

            onGetMoneys();

            // Recibido has already been summed by onGetMoneys, so the starting balance reflects
            // payments saved earlier.
            this.Faltante = CurrentTotal - Recibido;

            // Binding has to come after onGetMoneys, because that call swaps in a new collection
            // object; binding earlier would leave the list showing the discarded empty one.
            Data.ItemsSource = Items;

            // The cash tab starts highlighted, matching the default PayType.Money used by
            // AddMoney.
            barEfectivo.BackgroundColor = Color.FromHex("#007AFE");
            barTarjeta.BackgroundColor = Color.White;

            labelEfectivo.TextColor = Color.White;
            labelTarjeta.TextColor = Color.Black;
            BindingContext = this;
        }

        void onGetMoneys()
        {
            Items = new ObservableCollection<MoneyItem>(Functions.GetMoneys(Invoice.Moneys));
            this.Recibido = GetRecidido();
        }

        void onChangeMoney()
        {
            // Serializes the current rows back into the invoice so the saved record matches what
            // the list shows.
            this.Invoice.Moneys = Functions.MoneytoString(Items.ToList());

            // Paid is set to 1 once the amounts cover the total, and back to 0 when deleting an
            // amount leaves a balance owed.
            if (Recibido >= CurrentTotal)
            {
                this.Invoice.Paid = 1;
            }
            else if (this.Invoice.Paid == 1)
            {
                this.Invoice.Paid = 0;
            }

            // Faltante and the open invoice-info window are refreshed only when the save reports
            // success; on failure the in-memory Invoice keeps the new Moneys and Paid values.
            if (ManagerDB.InvoiceUpdate(this.Invoice))
            {
                this.Faltante = CurrentTotal - Recibido;

                if (Note.InvoiceInfoPage.window != null)
                {
                    Note.InvoiceInfoPage.window.NotaStatus();
                }
            }
        }

        async void onEfectivo(object sender, EventArgs e)
        {
            var popup = new Popups.NumberPadPage();
            popup.Caption = "Ingrese Cantidad";
            popup.ResultReturn += onEfectivoResult;

            barEfectivo.BackgroundColor = Color.FromHex("#007AFE");
            barTarjeta.BackgroundColor = Color.White;

            labelEfectivo.TextColor = Color.White;
            labelTarjeta.TextColor = Color.Black;

            await PopupNavigation.Instance.PushAsync(popup);
        }

        void onEfectivoResult(object sender, decimal cantidad)
        {
            Convert.ToBoolean((Int32)sender);

            if (cantidad > 0)
            {
                // Faltante is recomputed before clamping so the entry cannot overpay. For example,
                // with a total of 100 and 70 received, Faltante is 30, so an entry of 50 is cut to
                // 30.
                this.Faltante = CurrentTotal - Recibido;

                if (cantidad > Faltante)
                {
                    cantidad = Faltante;
                }

                // Nothing is owed, so no payment row is added, saved or printed.
                if (cantidad <= 0)
                    return;

                AddMoney(cantidad);
                this.Recibido = GetRecidido();
                onChangeMoney();
                // When automatic receipts are configured, a receipt is printed after every
                // accepted payment.
                if (Globals.Config.AutoAbonos)
                {
                    onPrint();
                }
            }
        }

        /// <summary>
        /// Builds a payment row in the MX currency. While Invoice.Paid is nonzero, existing rows of
        /// the same type are removed and their totals folded into the new row. For example, cash
        /// rows of 40 and 20 plus a new 10 become one cash row of 70. When Paid is 0, the new row
        /// is simply appended.
        /// </summary>
        void AddMoney(decimal cantidad, PayType type = PayType.Money)
        {
            decimal reminded = 0;
            MoneyItem item = new MoneyItem
            {
                Type = type,
                Currency = "MX",
                Total = cantidad
            };

            IEnumerable<MoneyItem> exist = Items.Where(x => x.Type == item.Type);

            //Clean payed
            if (exist != null)
            {
                if (Invoice.Paid != 0)
                {
                    foreach (MoneyItem i in exist.ToList())
                    {
                        reminded += i.Total;
                        Items.Remove(i);
                    }
                }
                
                item.Total += reminded;
            }

            Items.Add(item);
        }

        /// <summary>
        /// Sums every row regardless of payment type; an empty list gives 0.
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

        async void onTarjeta(object sender, EventArgs e)
        {
            var popup = new Popups.NumberPadPage();
            popup.Caption = "Ingrese Cantidad";
            popup.ResultReturn += onTarjetaResult;

            // Highlighting moves to the card tab; the result handler decides the row type, not
            // these colors.
            barTarjeta.BackgroundColor = Color.FromHex("#007AFE");
            barEfectivo.BackgroundColor = Color.White;


            labelEfectivo.TextColor = Color.Black;
            labelTarjeta.TextColor = Color.White;

            await PopupNavigation.Instance.PushAsync(popup);
        }

        void onTarjetaResult(object sender, decimal cantidad)
        {
            Convert.ToBoolean((Int32)sender);

            if (cantidad > 0)
            {
                this.Faltante = CurrentTotal - Recibido;

                if (cantidad > Faltante)
                {
                    cantidad = Faltante;
                }

                // Nothing is owed, so no payment row is added, saved or printed.
                if (cantidad <= 0)
                    return;

                // Same clamping and save path as cash, but the row is recorded as
                // PayType.CreditCard.
                AddMoney(cantidad, type: PayType.CreditCard);
                this.Recibido = GetRecidido();
                onChangeMoney();
                if (Globals.Config.AutoAbonos)
                {
                    onPrint();
                }
            }
        }

        /// <summary>
        /// Opens an access-code popup only when none is already showing. The row is captured from
        /// the menu item before the popup opens, and it is removed only inside the popup's
        /// callback. Removing a row recalculates Recibido and saves, which can reset Paid to 0.
        /// </summary>
        public async void onDelete(object sender, EventArgs e)
        {
            if (AccessPage.window == null)
            {
                var item = (sender as MenuItem).BindingContext as MoneyItem;
                AccessPage page = new AccessPage("Codigo de acceso", UserAccess.Usuario);
                page.CallBack += (object s, Users user) =>
                {
                    if (item != null)
                    {
                        Items.Remove(item);
                        Recibido = GetRecidido();
                        onChangeMoney();
                    }
                };

                await PopupNavigation.Instance.PushAsync(page);
            }
        }


        /// <summary>
        /// Finalizes the payment. An already fully paid invoice only gets an alert, and an invoice
        /// with no payment rows is rejected.
        /// </summary>
        async void onCobrar(object sender, EventArgs e)
        {
            if (Invoice.Paid != 1)
            {
                if (Items.Count == 0)
                {
                    await DisplayAlert("Requerido", "No hay ningun metodo de pago.", "OK");
                    return;
                }

                this.Invoice.Moneys = Functions.MoneytoString(Items.ToList());

                // If the amounts fall short of the total, Paid is left as it is, but Moneys is
                // still saved, CallBack still fires and the page still closes.
                if (Recibido >= CurrentTotal)
                {
                    this.Invoice.Paid = 1;
                }

                if (ManagerDB.InvoiceUpdate(this.Invoice))
                {
                    if (CallBack != null)
                    {
                        CallBack(this, null);
                    }
                    await Navigation.PopAsync();
                }
            }
            else
            {
                await DisplayAlert("Pagado", "Ya se ha pagado en su totalidad esta nota.", "OK");
            }
        }
    }
}
