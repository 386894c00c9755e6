/*
 * Shows one day's sales report. When the page appears it reads that day's notes from ManagerDB,
 * adds rows for qualifying partial payments (abonos) and for expense and purchase movements, sorts
 * them by ID into the Notas list, and sums them into the bound Ventas, Ganancia, Impuesto and
 * Gastos properties. Items is the one list that the list view, the Excel export and the printed
 * report all read, and each reload rebuilds it from the database before summing again. The Excel
 * export writes the rows to reporte.xlsx and mails the file to the user with ID 1. Tapping an
 * expense can delete it after an access check; adding or deleting one reloads the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NETCore.Extensions.Excel;
using NETCore.Extensions.Excel.Infrastructure;
using POS_FORMS.Emails;
using Acr.UserDialogs;
using POS_FORMS.Print;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using POS_FORMS.Popups;
using POS_FORMS.Models;

namespace POS_FORMS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportDayPage : ContentPage
    {
        /// <summary>
        /// Holds the page while it is on screen. OnAppearing sets it and OnDisappearing clears it,
        /// so it is null whenever no ReportDayPage is showing.
        /// </summary>
        public static ReportDayPage window { get; private set; }
        /// <summary>
        /// Created on first read and cached in _onGastoCommand, so bindings keep one instance.
        /// Running it calls onGenerateExcel, the Excel export and mail, not an expense entry.
        /// </summary>
        public Command onGastoCommand
        {
            get
            {
                return _onGastoCommand ?? (_onGastoCommand = new Command(async () => await onGasto()));
            }
        }

        /// <summary>
        /// The report day. Every database query formats it with Globals.FormatValidDate, while the
        /// title and the Excel header use long date formats.
        /// </summary>
        DateTime dateSelect;
        /// <summary>
        /// Rows for the day: notes from the database, plus abono and movement rows that createChart
        /// appends. onLoadInvoices replaces the list before createChart runs, so appended rows
        /// don't pile up across reloads.
        /// </summary>
        List<Invoice> Items = new List<Invoice>();
        /// <summary>
        /// Running sums per payment type (cash, card, vouchers), added to by GetPayeds for each
        /// counted note.
        /// </summary>
        decimal Totalmoney = decimal.Zero;
        decimal Totalcard = decimal.Zero;
        decimal Totalvales = decimal.Zero;
        Command _onGastoCommand;

        /// <summary>
        /// Each setter raises OnPropertyChanged so the XAML bound through BindingContext = this
        /// refreshes; createChart assigns these repeatedly during one reload.
        /// </summary>
        decimal _ventas;
        public decimal Ventas
        {
            get => _ventas;
            set
            {
                _ventas = value;
                OnPropertyChanged(nameof(Ventas));
            }
        }

        decimal _ganancia;
        public decimal Ganancia
        {
            get => _ganancia;
            set
            {
                _ganancia = value;
                OnPropertyChanged(nameof(Ganancia));
            }
        }

        decimal _impuesto;
        public decimal Impuesto
        {
            get => _impuesto;
            set
            {
                _impuesto = value;
                OnPropertyChanged(nameof(Impuesto));
            }
        }

        decimal _gastos;
        public decimal Gastos
        {
            get => _gastos;
            set
            {
                _gastos = value;
                OnPropertyChanged(nameof(Gastos));
            }
        }

        /// <summary>
        /// onGenerateExcel is async void, so this call starts the export and returns as soon as the
        /// export reaches its first await.
        /// </summary>
        async Task onGasto()
        {
            this.onGenerateExcel();
        }

        /// <summary>
        /// The expense tapped for deletion, kept from onItemCommand until the access popup's
        /// callback onBackMovimientoDelete runs.
        /// </summary>
        Invoice _itemSelect;

        public Command onPrintCommand
        {
            get
            {
                return _onPrintCommand ?? (_onPrintCommand = new Command(async () => await onPrintReport()));
            }
        }
        Command _onPrintCommand;

        public Command onPreferencesCommand
        {
            get
            {
                return _onPreferencesCommand ?? (_onPreferencesCommand = new Command(async () => await onPreferences()));
            }
        }
        Command _onPreferencesCommand;

        /// <summary>
        /// Opens the report preferences popup; nothing here reloads the report after it closes.
        /// </summary>
        async Task onPreferences()
        {
            var Pagina = new Popups.ReportPreferencesPage();
            await PopupNavigation.Instance.PushAsync(Pagina, true);
        }

        public Command onAddGastoCommand
        {
            get
            {
                return _onAddGastoCommand ?? (_onAddGastoCommand = new Command(async () => await onAddGasto()));
            }
        }
        Command _onAddGastoCommand;

        /// <summary>
        /// GastosPage dates the expense today; opened from a day's report it goes on that day,
        /// and the report reloads when the popup closes.
        /// </summary>
        async Task onAddGasto()
        {
            var popup = new Popups.GastosPage();
            // Uses Globals.FormatValidDate, the same format the day's queries use for this date.
            popup.Item.Fecha = dateSelect.ToString(Globals.FormatValidDate);
            popup.Disappearing += (sender, e) => onLoadInvoices();
            await PopupNavigation.Instance.PushAsync(popup, true);
        }
        #region Methods
        /// <summary>
        /// dateSelect must have a value, since .Value on a null DateTime? throws
        /// InvalidOperationException. Setup, InitializeComponent included, runs only while window
        /// is null, that is while no other ReportDayPage is on screen.
        /// </summary>
        public ReportDayPage(DateTime? dateSelect)
        {
            if (window == null)
            {
                InitializeComponent();

                this.dateSelect = dateSelect.Value;
                this.Title = this.dateSelect.ToString("MMMM dd, yyyy");
                // Binding to the page itself lets the XAML reach the four totals and the commands.
                this.BindingContext = this;
            }
        }

        /// <summary>
        /// Runs on the main thread because createChart sets Notas.ItemsSource and the bound totals.
        /// The query result replaces Items before createChart appends to it.
        /// </summary>
        void onLoadInvoices()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Items = ManagerDB.InvoiceForHistoryDate(dateSelect.ToString(Globals.FormatValidDate));
                createChart();
            });
        }
        #endregion

        #region Overrides
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reloads every time the page appears, including on return from InvoiceInfoPage pushed
            // by onItemCommand, so the list is rebuilt from the database each time.
            this.onLoadInvoices();
            window = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            window = null;
        }
        #endregion

        /// <summary>
        /// Builds the workbook in memory: row 1 holds the date, row 2 the headers, one row per
        /// entry of Items from row 3 on, and then a sums row. Money cells are text formatted with
        /// {0:C} in the current culture. Every row of Items is summed, expense and abono rows
        /// included. Example: rows with Total 100 and 50 fill rows 3 and 4, and row 5 shows 150
        /// under Total; with no rows the sums row is row 3, all zeros.
        /// </summary>
        private async void onGenerateExcel()
        {
            Globals.Dialog.ShowLoading("Generando Reporte...");

            var memoryStream = new System.IO.MemoryStream();
            using (var stream = new ExcelStream())
            {
                stream.Create(memoryStream);

                ISheet sheet = stream.LoadSheet(1);

                // Starts at 3 because row 1 holds the date and row 2 the headers.
                uint rowIndex = 3;

                sheet.CreateRow(1).CreateCell(1).value = "Fecha";
                sheet.CreateRow(1).CreateCell(2).value = dateSelect.ToString("dddd, dd MMMM yyyy");


                IRow headerRow = sheet.CreateRow(2);
                headerRow.CreateCell(1).value = "#Nota";
                headerRow.CreateCell(2).value = "Precio unitario";
                headerRow.CreateCell(3).value = "Impuesto";
                headerRow.CreateCell(4).value = "Descuento";
                headerRow.CreateCell(5).value = "Total";
                decimal total = 0;
                decimal prom = 0;
                decimal imp = 0;
                decimal unidad = 0;
                foreach (var item in Items)
                {
                    var itemRow = sheet.CreateRow(rowIndex);
                    itemRow.CreateCell(1).value = item.InvoiceCode;
                    itemRow.CreateCell(2).value = string.Format("{0:C}", item.PriceUnit);
                    unidad += item.PriceUnit;
                    itemRow.CreateCell(3).value = string.Format("{0:C}", item.Impuesto);
                    imp += item.Impuesto;
                    itemRow.CreateCell(4).value = string.Format("{0:C}", item.Promocion);
                    prom += item.Promocion;
                    itemRow.CreateCell(5).value = string.Format("{0:C}", item.Total);
                    total += item.Total;
                    rowIndex++;
                }

                sheet.CreateRow(rowIndex).CreateCell(1).value = "";
                sheet.CreateRow(rowIndex).CreateCell(2).value = string.Format("{0:C}", unidad);
                sheet.CreateRow(rowIndex).CreateCell(3).value = string.Format("{0:C}", imp);
                sheet.CreateRow(rowIndex).CreateCell(4).value = string.Format("{0:C}", prom);
                sheet.CreateRow(rowIndex).CreateCell(5).value = string.Format("{0:C}", total);

                sheet.SaveChanges();
            }

            // Rewinds after writing; otherwise CopyTo starts at the end and the file comes out
            // empty.
            memoryStream.Position = 0;

            // FileMode.Create below overwrites any earlier reporte.xlsx, so only the latest export
            // stays on disk.
            string destino = System.IO.Path.Combine(Preferences.RootPath, "reporte.xlsx");

            using (System.IO.FileStream outputFileStream = new System.IO.FileStream(destino, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
            {
                memoryStream.CopyTo(outputFileStream);
            }
            await Task.Delay(100);
            // The report is mailed only to the user with ID 1, and only if that user has an email.
            // Otherwise the loading dialog closes with no message and the file stays on disk.
            var admin = ManagerDB.GetUserByID(1);
            if (admin != null && !string.IsNullOrEmpty(admin.Email))
            {
                ReporteMail mail = new ReporteMail();
                bool status = await mail.Send(admin.Email, destino);

                Globals.Dialog.HideLoading();
                await Task.Delay(10);
                if (status)
                {
                    await DisplayAlert("Eviado", "Tu reporte fue enviado al correo '" + admin.Email + "'", "Ok");
                }
                else
                {
                    await DisplayAlert("Error", "No fue posible enviar el reporte a tu correo", "Ok");
                }
            }
            else
            {
                Globals.Dialog.HideLoading();
            }
        }

        /// <summary>
        /// Adds a note's payments to Totalmoney, Totalcard or Totalvales by type, and counts
        /// unknown types as cash. Example: a note with one cash segment of 500 and Change 20 adds
        /// 480 to Totalmoney. If Moneys is null, Split throws before the change is subtracted, and
        /// the outer catch leaves the totals unchanged.
        /// </summary>
        private void GetPayeds(Invoice invoice)
        {
            try
            {
                Console.WriteLine("Money: " + invoice.Moneys);
                // Moneys holds payments separated by '|', each written as "currency;type;amount".
                // A trailing '|' leaves an empty last segment, so fields[1] throws on it. The inner
                // catch logs that segment and skips it, and the remaining segments are still
                // counted.
                var paids = invoice.Moneys.Split('|');
                // The change is given back in cash, once per note.
                Totalmoney -= invoice.Change;

                for (int i = 0; i < paids.Length; i++)
                {
                    try
                    {
                        var fields = paids[i].Split(';');
                        MoneyItem money = new MoneyItem();
                        // fields[0], the currency, is not read. A missing or non-numeric field
                        // throws, and only that segment is skipped.
                        money.Type = (PayType)Convert.ToInt32(fields[1]);
                        money.Total = Convert.ToDecimal(fields[2]);



                        switch (money.Type)
                        {
                            case PayType.Money:
                                Totalmoney += money.Total;
                                break;
                            case PayType.CreditCard:
                                Totalcard += money.Total;
                                break;
                            case PayType.Voucher:
                                Totalvales += money.Total;
                                break;
                            default:
                                Totalmoney += money.Total;
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("ERROR: " + e);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ERROR: " + e);
            }
        }

        /// <summary>
        /// Appends abono and movement rows to Items, sorts and binds the list, then recomputes the
        /// bound totals from zero. Sales and abono rows count only when Paid == 1, and expense and
        /// purchase rows add to Gastos. Ventas ends as sales plus abonos minus Gastos.
        /// </summary>
        void createChart()
        {
            Decimal totalPayReembolso = decimal.Zero;
            Decimal totalReembolso = decimal.Zero;
            Decimal totalPorPagar = decimal.Zero;
            Decimal totalGeneral = decimal.Zero;
            Decimal des = decimal.Zero;

            Ventas = decimal.Zero;
            Decimal totalUnidad = decimal.Zero;
            Impuesto = decimal.Zero;
            Ganancia = decimal.Zero;
            Gastos = decimal.Zero;

            des = decimal.Zero;
            totalGeneral = decimal.Zero;
            var AbonosItems = ManagerDB.GetAbonosByDate(dateSelect.ToString(Globals.FormatValidDate));

            foreach (var item in AbonosItems)
            {
                var invoice = ManagerDB.GetInvoiceByID(item.InvoiceID);
                if (invoice != null)
                {
                    Console.WriteLine("InvoiceID: " + item.InvoiceID + " | Fecha: " + item.Date);
                    // Because && binds tighter than ||, this reads as Paid == 0, or Paid == 1
                    // together with InvoiceType.Abono.
                    if (invoice.Paid == 0 || invoice.Paid == 1 && invoice.InvoiceType == (int)InvoiceType.Abono)
                    {
                        // p is the payment's share of the note in percent; it gives the abono row
                        // that share of price, tax and profit. Example: an abono of 50 on a Total
                        // of 200 gives p = 25, so a PriceUnit of 160 becomes 40. A note Total of
                        // zero makes the decimal division throw DivideByZeroException.
                        var p = (item.abono / invoice.Total) * 100;
                        var unidad = ((p / 100) * invoice.PriceUnit);
                        var impuesto = ((p / 100) * invoice.Impuesto);
                        var ganancia = ((p / 100) * invoice.Ganancia);

                        // ID is the parent note's ID, so sorting places the abono beside its note,
                        // while CopyNumber keeps the abono's own id. Paid = 1 and InvoiceType
                        // Abono make the totals loop count the row. Moneys is one payment of type
                        // 0 with a trailing '|', which GetPayeds reads.
                        Items.Add(new Invoice() { InvoiceCode = "[ABONO]", InvoiceType = (int)InvoiceType.Abono, CopyNumber = item.id, Date = item.Date, PriceUnit = unidad, Fecha = item.Date, Paid = 1, ID = item.InvoiceID, Description = "Nota: " + item.InvoiceID.ToString("000000"), Ganancia = ganancia, Impuesto = impuesto, Total = item.abono, isAbono = false, AsAbono = true, Moneys = "MXN;0;" + (item.abono).ToString() + "|" });
                        Console.WriteLine("Abonos agregado a la nota: " + item.InvoiceID);
                    }
                }
            }

            var Movimientos = ManagerDB.GetMovimientosByDate(dateSelect.ToString(Globals.FormatValidDate), dateSelect.ToString(Globals.FormatValidDate));
            foreach (var item in Movimientos)
            {
                try
                {
                    if (Globals.Config.Impuesto > 0)
                    {
                        if (Globals.Config.Impuesto.ToString().Length == 1)
                        {
                            var imp = Convert.ToDouble("1.0" + Globals.Config.Impuesto.ToString());
                        }
                        else
                        {
                            var imp = Convert.ToDouble("1." + Globals.Config.Impuesto.ToString());
                        }
                    }

                    // Consepto 0, 1 and 2 become Gasto rows and 4 becomes a Compra row; any other
                    // value, 3 included, adds nothing. If one movement throws, for example an
                    // index outside Strings.ConseptoName, the exception is swallowed and only that
                    // row is lost.
                    if (item.Consepto == 0) Items.Add(new Invoice() { InvoiceType = (int)InvoiceType.Gasto, InvoiceCode = Strings.ConseptoName[item.Consepto], Date = item.Fecha, Fecha = item.Fecha, Paid = 3, ID = item.ID, Ganancia = 0, Impuesto = 0, Total = item.Cantidad, Description = item.Descripcion });
                    if (item.Consepto == 1) Items.Add(new Invoice() { InvoiceType = (int)InvoiceType.Gasto, InvoiceCode = Strings.ConseptoName[item.Consepto], Date = item.Fecha, Fecha = item.Fecha, Paid = 3, ID = item.ID, Ganancia = 0, Impuesto = 0, Total = item.Cantidad, Description = item.Descripcion });
                    if (item.Consepto == 2) Items.Add(new Invoice() { InvoiceType = (int)InvoiceType.Gasto, InvoiceCode = Strings.ConseptoName[item.Consepto], Date = item.Fecha, Fecha = item.Fecha, Paid = 3, ID = item.ID, Ganancia = 0, Impuesto = 0, Total = item.Cantidad, Description = item.Descripcion });
                    if (item.Consepto == 4) Items.Add(new Invoice() { InvoiceType = (int)InvoiceType.Compra, InvoiceCode = Strings.ConseptoName[item.Consepto], Date = item.Fecha, Fecha = item.Fecha, Paid = 3, ID = item.ID, Ganancia = 0, Impuesto = 0, Total = item.Cantidad, Description = item.Descripcion });
                    Console.WriteLine("Movimiento: " + item.MovimientoID);
                }
                catch { }
            }

            // OrderBy is stable, so rows with equal ID keep the order they were added in.
            Items = Items.OrderBy(x => x.ID).ToList();
            // The list is bound before the totals below are summed, so rows show even if the
            // summing stops early.
            Notas.ItemsSource = Items;
            Console.WriteLine("Gastos: " + Gastos);

            foreach (var item in Items)
            {
                if (item.InvoiceType == (int)InvoiceType.Venta)
                {
                    if (item.Paid == 1)
                    {
                        Ventas += item.Total;
                        totalUnidad += item.PriceUnit;
                        Impuesto += item.Impuesto;
                        Ganancia += item.Ganancia;
                        des += item.Promocion;
                        totalGeneral += item.Total;
                        GetPayeds(item);
                    }
                    if (item.Paid == 3)
                    {
                        if (item.IsReembolsoToday == false)
                        {
                            totalPayReembolso += item.Total;
                        }

                        totalReembolso += item.Total;
                    }
                    else
                    {
                        totalPorPagar += item.Total;
                    }
                }


                // Purchases and expenses count in Gastos whatever their Paid value.
                if (item.InvoiceType == (int)InvoiceType.Compra || item.InvoiceType == (int)InvoiceType.Gasto)
                {
                    Gastos += item.Total;
                    Console.WriteLine("Gasto: " + item.Total);
                }

                if (item.InvoiceType == (int)InvoiceType.Abono && item.Paid == 1)
                {
                    Ventas += item.Total;
                    totalUnidad += item.PriceUnit;
                    Impuesto += item.Impuesto;
                    Ganancia += item.Ganancia;
                    des += item.Promocion;
                    totalGeneral += item.Total;
                    GetPayeds(item);
                }
            }

            // Example: sales of 1000, abonos of 200 and Gastos of 150 leave Ventas at 1050. Ventas
            // goes negative when expenses exceed takings.
            Ventas = Ventas - Gastos;
        }

        /// <summary>
        /// Sales open the note detail page, purchases only show their description, and expenses
        /// offer deletion behind an access popup. Abono rows and other types do nothing.
        /// </summary>
        async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is Invoice item)
            {
                if (item.InvoiceType == (int)InvoiceType.Venta)
                {
                    Globals.Dialog.ShowLoading("Abriendo Nota...");
                    await Navigation.PushAsync(new POS_FORMS.Views.Note.InvoiceInfoPage(item));
                    Globals.Dialog.HideLoading();
                    return;
                }

                if (item.InvoiceType == (int)InvoiceType.Compra)
                {
                    await DisplayAlert(item.InvoiceCode, item.Description, "OK");
                    return;
                }
                if (item.InvoiceType == (int)InvoiceType.Gasto)
                {
                    bool answer = await DisplayAlert(item.InvoiceCode, item.Description + "\n¿Desea eliminar este movimiento?", "ELIMINAR", "CANCELAR");
                    if (answer == true)
                    {
                        await Task.Delay(10);
                        // Set before the popup opens because the callback receives only the
                        // confirming user, not the row.
                        _itemSelect = item;
                        var accessPopup = new AccessPage("Código de acceso", UserAccess.Usuario);
                        accessPopup.CallBack += onBackMovimientoDelete;
                        await PopupNavigation.Instance.PushAsync(accessPopup, true);
                    }
                }
            }
        }

        void onBackMovimientoDelete(object sender, Users e)
        {
            // The movement is deleted only when the confirming user passes Globals.IsAccess. After a
            // successful delete the page reloads so the totals drop the removed row.
            if (Globals.IsAccess(e))
            {
                if (ManagerDB.DelMovimiento(_itemSelect.ID))
                {
                    _itemSelect = null;
                    onLoadInvoices();
                }
            }
        }

        /// <summary>
        /// Prints whatever Items holds from the last reload, abono and movement rows included.
        /// </summary>
        private async Task onPrintReport()
        {
            var print = new PrintReport(dateSelect, Items);
            await print.Print();
        }
    }
}
