/*
 * Walks the inventory screens as an administrator. It covers categories and their colours,
 * articles with prices, taxes and stock, group articles with sub-articles and linked items, and
 * the printed inventory. OpenCategories starts the app on a fresh database, signs in the account's
 * user and pushes CategoriesPage. Helpers then find controls by placeholder or title and reach
 * list rows through the list named Data, either by tapping a row or by firing one of its context
 * actions. Each edit is confirmed with a queued yes and then checked in the database, the lists
 * and the activity log.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using POS_FORMS;
using POS_FORMS.Bluetooth;
using POS_FORMS.Popups;
using POS_FORMS.Views;
using POS_FORMS.Views.Inventory;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace POSFORMS.Tests
{
    public class InventoryTests
    {
        /// <summary>
        /// The Inventario tile of the menu, once the Administrador code is given: CategoriesPage
        /// pushed on the app's navigation, with the account's user signed in.
        /// </summary>
        static async Task<CategoriesPage> OpenCategories()
        {
            await TestApp.Start(freshDatabase: true);
            // Set so that pages reading Globals.User find a signed-in user.
            Globals.User = Globals.GetUser();
            // Cleared so the alerts the tests look for are only those raised after this point.
            Dialogs.Alerts.Clear();
            var page = new CategoriesPage();
            await Application.Current.MainPage.Navigation.PushAsync(page);
            return page;
        }

        static Entry Entry(Element root, string placeholder)
        {
            // First rather than Single: when several entries share the placeholder, the first one
            // is used.
            return TestApp.Descendants(root).OfType<Entry>().First(e => e.Placeholder == placeholder);
        }

        static Picker Picker(Element root, string title)
        {
            return TestApp.Descendants(root).OfType<Picker>().First(p => p.Title == title);
        }

        static int IndexOf(ListView list, Func<object, bool> which)
        {
            // Returns -1 when no item matches.
            return list.ItemsSource.Cast<object>().ToList().FindIndex(x => which(x));
        }

        static void Tap(Page page, Func<object, bool> which)
        {
            var list = page.FindByName<ListView>("Data");
            // Rows are tapped by their index in the items source, so the item must already be
            // listed when this runs.
            list.NotifyRowTapped(IndexOf(list, which), null);
        }

        static void ContextAction(Page page, Func<object, bool> which, string text)
        {
            var list = page.FindByName<ListView>("Data");
            // The cell built for that row carries the context actions, which are found by their
            // text.
            var cell = ((ITemplatedItemsView<Cell>)list).TemplatedItems[IndexOf(list, which)];
            ((IMenuItemController)cell.ContextActions.First(m => m.Text == text)).Activate();
        }

        static void Activate(MenuItem item)
        {
            ((IMenuItemController)item).Activate();
        }

        [Fact]
        public async Task CategoryIsAddedRenamedRecolouredAndDeletedWithTheAdministradorCode()
        {
            var categories = await OpenCategories();

            // Index 0 opens a new category; index 1 is used in the last test for printing.
            Activate(categories.ToolbarItems[0]);
            var info = await TestNotes.InFront<CategoryInfoPage>();
            Entry(info, "Nombre de la categoría").Text = "Bebidas";
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(info, "Agregar");
            await TestNotes.InFront<CategoriesPage>();
            var cat = ManagerDB.GetCategorias().Single(c => c.Name == "Bebidas");
            // A new category gets a colour without being asked: # followed by six upper-case hex
            // digits.
            Assert.Matches("^#[0-9A-F]{6}$", cat.Color);
            await TestApp.Until(() => categories.FindByName<ListView>("Data").ItemsSource.Cast<Categorias>().Any(c => c.Id == cat.Id));

            ContextAction(categories, c => ((Categorias)c).Id == cat.Id, "Editar");
            info = await TestNotes.InFront<CategoryInfoPage>();
            Entry(info, "Nombre de la categoría").Text = "Refrescos";
            TestApp.Press(info, "Otro color");
            var picker = (ColorPickerPage)PopupNavigation.Instance.PopupStack.Last();
            picker.FindByName<Slider>("sRed").Value = 255;
            picker.FindByName<Slider>("sGreen").Value = 128;
            picker.FindByName<Slider>("sBlue").Value = 0;
            TestApp.Press(picker, "Seleccionar");
            // Slider values 255, 128 and 0 give FF, 80 and 00, so the frame shows #FF8000 before
            // anything is saved.
            Assert.Equal(Color.FromHex("#FF8000"), info.FindByName<Frame>("FrameColor").BackgroundColor);
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(info, "Actualizar");
            await TestNotes.InFront<CategoriesPage>();
            Assert.Equal("Refrescos", ManagerDB.GetCategory(cat.Id).Name);
            Assert.Equal("#FF8000", ManagerDB.GetCategory(cat.Id).Color);
            // Both changes are written to the activity log under the category's name at that
            // moment.
            var logs = ManagerDB.LogsRead().Select(l => l.Description).ToList();
            Assert.Contains("Se agregó categoría: Bebidas", logs);
            Assert.Contains("Se actualizó categoría: Refrescos", logs);

            // An article is placed in the category so the test can check that the delete removes
            // it too.
            ManagerDB.DB_AddArticulo(new Inventario { Category = cat.Id, Codigo = "7501", Description = "Agua" });
            Dialogs.Answers.Enqueue(true);
            ContextAction(categories, c => ((Categorias)c).Id == cat.Id, "Eliminar");
            // After the confirmation, deleting asks for the access code; 0000 is entered below
            // digit by digit.
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is AccessPage);
            var access = PopupNavigation.Instance.PopupStack.Last();
            foreach (var digit in "0000")
                TestApp.Press(access, digit.ToString());
            await TestApp.Until(() => !categories.FindByName<ListView>("Data").ItemsSource.Cast<Categorias>().Any(c => c.Id == cat.Id));
            Assert.Null(ManagerDB.GetCategory(cat.Id));
            // The article disappears a moment after the category, so it is polled instead of read
            // once.
            await TestApp.Until(() => ManagerDB.GetArticuloByCode("7501") == null);
        }

        [Fact]
        public async Task ArticleIsAddedEditedAndDeletedAndAnEmptyDescriptionOrCodeInUseIsRefused()
        {
            var categories = await OpenCategories();
            var cat = ManagerDB.GetCategorias().First();

            Tap(categories, c => ((Categorias)c).Id == cat.Id);
            var inventory = await TestNotes.InFront<InventoryPage>();
            Activate(inventory.ToolbarItems[0]);
            var article = await TestNotes.InFront<ArticlePage>();
            Entry(article, "Código").Text = "750100";
            Entry(article, "IVA %").Text = "16";
            Entry(article, "Precio de venta").Text = "116";
            Entry(article, "Precio de costo").Text = "100";
            // 13.79 matches the 16.00 gap between sale and cost prices taken over the 116.00 sale
            // price: 16 / 116 = 0.1379.
            Assert.Contains("13.79", article.FindByName<Label>("LblGanancias").Text);
            Picker(article, "Tipo de impuesto").SelectedIndex = 1;
            // The picker's indexes follow the TypeUnits values, so the enum is cast to select
            // Kilos.
            Picker(article, "Tipo de unidad").SelectedIndex = (int)TypeUnits.Kilos;
            Entry(article, "Existencia").Text = "24";

            // Without a description, the page refuses with an alert and stays open, and nothing is
            // saved.
            TestApp.Press(article, "Agregar");
            await TestApp.Until(() => Dialogs.Alerts.Contains(("Atención", "Debes colocar una descripción del artículo")));
            Assert.Same(article, TestApp.Front);
            Assert.Null(ManagerDB.GetArticuloByCode("750100"));

            Entry(article, "Descripción").Text = "Refresco";
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(article, "Agregar");
            await TestNotes.InFront<InventoryPage>();
            var saved = ManagerDB.GetArticuloByCode("750100");
            Assert.Equal(("Refresco", cat.Id, 116m, 100m, 16m), (saved.Description, saved.Category, saved.Price, saved.PriceUnit, saved.Iva));
            // The article is stored as inventoried, with the 24 units that were typed.
            Assert.Equal((1, (int)TypeUnits.Kilos, 24m, true), (saved.TypeImpuesto, saved.TypeUnit, saved.Units, saved.Inventariar));
            await TestApp.Until(() => inventory.FindByName<ListView>("Data").ItemsSource.Cast<Inventario>().Any(i => i.Id == saved.Id));

            Tap(inventory, i => ((Inventario)i).Id == saved.Id);
            article = await TestNotes.InFront<ArticlePage>();
            Entry(article, "Precio de venta").Text = "120";
            Entry(article, "Existencia").Text = "30";
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(article, "Actualizar");
            await TestNotes.InFront<InventoryPage>();
            saved = ManagerDB.GetArticuloByCode("750100");
            Assert.Equal((120m, 30m), (saved.Price, saved.Units));
            // Updates are logged under the article's description.
            Assert.Contains("Se actualizó artículo: Refresco", ManagerDB.LogsRead().Select(l => l.Description));

            Tap(inventory, i => ((Inventario)i).Id == saved.Id);
            article = await TestNotes.InFront<ArticlePage>();
            // 00000001 belongs to a seeded article, so saving with it is refused and the article
            // keeps 750100.
            Entry(article, "Código").Text = "00000001";
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(article, "Actualizar");
            await TestApp.Until(() => Dialogs.Alerts.Contains(("Código en uso", "Este código de artículo ya esta siendo usado.")));
            Assert.NotNull(ManagerDB.GetArticuloByCode("750100"));

            // The refused update leaves the page open, so the delete goes through from the same
            // page.
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(article, "Eliminar");
            await TestNotes.InFront<InventoryPage>();
            Assert.Null(ManagerDB.GetArticulo(saved.Id));
            await TestApp.Until(() => !inventory.FindByName<ListView>("Data").ItemsSource.Cast<Inventario>().Any(i => i.Id == saved.Id));
        }

        [Fact]
        public async Task GroupArticleGetsSubArticlesAndItemsAreAssociatedWithTheirUnits()
        {
            var categories = await OpenCategories();
            var cat = ManagerDB.GetCategorias().First();
            // A seeded article that is linked to the group later in the test.
            var demo2 = ManagerDB.GetArticuloByCode("00000002");

            Tap(categories, c => ((Categorias)c).Id == cat.Id);
            var inventory = await TestNotes.InFront<InventoryPage>();
            Activate(inventory.ToolbarItems[0]);
            var article = await TestNotes.InFront<ArticlePage>();
            Entry(article, "Código").Text = "900";
            Entry(article, "Descripción").Text = "Combo";
            // Choosing Grupo makes the sub-article and associated-item section appear once the
            // article is reopened.
            Picker(article, "Tipo de unidad").SelectedIndex = (int)TypeUnits.Grupo;
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(article, "Agregar");
            await TestNotes.InFront<InventoryPage>();
            var group = ManagerDB.GetArticuloByCode("900");

            Tap(inventory, i => ((Inventario)i).Id == group.Id);
            article = await TestNotes.InFront<ArticlePage>();
            Assert.True(article.FindByName<StackLayout>("ItemContent").IsVisible);
            TestApp.Press(article, "Sub artículos");
            var subs = await TestNotes.InFront<ArticlesSubPage>();
            Activate(subs.ToolbarItems[0]);
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is ArticleSubPage);
            var sub = PopupNavigation.Instance.PopupStack.Last();
            // The first entry is the description and the second is the price, as the assert below
            // reads them back.
            var entries = TestApp.Descendants(sub).OfType<Entry>().ToList();
            entries[0].Text = "Chico";
            entries[1].Text = "30";
            TestApp.Press(sub, "Agregar Artículo");
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            var child = Assert.Single(ManagerDB.GetSubitems(group.Id));
            Assert.Equal(("Chico", 30m), (child.Description, child.Price));
            // The list refreshes after the popup closes, hence the wait; until then ItemsSource
            // may still be null.
            await TestApp.Until(() => subs.FindByName<ListView>("Data").ItemsSource?.Cast<Inventario>().Any(i => i.Id == child.Id) == true);

            // Returns to the article page to open its associated items.
            await subs.Navigation.PopAsync();
            TestApp.Press(article, "Artículos asociados");
            var asociate = await TestNotes.InFront<ArticleAsociate>();
            TestApp.Press(asociate, "Agregar");
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is ItemAsociarPage);
            var search = PopupNavigation.Instance.PopupStack.Last();
            var bar = TestApp.Descendants(search).OfType<SearchBar>().Single();
            // The search is started through the search button once the text is set.
            bar.Text = "demo2";
            ((ISearchBarController)bar).OnSearchButtonPressed();
            // Tapping the found article links it to the group.
            Tap(search, i => ((Inventario)i).Id == demo2.Id);
            await TestApp.Until(() => ManagerDB.GetAsociadoItems(group.Id).Count == 1);

            Tap(asociate, a => ((ItemsAsociados)a).item_id == demo2.Id);
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is ItemAsociadoUnitsPage);
            var units = PopupNavigation.Instance.PopupStack.Last();
            // Two presses of + bring the linked units to 3, so a new link starts at one unit.
            TestApp.Press(units, "+");
            TestApp.Press(units, "+");
            TestApp.Press(units, "Cerrar");
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            var linked = Assert.Single(ManagerDB.GetAsociadoItems(group.Id));
            // The link keeps the article's description and the units set in the popup.
            Assert.Equal((demo2.Id, "Articulo demo2", 3m), (linked.item_id, linked.name, linked.units));
        }

        [Fact]
        public async Task InventoryIsPrintedByCategoryWithTheStockOfEachArticle()
        {
            var categories = await OpenCategories();
            // The virtual printer, as PrintersPage connects it.
            await DependencyService.Get<BT>().ConnectToDevice("02:00:00:00:00:01");
            // Output sent to the device goes to a file named after its address, with dashes in
            // place of colons.
            var ticket = Path.Combine(TestApp.Home, "Documents", "bluetooth", "02-00-00-00-00-01.bin");
            // Removed first so the wait below cannot pass on an earlier print.
            if (File.Exists(ticket))
                File.Delete(ticket);

            Activate(categories.ToolbarItems[1]);

            // The wait ends once the last expected article, in the second category, has been
            // written.
            await TestApp.Until(() => File.Exists(ticket) && Encoding.Latin1.GetString(File.ReadAllBytes(ticket)).Contains("Articulo demo7"));
            var text = Encoding.Latin1.GetString(File.ReadAllBytes(ticket));
            // Every header and stock line must be found; x50 and x35 are the stock counts printed
            // before each article name.
            var order = new[] { "Categoria #1", "x50 Articulo demo1", "x35 Articulo demo2", "Categoria #2", "x50 Articulo demo7" }.Select(t => text.IndexOf(t)).ToList();
            Assert.DoesNotContain(-1, order);
            // The sorted indexes equal the originals only when the lines appear in this order,
            // with each category followed by its own articles.
            Assert.Equal(order.OrderBy(i => i), order);
        }
    }
}
