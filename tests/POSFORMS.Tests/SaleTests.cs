/*
 * These tests run whole sales on the sale screen of the running app. They cover adding articles,
 * changing lines, taking payments, saving notes, and what follows on the confirmation page, the
 * day report and the trial limits. Shop gathers the steps a cashier takes: it creates catalogue
 * rows in the fresh database, opens the sale screen as the employee, taps lists, types on keypads
 * and waits for the next page. The cart and the parked sales are shared statics,
 * SellPagePhone.SellItems and Globals.SellPendings, so OpenSale clears them before each new
 * screen. Tests built on the preset demo articles read them by code through Demo.
 */
using System.Linq;
using System.Threading.Tasks;
using POS_FORMS;
using POS_FORMS.Bluetooth;
using POS_FORMS.Models;
using POS_FORMS.Popups;
using POS_FORMS.Pdfs;
using POS_FORMS.Views;
using POS_FORMS.Views.Config;
using POS_FORMS.Views.Note;
using POS_FORMS.Views.Phone;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace POSFORMS.Tests
{
    /// <summary>
    /// Catalogue rows the sale tests sell.
    /// </summary>
    public static class Shop
    {
        /// <summary>
        /// The units popup's discount button, then the amount on the number pad.
        /// </summary>
        public static void EnterDiscount(ItemUnitsPage units, string amount)
        {
            ((IButtonController)TestApp.Descendants(units).OfType<Button>().Single(b => b.Text.EndsWith("0.00"))).SendClicked();
            // The discount button opens a number pad popup on top of the stack. Each character of
            // the amount is pressed as a key before the pad is accepted.
            var pad = Assert.IsType<NumberPadPage>(PopupNavigation.Instance.PopupStack.Last());
            foreach (var digit in amount)
                TestApp.Press(pad, digit.ToString());
            pad.onAcceptCommand.Execute(null);
        }

        public static Categorias Category(string name)
        {
            // Returns the last category read back, so the new category is expected to be listed
            // last.
            var category = new Categorias { Name = name, Color = "#007AFE", Active = true };
            ManagerDB.CategoryADD(category);
            return ManagerDB.GetCategorias().Last();
        }

        /// <summary>
        /// An article; its stock is counted when a stock is given.
        /// </summary>
        public static Inventario Article(int category, string description, decimal price, decimal? stock = null, TypeUnits unit = TypeUnits.Default, string code = null, int child = 0, decimal iva = 0)
        {
            // Units are the given stock or 0. Inventariar is set only when a stock is given, so
            // articles created without one are never counted. A non-zero child makes the article a
            // variant of the group with that id.
            var item = new Inventario { Category = category, Child = child, Description = description, Price = price, Units = stock ?? 0, Inventariar = stock.HasValue, TypeUnit = (int)unit, Codigo = code, Iva = iva };
            ManagerDB.ArticuloADD(item);
            return item;
        }

        /// <summary>
        /// As the Venta tile does once the access code is accepted: the user becomes the employee
        /// of the sale and the sale screen opens.
        /// </summary>
        public static async Task<SellPage> OpenSale()
        {
            // A new process starts with an empty cart and no parked sales.
            SellPagePhone.SellItems.Clear();
            Globals.SellPendings.Clear();
            // Access code "0001" yields the employee that sales record as "Empleado".
            Globals.Employer = ManagerDB.AccessWithCode("0001");
            var page = new SellPage();
            await Application.Current.MainPage.Navigation.PushAsync(page);
            return page;
        }

        public static SellPagePhone Sale(SellPage page) => (SellPagePhone)page.Content;

        /// <summary>
        /// The screen's three lists are found by their order: categories, then articles, then the
        /// cart.
        /// </summary>
        public static ListView Categorias(Page page) => TestApp.Descendants(page).OfType<ListView>().ElementAt(0);
        public static ListView Articulos(Page page) => TestApp.Descendants(page).OfType<ListView>().ElementAt(1);
        public static ListView Carrito(Page page) => TestApp.Descendants(page).OfType<ListView>().ElementAt(2);

        /// <summary>
        /// Taps a category, then one of its articles.
        /// </summary>
        public static async Task AddArticle(Page page, Inventario article)
        {
            // The article list fills only after the category tap, so the helper waits until the
            // article appears before tapping it.
            var category = Categorias(page).ItemsSource.Cast<Categorias>().First(c => c.Id == article.Category);
            TestApp.Tap(Categorias(page), category);
            await TestApp.Until(() => Articulos(page).ItemsSource?.Cast<Inventario>().Any(a => a.Id == article.Id) == true);
            TestApp.Tap(Articulos(page), Articulos(page).ItemsSource.Cast<Inventario>().First(a => a.Id == article.Id));
            // A short pause after the tap before the caller reads the cart or the popup stack.
            await Task.Delay(50);
        }

        public static bool Shows(Element root, string text) => TestApp.Descendants(root).OfType<Label>().Any(l => l.Text == text);

        /// <summary>
        /// Looks up a preset article by its code padded to eight digits, so Demo(3) reads code
        /// "00000003".
        /// </summary>
        public static Inventario Demo(int n) => ManagerDB.GetArticuloByCode(n.ToString("00000000"));

        /// <summary>
        /// "Cobrar" on the sale screen, which opens the payment page.
        /// </summary>
        public static async Task<SelectPayPage> Charge(Page page)
        {
            TestApp.Press(page, "Cobrar");
            await TestApp.Until(() => TestApp.Front is SelectPayPage);
            return (SelectPayPage)TestApp.Front;
        }

        /// <summary>
        /// Types an amount on the payment keypad and accepts it.
        /// </summary>
        public static void Pay(SelectPayPage pay, string amount)
        {
            // Each character is one keypad key, so "1.5" would press "1", "." and "5".
            foreach (var key in amount)
                TestApp.Press(pay, key.ToString());
            pay.onAcceptCommand.Execute(null);
        }

        /// <summary>
        /// The "Efectivo" or "Tarjeta" tile of the payment page.
        /// </summary>
        public static void PayWith(SelectPayPage pay, string tile)
        {
            // The tile is the first frame that contains a label with the tile's text.
            TestApp.Tap(TestApp.Descendants(pay).OfType<Frame>().First(f => TestApp.Descendants(f).OfType<Label>().Any(l => l.Text == tile)));
        }

        public static async Task<SellOkPage> Done()
        {
            // Saving a note ends on SellOkPage, so waiting for it also waits for the save.
            await TestApp.Until(() => TestApp.Front is SellOkPage);
            return (SellOkPage)TestApp.Front;
        }
    }

    public class SaleTests
    {
        [Fact]
        public async Task OpeningASaleShowsTheCategoriesTheNoteNumberClientOneAndTheEmployee()
        {
            await TestApp.Start(freshDatabase: true);
            Shop.Category("Bebidas");

            var page = await Shop.OpenSale();

            Assert.Same(page, TestApp.Front);
            // A fresh database holds two preset categories, and the new one follows them.
            Assert.Equal(new[] { "Categoria #1", "Categoria #2", "Bebidas" }, Shop.Categorias(page).ItemsSource.Cast<Categorias>().Select(c => c.Name));
            Assert.True(Shop.Shows(page, "Nota: 000001"));
            Assert.True(Shop.Shows(page, "Publico en General"));
            Assert.True(Shop.Shows(page, "Empleado"));
        }

        [Fact]
        public async Task TappingACategoryThenAnArticleAddsItAndARepeatAddsToItsLine()
        {
            await TestApp.Start(freshDatabase: true);
            var bebidas = Shop.Category("Bebidas");
            var agua = Shop.Article(bebidas.Id, "Agua", 10m);
            var page = await Shop.OpenSale();

            await Shop.AddArticle(page, agua);
            await Shop.AddArticle(page, agua);

            // The repeated article stays on one line. Price holds the line's amount, 2 * 10 = 20.
            var line = Assert.Single(SellPagePhone.SellItems);
            Assert.Equal(2, line.Units);
            Assert.Equal(20m, line.Price);
            Assert.Equal(20m, Shop.Sale(page).CurrentTotal);
        }

        [Fact]
        public async Task AWeighedArticleIsAddedThroughTheScaleAtItsWeightPrice()
        {
            await TestApp.Start(freshDatabase: true);
            var queso = Shop.Article(1, "Queso", 100m, unit: TypeUnits.Kilos);
            var page = await Shop.OpenSale();

            await Shop.AddArticle(page, queso);
            var scale = Assert.IsType<BasculaPage>(PopupNavigation.Instance.PopupStack.Last());
            // Typing 1.5 on the scale prices the line at 100 * 1.5 = 150. It is stored with 1500
            // units, and the scale popup closes by itself.
            TestApp.Press(scale, "1");
            TestApp.Press(scale, ".");
            TestApp.Press(scale, "5");
            scale.onAcceptCommand.Execute(null);
            await TestApp.Until(() => Shop.Sale(page).CurrentTotal == 150m);

            var line = Assert.Single(SellPagePhone.SellItems);
            Assert.Equal(1500m, line.Units);
            Assert.Equal(150m, line.Price);
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            // The units popup keeps the weighed line's price.
            TestApp.Tap(Shop.Carrito(page), line);
            // Saving the units popup without changes must not reprice the weighed line from its
            // 1500 units.
            TestApp.Press(Assert.IsType<ItemUnitsPage>(PopupNavigation.Instance.PopupStack.Last()), "Guardar y Cerrar");
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.Equal((150m, 150m), (line.Price, Shop.Sale(page).CurrentTotal));
        }

        [Fact]
        public async Task AGroupArticleAddsTheVariantChosenInItsPopup()
        {
            await TestApp.Start(freshDatabase: true);
            var refresco = Shop.Article(1, "Refresco", 0m, unit: TypeUnits.Grupo);
            Shop.Article(0, "Cola", 20m, child: refresco.Id);
            var page = await Shop.OpenSale();

            await Shop.AddArticle(page, refresco);
            var group = Assert.IsType<ItemGroupSelectPage>(PopupNavigation.Instance.PopupStack.Last());
            var list = TestApp.Descendants(group).OfType<ListView>().First();
            // The group's only variant is tapped. The line takes the name "group - variant" and
            // the variant's price of 20.
            TestApp.Tap(list, list.ItemsSource.Cast<Inventario>().Single());
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);

            var line = Assert.Single(SellPagePhone.SellItems);
            Assert.Equal("Refresco - Cola", line.Description);
            Assert.Equal(20m, Shop.Sale(page).CurrentTotal);
        }

        [Fact]
        public async Task ArticlesAreAlsoAddedBySearchAndByScannedCode()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await Shop.OpenSale();

            page.onItemSearchCommand.Execute(null);
            var search = Assert.IsType<ItemSearchPage>(PopupNavigation.Instance.PopupStack.Last());
            TestApp.Search(search, "demo2");
            var found = TestApp.Descendants(search).OfType<ListView>().First();
            TestApp.Tap(found, found.ItemsSource.Cast<Inventario>().Single());
            await TestApp.Until(() => SellPagePhone.SellItems.Count == 1);

            page.onScanItemCommand.Execute(null);
            await TestApp.Until(() => page.Navigation.ModalStack.LastOrDefault() is ScannerPage);
            var scanner = (ScannerPage)page.Navigation.ModalStack.Last();
            // Raises a scan result by hand on the scanner view. Code "00000003" is demo3, so the
            // total is 100 + 50 = 150.
            scanner.FindByName<ZXing.Net.Mobile.Forms.ZXingScannerView>("_scanView").RaiseScanResult(new ZXing.Result("00000003", null, null, ZXing.BarcodeFormat.EAN_13));
            await TestApp.Until(() => SellPagePhone.SellItems.Count == 2);

            Assert.Equal(new[] { "Articulo demo2", "Articulo demo3" }, SellPagePhone.SellItems.Select(i => i.Description));
            Assert.Equal(150m, Shop.Sale(page).CurrentTotal);
        }

        [Fact]
        public async Task AnArticleWithNoStockLeftIsRefusedWithTheBanner()
        {
            await TestApp.Start(freshDatabase: true);
            var ultimo = Shop.Article(1, "Ultimo", 10m, stock: 1);
            var page = await Shop.OpenSale();

            await Shop.AddArticle(page, ultimo);
            // The second tap finds no stock left. The line stays at one unit and the banner shows
            // the refusal.
            await Shop.AddArticle(page, ultimo);

            Assert.Equal(1, Assert.Single(SellPagePhone.SellItems).Units);
            Assert.Equal("Artículo agotado", MesssageView.window.Message);
            Assert.True(MesssageView.window.IsVisible);
        }

        [Fact]
        public async Task ChangingUnitsGivingADiscountAndRemovingALineUpdateTheTotal()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await Shop.OpenSale();
            await Shop.AddArticle(page, Shop.Demo(1));
            await Shop.AddArticle(page, Shop.Demo(2));
            var carrito = Shop.Carrito(page);

            TestApp.Tap(carrito, SellPagePhone.SellItems[0]);
            var units = Assert.IsType<ItemUnitsPage>(PopupNavigation.Instance.PopupStack.Last());
            // Demo1 becomes 2 units = 100, less the 10 discount = 90, and demo2 adds 100, which
            // makes 190.
            TestApp.Press(units, "+");
            Shop.EnterDiscount(units, "10");
            TestApp.Press(units, "Guardar y Cerrar");
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.Equal(190m, Shop.Sale(page).CurrentTotal);

            // Removing the second line leaves only the discounted demo1 line. Its Price stays at
            // 100 before the discount, and Descuento holds the 10.
            TestApp.ContextAction(carrito, SellPagePhone.SellItems[1], "Eliminar");

            var line = Assert.Single(SellPagePhone.SellItems);
            Assert.Equal(2, line.Units);
            Assert.Equal(100m, line.Price);
            Assert.Equal(10m, line.Descuento);
            Assert.Equal(90m, Shop.Sale(page).CurrentTotal);
        }

        [Fact]
        public async Task StepsInTheUnitsPopupLowerTheListedStockOnce()
        {
            await TestApp.Start(freshDatabase: true);
            var pan = Shop.Article(1, "Pan", 10m, stock: 10);
            var page = await Shop.OpenSale();
            await Shop.AddArticle(page, pan);

            TestApp.Tap(Shop.Carrito(page), SellPagePhone.SellItems[0]);
            var units = Assert.IsType<ItemUnitsPage>(PopupNavigation.Instance.PopupStack.Last());
            TestApp.Press(units, "+");
            TestApp.Press(units, "+");
            TestApp.Press(units, "Guardar y Cerrar");
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);

            Assert.Equal(3, SellPagePhone.SellItems[0].Units);
            // The listed stock goes from 10 to 9 when added, then to 7 after two steps, so each
            // step is taken off once and saving does not take it off again.
            Assert.Equal(7, SellPagePhone.Items.Single(i => i.Id == pan.Id).Units);
        }

        [Fact]
        public async Task IncludedTaxWithADecimalRateAndAMoneyDiscountReachThePayment()
        {
            await TestApp.Start(freshDatabase: true);
            var vino = Shop.Article(1, "Vino", 108.5m, iva: 8.5m);
            var queso = Shop.Article(1, "Queso", 116m, iva: 16m);
            var page = await Shop.OpenSale();
            await Shop.AddArticle(page, vino);
            await Shop.AddArticle(page, queso);

            TestApp.Tap(Shop.Carrito(page), SellPagePhone.SellItems[1]);
            var units = Assert.IsType<ItemUnitsPage>(PopupNavigation.Instance.PopupStack.Last());
            Shop.EnterDiscount(units, "10");
            TestApp.Press(units, "Guardar y Cerrar");
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            var pay = await Shop.Charge(page);

            // 8.50 + 16.00 included, less the tax within the 10 off the 116 line (10 * 16 / 116).
            Assert.Equal((214.5m, 200m, 23.12m), (pay.CurrentTotal, pay.SubTotal, System.Math.Round(pay.TaxWithDescuento, 2)));
        }

        [Fact]
        public async Task TheClientChosenBySearchAndTheNoteWrittenGoOnTheSale()
        {
            await TestApp.Start(freshDatabase: true);
            ManagerDB.ClientADD(new Clients { ClientID = "1234567", Name = "Juan Perez" });
            var page = await Shop.OpenSale();
            var sale = Shop.Sale(page);

            sale.UserSearchCommand.Execute(null);
            var search = Assert.IsType<ClientSearchPage>(PopupNavigation.Instance.PopupStack.Last());
            TestApp.Search(search, "Juan");
            var found = TestApp.Descendants(search).OfType<ListView>().First();
            TestApp.Tap(found, found.ItemsSource.Cast<Clients>().Single());
            sale.NoteCommand.Execute(null);
            var note = Assert.IsType<NotePage>(PopupNavigation.Instance.PopupStack.Last());
            TestApp.Descendants(note).OfType<Editor>().Single().Text = "Entregar por la tarde";
            TestApp.Press(note, "Cerrar");

            Assert.Equal("Juan Perez", sale.Client.Name);
            Assert.True(Shop.Shows(page, "Juan Perez"));
            Assert.Equal("Entregar por la tarde", sale.Anotacion);
            await Shop.AddArticle(page, Shop.Demo(1));
            Shop.Pay(await Shop.Charge(page), "50");
            var invoice = (await Shop.Done()).invoice;
            // The client found by search is stored in the note's UserID, and the written note is
            // stored in its Description.
            Assert.Equal("Juan Perez", ManagerDB.GetClientByID(invoice.UserID).Name);
            Assert.Equal("Entregar por la tarde", invoice.Description);
        }

        [Fact]
        public async Task ACashSaleIsSavedWithItsLinesAndChangeStockGoesDownAndSellOkPageShowsIt()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await Shop.OpenSale();
            await Shop.AddArticle(page, Shop.Demo(1));
            await Shop.AddArticle(page, Shop.Demo(1));
            await Shop.AddArticle(page, Shop.Demo(2));

            var pay = await Shop.Charge(page);
            Assert.Equal(200m, pay.CurrentTotal);
            // Paying 500 for 200 saves Payed 500 and change 300 as a single Money payment.
            Shop.Pay(pay, "500");
            var done = await Shop.Done();

            var invoice = ManagerDB.GetInvoiceLast();
            Assert.Equal("000001", invoice.InvoiceCode);
            Assert.Equal(1, invoice.Paid);
            Assert.Equal(200m, invoice.Total);
            Assert.Equal(500m, invoice.Payed);
            Assert.Equal(300m, invoice.Change);
            Assert.Equal("Empleado", invoice.Employee);
            var money = Assert.Single(Functions.GetMoneys(invoice.Moneys));
            Assert.Equal((PayType.Money, 500m), (money.Type, money.Total));
            var lines = ManagerDB.GetItemsInvoice(invoice.ID);
            Assert.Equal(new[] { ("Articulo demo1", 2m, 100m), ("Articulo demo2", 1m, 100m) }, lines.Select(l => (l.Item, l.Units, l.Total)).OrderBy(l => l.Item));
            // Stock drops by the units sold, 50 to 48 for demo1 and 35 to 34 for demo2. The cart
            // is emptied once the note is saved.
            Assert.Equal(48m, Shop.Demo(1).Units);
            Assert.Equal(34m, Shop.Demo(2).Units);
            Assert.Equal(invoice.ID, done.invoice.ID);
            Assert.True(new[] { "000001", "$200.00", "$500.00", "$300.00" }.All(text => Shop.Shows(done, text)));
            Assert.Empty(SellPagePhone.SellItems);
        }

        [Fact]
        public async Task SellOkPagesMenuOpensTheNoteThePrintersAndTheEmailPage()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await Shop.OpenSale();
            await Shop.AddArticle(page, Shop.Demo(1));
            var sales = Globals.ReadSystem();
            Shop.Pay(await Shop.Charge(page), "50");
            var done = await Shop.Done();

            // Each menu entry must open its page. Popping back returns to the same confirmation
            // page.
            foreach (var (menu, opens) in new[] { ("Ver Nota", typeof(InvoiceInfoPage)), ("Impresoras", typeof(PrintersPage)), ("Enviar por Correo", typeof(InvoicePlantilla)) })
            {
                ((IMenuItemController)done.ToolbarItems.Single(t => t.Text == menu)).Activate();
                await TestApp.Until(() => TestApp.Front.GetType() == opens);
                await done.Navigation.PopAsync();
                await TestApp.Until(() => TestApp.Front == done);
            }
            // The trial counts the sale once, however often its page comes back.
            Assert.Equal(sales + 1, Globals.ReadSystem());
        }

        [Fact]
        public async Task ASaleIsPaidByCardOrPartlyInCashAndPartlyByCardAndTheDayReportCountsWhatItEarned()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await Shop.OpenSale();
            await Shop.AddArticle(page, Shop.Demo(1));
            var pay = await Shop.Charge(page);
            Shop.PayWith(pay, "Tarjeta");
            Shop.Pay(pay, "50");
            await Shop.Done();
            var money = Assert.Single(Functions.GetMoneys(ManagerDB.GetInvoiceLast().Moneys));
            Assert.Equal((PayType.CreditCard, 50m), (money.Type, money.Total));

            page = await Shop.OpenSale();
            await Shop.AddArticle(page, Shop.Demo(2));
            pay = await Shop.Charge(page);
            // A first payment of 30 does not cover 100, so the payment page stays in front. The
            // card payment of 70 completes the note with no change.
            Shop.Pay(pay, "30");
            Assert.Same(pay, TestApp.Front);
            Shop.PayWith(pay, "Tarjeta");
            Shop.Pay(pay, "70");
            await Shop.Done();

            var invoice = ManagerDB.GetInvoiceLast();
            Assert.Equal("000002", invoice.InvoiceCode);
            Assert.Equal((1, 100m, 0m), (invoice.Paid, invoice.Payed, invoice.Change));
            Assert.Equal(new[] { (PayType.Money, 30m), (PayType.CreditCard, 70m) }, Functions.GetMoneys(invoice.Moneys).Select(m => (m.Type, m.Total)));

            // The day report counts what the sales cost (15 + 50) and earned over it (35 + 50).
            await DependencyService.Get<BT>().ConnectToDevice("02:00:00:00:00:01");
            var report = await ReportTests.OpenDay(System.DateTime.Today.Day);
            // Profit is the sale totals less their costs, (50 - 15) + (100 - 50) = 85.
            Assert.Equal("$85.00", ReportTests.Shown(report, "Ganancias"));
            var start = PrintingTests.PrinterLength();
            TestNotes.Toolbar(report, "Imprimir");
            // Printed, taxes (6.90 + 13.79) come off the profit.
            await ReportTests.Printed(start, ReportTests.Line("P. unit:", "65") + ReportTests.Line("Ganancias", "64.31"));
            Dialogs.Alerts.Clear();
            TestNotes.Toolbar(report, "Generar Reporte");
            await TestApp.Until(() => Dialogs.Alerts.Count == 1);
            // The report is also written as reporte.xlsx under the app's root path. Sheet rows 2
            // to 4, counted from 0, hold the costs in column 1.
            using var xlsx = System.IO.File.OpenRead(System.IO.Path.Combine(Preferences.RootPath, "reporte.xlsx"));
            var sheet = new NPOI.XSSF.UserModel.XSSFWorkbook(xlsx).GetSheetAt(0);
            Assert.Equal(new[] { "$15.00", "$50.00", "$65.00" }, Enumerable.Range(2, 3).Select(r => sheet.GetRow(r).GetCell(1).StringCellValue));
        }

        [Fact]
        public async Task ASaleKeepsWhereTheDeviceWasAndItsNotesMapShowsItOrZeroWithNoFix()
        {
            // The location is read when the app starts. The variable is cleared in finally, so the
            // restart below and later tests have no fix.
            System.Environment.SetEnvironmentVariable("DEVICE_LOCATION", "31.8667,-116.5964");
            try { await TestApp.Start(freshDatabase: true); }
            finally { System.Environment.SetEnvironmentVariable("DEVICE_LOCATION", null); }
            var page = await Shop.OpenSale();
            await Shop.AddArticle(page, Shop.Demo(1));
            Shop.Pay(await Shop.Charge(page), "50");
            var done = await Shop.Done();
            Assert.Equal((31.8667, -116.5964), (ManagerDB.GetInvoiceLast().Latitude, ManagerDB.GetInvoiceLast().Longitude));
            TestNotes.Toolbar(done, "Ver Nota");
            TestNotes.Toolbar(await TestNotes.InFront<InvoiceInfoPage>(), "Ubicación");
            var pin = (await TestNotes.InFront<POS_FORMS.Views.Maps.InvoiceMap>()).FindByName<Xamarin.Forms.Maps.Map>("customMap").Pins.Single();
            Assert.Equal((31.8667, -116.5964), (pin.Position.Latitude, pin.Position.Longitude));

            // Restarted without the variable, the next note is saved at 0, 0.
            await TestApp.Start();
            page = await Shop.OpenSale();
            await Shop.AddArticle(page, Shop.Demo(1));
            Shop.Pay(await Shop.Charge(page), "50");
            await Shop.Done();
            Assert.Equal((0d, 0d), (ManagerDB.GetInvoiceLast().Latitude, ManagerDB.GetInvoiceLast().Longitude));
        }

        [Fact]
        public async Task APaymentInTheListIsRemovedByItsDeleteAction()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await Shop.OpenSale();
            await Shop.AddArticle(page, Shop.Demo(1));
            var pay = await Shop.Charge(page);
            Shop.Pay(pay, "20");
            var list = TestApp.Descendants(pay).OfType<ListView>().Single();
            var entry = list.ItemsSource.Cast<MoneyItem>().Single();
            // Recibido follows the payment list, so deleting the only entry brings it back to 0.
            Assert.Equal(20m, pay.Recibido);

            TestApp.ContextAction(list, entry, "Eliminar");

            Assert.Empty(list.ItemsSource.Cast<MoneyItem>());
            Assert.Equal(0m, pay.Recibido);
        }

        [Fact]
        public async Task APendingSaleIsSavedUnpaidAfterConfirmingClientOne()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await Shop.OpenSale();
            await Shop.AddArticle(page, Shop.Demo(1));
            var pay = await Shop.Charge(page);

            // The queued answer confirms the prompt about the default client. Without it the
            // pending command would wait on the dialog.
            Dialogs.Answers.Enqueue(true);
            pay.onPendingCommand.Execute(null);
            await Shop.Done();

            var invoice = ManagerDB.GetInvoiceLast();
            // The pending note saves Paid 0 and Payed 0 with its total of 50. Its line is kept and
            // stock still drops from 50 to 49.
            Assert.Equal((0, 0m, 50m), (invoice.Paid, invoice.Payed, invoice.Total));
            Assert.Single(ManagerDB.GetItemsInvoice(invoice.ID));
            Assert.Equal(49m, Shop.Demo(1).Units);
        }

        [Fact]
        public async Task AParkedCartIsResumedWithItsNoteAfterAnotherSaleIsCharged()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await Shop.OpenSale();
            await Shop.AddArticle(page, Shop.Demo(1));
            Shop.Sale(page).NoteCommand.Execute(null);
            var note = Assert.IsType<NotePage>(PopupNavigation.Instance.PopupStack.Last());
            TestApp.Descendants(note).OfType<Editor>().Single().Text = "Pasa a recoger a las 18:00";
            TestApp.Press(note, "Cerrar");

            Dialogs.Answers.Enqueue(true);
            page.onSetPendingCommand.Execute(null);
            // Parking the cart empties it and stores one parked sale, together with its note.
            await TestApp.Until(() => SellPagePhone.SellItems.Count == 0);
            var parked = Assert.Single(Globals.SellPendings);
            await Shop.AddArticle(page, Shop.Demo(2));
            Shop.Pay(await Shop.Charge(page), "100");
            var done = await Shop.Done();
            // The charged sale does not take the parked cart's note.
            Assert.Equal("", ManagerDB.GetInvoiceByID(done.invoice.ID).Description);
            TestApp.Press(done, "Nueva Venta");
            await TestApp.Until(() => TestApp.Front is SellPage);
            page = (SellPage)TestApp.Front;
            page.onSellPendingCommand.Execute(null);
            var store = Assert.IsType<SellStorePage>(PopupNavigation.Instance.PopupStack.Last());
            // Tapping the parked sale in the popup restores its lines, code and note, and closes
            // the popup.
            TestApp.Tap(TestApp.Descendants(store).OfType<ListView>().First(), parked);

            Assert.Equal(new[] { "Articulo demo1" }, SellPagePhone.SellItems.Select(i => i.Description));
            Assert.Equal(50m, Shop.Sale(page).CurrentTotal);
            Assert.Equal(parked.venta_code, Shop.Sale(page).VentaCode);
            Assert.Equal("Pasa a recoger a las 18:00", Shop.Sale(page).Anotacion);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        /// <summary>
        /// Runs with the trial counter (sales made without a licence) at the value given.
        /// </summary>
        static async Task WithTrialCount(int sales, System.Func<Task> test)
        {
            // The trial counter lives in the "System" setting and is missing as "0". It is put
            // back in finally, so a failing test leaves it as it was.
            var settings = Plugin.Settings.CrossSettings.Current;
            var before = settings.GetValueOrDefault("System", "0");
            settings.AddOrUpdateValue("System", sales.ToString());
            try { await test(); }
            finally { settings.AddOrUpdateValue("System", before); }
        }

        [Fact]
        public async Task EachSaleCountsTowardsTheTrialAndPastFiveHundredCobrarIsRefused()
        {
            await TestApp.Start(freshDatabase: true);
            await WithTrialCount(500, async () =>
            {
                var page = await Shop.OpenSale();
                await Shop.AddArticle(page, Shop.Demo(1));
                Shop.Pay(await Shop.Charge(page), "50");
                await Shop.Done();
                // At 500 the sale still goes through and the counter reaches 501. After that,
                // Cobrar only raises the licence alert and no second note is saved.
                Assert.Equal(501, Globals.ReadSystem());

                page = await Shop.OpenSale();
                await Shop.AddArticle(page, Shop.Demo(1));
                Dialogs.Alerts.Clear();
                TestApp.Press(page, "Cobrar");
                await Task.Delay(100);

                Assert.Contains(Dialogs.Alerts, a => a.Title == "Comprar Licencia");
                Assert.Same(page, TestApp.Front);
                Assert.Equal(1, ManagerDB.GetInvoiceCount());
            });
        }

        [Fact]
        public async Task PastOneHundredNotesWithoutALicenceThePaymentSavesNothing()
        {
            await TestApp.Start(freshDatabase: true);
            for (int i = 1; i <= 101; i++)
                ManagerDB.InvoiceADD(new Invoice { UserID = 1, InvoiceCode = i.ToString("000000"), Total = 1, Paid = 1 });
            await WithTrialCount(0, async () =>
            {
                var page = await Shop.OpenSale();
                await Shop.AddArticle(page, Shop.Demo(1));
                var pay = await Shop.Charge(page);
                Dialogs.Alerts.Clear();

                Shop.Pay(pay, "50");
                await Task.Delay(200);

                Assert.Contains(Dialogs.Alerts, a => a.Title == "Comprar Licencia");
                Assert.Same(pay, TestApp.Front);
                // The refused payment saves no note and leaves demo1's stock at 50.
                Assert.Equal(101, ManagerDB.GetInvoiceCount());
                Assert.Equal(50m, Shop.Demo(1).Units);
            });
        }

        [Fact]
        public async Task TheTrialBannerCountsTheSalesLeftEveryTenFromFourHundred()
        {
            await TestApp.Start(freshDatabase: true);
            await WithTrialCount(410, async () =>
            {
                await Shop.OpenSale();

                Assert.True(MesssageView.window.IsVisible);
                // The banner shows 500 - 410 = 90 sales left.
                Assert.Equal("Modo de prueba ventas restantes: [90]", MesssageView.window.Message);
            });
        }
    }
}
