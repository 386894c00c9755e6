/*
 * Drives the phone main menu end to end. StartAtTheMenu starts the app with a stored sign-in and
 * returns the PhoneMainMenu shown inside MainPage. Tile finds a tile frame by its label, taps it
 * and, for tiles that ask for a code, waits for the static AccessPage.window and presses the
 * code's digits on it. The tests then check the page each tile opens, that the user code "0001" is
 * refused by the Administrador tiles, and that leaving a sale lands on a menu that still works.
 * Globals.Config, Settings.isLogin and Dialogs.Answers are static, so a test that changes a config
 * flag sets it back itself.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using POS_FORMS;
using POS_FORMS.Helpers;
using POS_FORMS.Popups;
using POS_FORMS.Views;
using POS_FORMS.Views.Reports;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace POSFORMS.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// The start with a stored sign-in: the loader hands over to the menu.
        /// </summary>
        static async Task<PhoneMainMenu> StartAtTheMenu()
        {
            // Set before TestApp.Start, so the start sees a stored sign-in.
            Settings.isLogin = true;
            await TestApp.Start();
            // Each IsType throws when the type differs, so a start that does not end on MainPage
            // holding a PhoneMainMenu fails here rather than at a later tap.
            return Assert.IsType<PhoneMainMenu>(Assert.IsType<MainPage>(TestApp.Front).Content);
        }

        static async Task Tile(PhoneMainMenu menu, string text, string code = null)
        {
            // Single throws unless exactly one frame holds a label whose text equals the tile text
            // exactly, so "Configuración" must keep its accent.
            var frame = TestApp.Descendants(menu).OfType<Frame>().Single(f => TestApp.Descendants(f).OfType<Label>().Any(l => l.Text == text));
            TestApp.Tap(frame);
            // Tiles with no code, such as Clientes or Pendientes, need only the tap.
            if (code == null)
                return;
            // Waiting for a non-null AccessPage.window keeps the digits from being pressed before
            // there is a popup to take them.
            await TestApp.Until(() => AccessPage.window != null);
            var access = AccessPage.window;
            // Each character is pressed as the button with that text, so "0001" is the four
            // presses 0, 0, 0, 1.
            foreach (var digit in code)
                TestApp.Press(access, digit.ToString());
            // A fixed pause lets the popup act on the last digit, and callers then poll with Until
            // for the page they expect.
            await Task.Delay(300);
        }

        [Fact]
        public async Task VentaWithTheUserCodeSellsAnItemInCashAndReturnsToTheMenu()
        {
            var menu = await StartAtTheMenu();
            await Tile(menu, "Venta", "0001");
            await TestApp.Until(() => TestApp.Front is SellPage);
            // Which employee the code signs in is checked, not only that the sale page opened.
            Assert.Equal("Empleado", Globals.Employer.Name);

            await Shop.AddArticle(TestApp.Front, Shop.Demo(1));
            Shop.Pay(await Shop.Charge(TestApp.Front), "100");
            var done = await Shop.Done();
            // Paid equal to 1 on the latest invoice shows that the cash sale was saved as paid.
            Assert.Equal(1, ManagerDB.GetInvoiceLast().Paid);

            done.onExitCommand.Execute(null);
            await TestApp.Until(() => TestApp.Front is MainPage);
            Assert.IsType<PhoneMainMenu>(((MainPage)TestApp.Front).Content);
            // Back to the menu the sale left, not a new one on top of the sale's pages.
            Assert.Single(TestApp.Front.Navigation.NavigationStack);
        }

        [Theory]
        [InlineData("Reportes", "0000", typeof(CalendarPage))]
        [InlineData("Inventario", "0000", typeof(CategoriesPage))]
        [InlineData("Configuración", "0000", typeof(ConfigPage))]
        [InlineData("Clientes", null, typeof(ClientsPage))]
        [InlineData("Pendientes", null, typeof(PendientesPage))]
        public async Task EachTileOpensItsArea(string tile, string code, Type page)
        {
            var menu = await StartAtTheMenu();
            await Tile(menu, tile, code);
            // The page type must match exactly, so a subclass of the expected page would not pass.
            await TestApp.Until(() => TestApp.Front.GetType() == page);
        }

        [Fact]
        public async Task TheAdministradorTilesRefuseTheUserCode()
        {
            var menu = await StartAtTheMenu();
            foreach (var tile in new[] { "Reportes", "Inventario", "Configuración" })
            {
                // The user code on a tile that needs Administrador leaves the access popup open
                // and the menu in front.
                await Tile(menu, tile, "0001");
                Assert.Contains(AccessPage.window, PopupNavigation.Instance.PopupStack);
                Assert.IsType<MainPage>(TestApp.Front);
                // Closing the popup before the next tile keeps the next tap from landing under it.
                await PopupNavigation.Instance.PopAsync();
            }
        }

        [Fact]
        public async Task LeavingTheSaleFromTheClientScannerReturnsToAWorkingMenu()
        {
            await StartAtTheMenu();
            var page = await Shop.OpenSale();
            // Set after the sale opens and before the search command runs, so the search goes to
            // the client scanner.
            Globals.Config.UseScanClients = true;
            Shop.Sale(page).UserSearchCommand.Execute(null);
            await TestApp.Until(() => page.Navigation.ModalStack.LastOrDefault() is ScanClientPage);

            // The answer is queued before the press, so it is already there when leaving the
            // scanner asks for confirmation.
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(page.Navigation.ModalStack.Last(), "Regresar");
            // Both conditions are needed: the main page must again be a NavigationPage, and its
            // front page must be the menu's MainPage.
            await TestApp.Until(() => Application.Current.MainPage is NavigationPage && TestApp.Front is MainPage);
            // Opening Clientes from this menu shows that it still takes taps after the sale was
            // left.
            await Tile((PhoneMainMenu)((MainPage)TestApp.Front).Content, "Clientes");
            await TestApp.Until(() => TestApp.Front is ClientsPage);
        }

        [Fact]
        public async Task InRestaurantModeVentaOpensTheTables()
        {
            var menu = await StartAtTheMenu();
            Globals.Config.UserRestaurant = true;
            await Tile(menu, "Venta", "0001");
            await TestApp.Until(() => TestApp.Front is TablesView);
            // Turned back off, so later tests in the same process do not open the tables from
            // Venta.
            Globals.Config.UserRestaurant = false;
        }
    }
}
