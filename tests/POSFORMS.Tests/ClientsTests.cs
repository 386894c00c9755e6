/*
 * Covers the client screens: adding, editing and deleting a client through ClientInfoPage, the
 * protected client 1, a client's notes list, and choosing a sale's client by scanning. Helpers
 * find controls by type, placeholder or bound item and tap list rows. Confirm answers the page's
 * confirmation with yes and waits for the list to be in front again. Every test starts on a fresh
 * database, so client and note IDs begin from the seeded state.
 */
using System.Linq;
using System.Threading.Tasks;
using POS_FORMS;
using POS_FORMS.Factura;
using POS_FORMS.Views;
using POS_FORMS.Views.Client;
using POS_FORMS.Views.Note;
using POS_FORMS.Views.Phone;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace POSFORMS.Tests
{
    public class ClientsTests
    {
        /// <summary>
        /// The Clientes tile.
        /// </summary>
        static async Task<ClientsPage> OpenClients()
        {
            var page = new ClientsPage();
            // Pushed on the application's main navigation, the same stack that the client pages
            // push onto and pop back to.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(page);
            return page;
        }

        static ListView List(ClientsPage page) => TestApp.Descendants(page).OfType<ListView>().Single();

        /// <summary>
        /// Returns null both when the list has no items source yet and when no client has exactly
        /// that name.
        /// </summary>
        static Clients Listed(ClientsPage page, string name) => List(page).ItemsSource?.Cast<Clients>().FirstOrDefault(c => c.Name == name);

        /// <summary>
        /// Single throws unless exactly one Entry carries the placeholder, so a missing or
        /// duplicated field fails at once.
        /// </summary>
        static Entry Field(ClientInfoPage page, string placeholder) => TestApp.Descendants(page).OfType<Entry>().Single(e => e.Placeholder == placeholder);

        static async Task<ClientInfoPage> Open(ClientsPage page, Clients client)
        {
            TestApp.Tap(List(page), client);
            await TestApp.Until(() => TestApp.Front is ClientInfoPage);
            return (ClientInfoPage)TestApp.Front;
        }

        /// <summary>
        /// Presses a button of the client's page and confirms, then waits for the list.
        /// </summary>
        static async Task Confirm(ClientInfoPage info, string button, ClientsPage list)
        {
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(info, button);
            // The page pops itself after the confirmed action; the short delay afterwards lets the
            // list reload before it is read.
            await TestApp.Until(() => TestApp.Front == list);
            await Task.Delay(200);
        }

        [Fact]
        public async Task AClientIsAddedWithItsFiscalDataThenEditedAndDeleted()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await OpenClients();

            ((IMenuItemController)page.ToolbarItems.Single()).Activate();
            await TestApp.Until(() => TestApp.Front is ClientInfoPage);
            var info = (ClientInfoPage)TestApp.Front;
            Field(info, "Nombre").Text = "juan perez";
            Field(info, "R.F.C").Text = "PEPJ800101AB1";
            Field(info, "Código postal").Text = "22800";
            Field(info, "Teléfono").Text = "6461234567";
            Field(info, "Correo electrónico").Text = "juan@example.com";
            var pickers = TestApp.Descendants(info).OfType<Picker>().ToList();
            // The indexes are looked up in the catalogs instead of being written out, so the
            // selection follows whatever order the catalogs have.
            pickers[0].SelectedIndex = CatalogoUsoCFDI.Catalogo().FindIndex(u => u.Clave == "G01");
            pickers[1].SelectedIndex = CatalogoRegimen.Catalogo().FindIndex(r => r.Clave == 612);
            await Confirm(info, "Agregar", page);

            // The name typed as juan perez is listed with only its first letter raised: Juan
            // perez.
            var added = Listed(page, "Juan perez");
            Assert.NotNull(added);
            // The client code is generated on add and is seven characters long, the same length as
            // the codes seeded in the later tests.
            Assert.Equal(7, added.ClientID.Length);
            Assert.Equal(("PEPJ800101AB1", "G01", "612", "22800", "6461234567", "juan@example.com"),
                (added.RFC, added.UsoCFDI, added.FiscalRegime, added.CodeZip, added.Phone, added.Email));

            info = await Open(page, added);
            Field(info, "Nombre").Text = "Juan Pérez López";
            await Confirm(info, "Actualizar", page);
            // Read back from the database so the check covers what was stored, not only the list's
            // copy.
            Assert.Equal("Juan Pérez López", ManagerDB.GetClientByID(added.ID).Name);
            Assert.NotNull(Listed(page, "Juan Pérez López"));

            info = await Open(page, Listed(page, "Juan Pérez López"));
            await Confirm(info, "Eliminar", page);
            Assert.Null(ManagerDB.GetClientByID(added.ID));
            Assert.Null(Listed(page, "Juan Pérez López"));
        }

        [Fact]
        public async Task ClientOneCanBeNeitherEditedNorDeleted()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await OpenClients();
            TestApp.Press(page, "Ver Cliente General");
            await TestApp.Until(() => TestApp.Front is ClientInfoPage);
            var info = (ClientInfoPage)TestApp.Front;
            // Cleared after the page opens so that only the two refusals below are counted.
            Dialogs.Alerts.Clear();

            Field(info, "Nombre").Text = "Otro";
            TestApp.Press(info, "Actualizar");
            TestApp.Press(info, "Eliminar");
            await Task.Delay(100);

            // Both refusals arrive in press order, and the stored name of client 1 stays
            // unchanged.
            Assert.Equal(new[] { "No puedes modificar este cliente.", "No puedes eliminar este cliente." }, Dialogs.Alerts.Select(a => a.Message));
            Assert.Equal("Publico en General", ManagerDB.GetClientByID(1).Name);
            Assert.Same(info, TestApp.Front);
        }

        [Fact]
        public async Task AClientsNotesPageListsThatClientsNotes()
        {
            await TestApp.Start(freshDatabase: true);
            ManagerDB.ClientADD(new Clients { ClientID = "7654321", Name = "Ana" });
            var ana = ManagerDB.GetClientByCode("7654321");
            // Invoices link to a client through UserID; the note for client 1 sits between Ana's
            // two to show it is filtered out.
            ManagerDB.InvoiceADD(new Invoice { UserID = ana.ID, InvoiceCode = "000001", Total = 50 });
            ManagerDB.InvoiceADD(new Invoice { UserID = 1, InvoiceCode = "000002", Total = 80 });
            ManagerDB.InvoiceADD(new Invoice { UserID = ana.ID, InvoiceCode = "000003", Total = 20 });
            var page = await OpenClients();
            await TestApp.Until(() => Listed(page, "Ana") != null);
            var info = await Open(page, Listed(page, "Ana"));

            info.onShowNotesCommand.Execute(null);
            await TestApp.Until(() => TestApp.Front is ClientInfoNotes);
            var notes = TestApp.Descendants(TestApp.Front).OfType<ListView>().Single();
            await TestApp.Until(() => notes.ItemsSource != null);

            // Sorted before comparing because only the set of Ana's notes is checked, not the list
            // order.
            Assert.Equal(new[] { "000001", "000003" }, notes.ItemsSource.Cast<Invoice>().Select(i => i.InvoiceCode).OrderBy(c => c));
            TestApp.Tap(notes, notes.ItemsSource.Cast<Invoice>().First());
            await TestApp.Until(() => TestApp.Front is InvoiceInfoPage);
        }

        [Fact]
        public async Task ScanningAClientCodeOnTheSaleScreenSetsTheSalesClient()
        {
            await TestApp.Start(freshDatabase: true);
            ManagerDB.ClientADD(new Clients { ClientID = "1234567", Name = "Juan Perez" });
            var page = await Shop.OpenSale();

            page.onScanItemCommand.Execute(null);
            await TestApp.Until(() => page.Navigation.ModalStack.LastOrDefault() is ScannerPage);
            var scanner = (ScannerPage)page.Navigation.ModalStack.Last();
            // Console output is redirected to capture the sound log lines and restored in finally,
            // so a failed wait cannot leave it redirected for other tests.
            var console = System.Console.Out;
            var output = new System.IO.StringWriter();
            System.Console.SetOut(output);
            try
            {
                // On the sale screen, a scan of C followed by the client code 1234567 selects that
                // client.
                scanner.FindByName<ZXing.Net.Mobile.Forms.ZXingScannerView>("_scanView").RaiseScanResult(new ZXing.Result("C1234567", null, null, ZXing.BarcodeFormat.CODE_128));
                await TestApp.Until(() => Shop.Sale(page).Client.Name == "Juan Perez");
            }
            finally { System.Console.SetOut(console); }

            Assert.True(Shop.Shows(page, "Juan Perez"));
            // The beep plays, and its player is released once it has played.
            Assert.Matches(@"\[sound\] beep\.wav .*\r?\n\[sound\] player released", output.ToString());
        }

        [Fact]
        public async Task InScanOnlyClientModeTheClientScannerSetsTheClientFromItsRawCode()
        {
            await TestApp.Start(freshDatabase: true);
            ManagerDB.ClientADD(new Clients { ClientID = "1234567", Name = "Juan Perez" });
            var page = await Shop.OpenSale();
            // Set after the sale screen opens; with it on, the user search command opens
            // ScanClientPage.
            Globals.Config.UseScanClients = true;

            Shop.Sale(page).UserSearchCommand.Execute(null);
            await TestApp.Until(() => page.Navigation.ModalStack.LastOrDefault() is ScanClientPage);
            var scanner = (ScanClientPage)page.Navigation.ModalStack.Last();
            // In this mode the raw client code, with no C prefix, is enough.
            scanner.FindByName<ZXing.Net.Mobile.Forms.ZXingScannerView>("_scanView").RaiseScanResult(new ZXing.Result("1234567", null, null, ZXing.BarcodeFormat.CODE_128));

            await TestApp.Until(() => Shop.Sale(page).Client.Name == "Juan Perez");
            // The scanner closes itself once the client has been set.
            await TestApp.Until(() => page.Navigation.ModalStack.Count == 0);
        }
    }
}
