/*
 * Drives the restaurant tables screen end to end against a fresh database. Each test starts the
 * app, opens TablesView through OpenTables, and adds tables by queuing a yes answer in
 * Dialogs.Answers before running the page's add command. Tapping a tile opens a SellPage:
 * PostOrder fills it with demo articles and answers the charge dialog so the order is stored on
 * the table, while Sell with false leads on to payment. Assertions check both ManagerDB and the
 * tile caption, so database and screen must agree, and every dialog answer must be queued before
 * the command that asks it.
 */
using System.Linq;
using System.Threading.Tasks;
using AiForms.Renderers;
using POS_FORMS;
using POS_FORMS.Views;
using POS_FORMS.Views.Phone;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace POSFORMS.Tests
{
    public class TablesTests
    {
        /// <summary>
        /// The Venta tile in restaurant mode, once the access code is accepted.
        /// </summary>
        static async Task<TablesView> OpenTables()
        {
            // SellItems is static and outlives a test, so clearing it first keeps an earlier cart
            // from showing up in the tables checked here.
            SellPagePhone.SellItems.Clear();
            Globals.Config.UserRestaurant = true;
            // The employer is set from the code before the page is built, so the page starts with
            // a logged-in employee.
            Globals.Employer = ManagerDB.AccessWithCode("0001");
            var page = new TablesView();
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(page);
            return page;
        }

        /// <summary>
        /// Single throws unless exactly one grid is in the page's tree.
        /// </summary>
        static GridCollectionView Grid(TablesView page) => TestApp.Descendants(page).OfType<GridCollectionView>().Single();

        static async Task AddTable(TablesView page)
        {
            // The queued true answers the add command's confirmation; the fixed 50 ms delay lets
            // the command finish before the caller checks.
            Dialogs.Answers.Enqueue(true);
            page.onAddTableCommand.Execute(null);
            await Task.Delay(50);
        }

        /// <summary>
        /// The caption the table's tile shows.
        /// </summary>
        static string Status(TablesView page, Tables table)
        {
            // The cell is picked by the table's index in page.Items, so Items and the grid must
            // keep the same order; the last Label in the cell holds the caption, such as "Libre"
            // or "Ocupada".
            var cell = Grid(page).TemplatedItems[page.Items.IndexOf(table)];
            return TestApp.Descendants(((ViewCell)cell).View).OfType<Label>().Last().Text;
        }

        static async Task<SellPage> Open(TablesView page, Tables table)
        {
            TestApp.Tap(Grid(page), table);
            // The cast runs only after navigation has put a SellPage in front.
            await TestApp.Until(() => TestApp.Front is SellPage);
            return (SellPage)TestApp.Front;
        }

        /// <summary>
        /// "Cobrar" on a table's sale, answered with "Posponer" (post the order) or "Cobrar".
        /// </summary>
        static void Sell(SellPage sale, bool posponer)
        {
            // The queued answer is taken by the dialog that "Cobrar" opens: true posts the order
            // to the table, false goes on to charge it.
            Dialogs.Answers.Enqueue(posponer);
            TestApp.Press(sale, "Cobrar");
        }

        /// <summary>
        /// Opens the table, adds the demo articles and posts the order, back on the tables.
        /// </summary>
        static async Task PostOrder(TablesView page, Tables table, params int[] demos)
        {
            var sale = await Open(page, table);
            foreach (var demo in demos)
                await Shop.AddArticle(sale, Shop.Demo(demo));
            Sell(sale, posponer: true);
            // Waiting until the tables page is back in front lets the next step see the updated
            // table.
            await TestApp.Until(() => TestApp.Front == page);
        }

        [Fact]
        public async Task TablesAreAddedAndTheLastOneDeletedButNotWhileItIsBusy()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await OpenTables();

            await AddTable(page);
            await AddTable(page);
            await AddTable(page);
            // Read from the database rather than page.Items, to show the names were stored and
            // numbered from 1.
            Assert.Equal(new[] { "Mesa #1", "Mesa #2", "Mesa #3" }, ManagerDB.GetTables().Select(t => t.Name));

            // A confirmed delete removes only the last table, here "Mesa #3".
            Dialogs.Answers.Enqueue(true);
            page.onDeleteTableCommand.Execute(null);
            await Task.Delay(50);
            Assert.Equal(new[] { "Mesa #1", "Mesa #2" }, page.Items.Select(t => t.Name));

            var last = page.Items.Last();
            // Saving the last table as busy sets the case the delete must refuse; Alerts is
            // cleared so the later Contains sees only the new alert.
            last.Bussy = true;
            ManagerDB.TableUpdate(last);
            Dialogs.Alerts.Clear();
            Dialogs.Answers.Enqueue(true);
            page.onDeleteTableCommand.Execute(null);
            await Task.Delay(50);

            // Both the database and the page still hold two tables, so the refusal changed
            // neither.
            Assert.Equal(2, ManagerDB.GetTables().Count);
            Assert.Equal(2, page.Items.Count);
            Assert.Contains(Dialogs.Alerts, a => a.Message == "No puedes eliminar una mesa que este ocupada.");
        }

        [Fact]
        public async Task AnOrderPostedOnATableLeavesItBusyWithItsItems()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await OpenTables();
            await AddTable(page);
            var mesa = page.Items[0];

            await PostOrder(page, mesa, 1);

            var saved = ManagerDB.GetTables().Single();
            Assert.True(saved.Bussy);
            Assert.Contains("Articulo demo1", saved.Items);
            Assert.Equal(1, saved.UserID);
            // The tile caption follows the stored busy state.
            Assert.Equal("Ocupada", Status(page, mesa));
        }

        [Fact]
        public async Task AFreeTableOpensWithAnEmptyCartAfterABusyOne()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await OpenTables();
            await AddTable(page);
            await AddTable(page);
            await PostOrder(page, page.Items[0], 1);

            // Opening the free table right after posting to the busy one must not carry over the
            // busy table's items.
            var sale = await Open(page, page.Items[1]);

            Assert.Empty(SellPagePhone.SellItems);
            // A zero CurrentTotal shows the empty cart also totals nothing.
            Assert.Equal(0m, Shop.Sale(sale).CurrentTotal);
            Assert.Equal("Libre", Status(page, page.Items[1]));
        }

        [Fact]
        public async Task ABusyTableIsReopenedWithItsOrderChargedUnderItsNameAndFreed()
        {
            await TestApp.Start(freshDatabase: true);
            var page = await OpenTables();
            await AddTable(page);
            var mesa = page.Items[0];
            await PostOrder(page, mesa, 1, 2);

            var sale = await Open(page, mesa);
            // Reopening restores the posted items, in the order they were added, into the static
            // cart.
            Assert.Equal(new[] { "Articulo demo1", "Articulo demo2" }, SellPagePhone.SellItems.Select(i => i.Description));
            Sell(sale, posponer: false);
            await TestApp.Until(() => TestApp.Front is SelectPayPage);
            // The amount entered, 150, is the total the invoice is checked against below;
            // Shop.Done waits for the sale to end.
            Shop.Pay((SelectPayPage)TestApp.Front, "150");
            await Shop.Done();

            var invoice = ManagerDB.GetInvoiceLast();
            // The invoice takes the table's name; once charged the table is freed with an empty
            // Items string.
            Assert.Equal("Mesa #1", invoice.Table);
            Assert.Equal(150m, invoice.Total);
            Assert.Equal(2, ManagerDB.GetItemsInvoice(invoice.ID).Count);
            var saved = ManagerDB.GetTables().Single();
            Assert.False(saved.Bussy);
            Assert.Equal("", saved.Items);
            Assert.Equal("Libre", Status(page, mesa));
        }
    }
}
