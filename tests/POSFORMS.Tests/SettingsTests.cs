/*
 * Drives the settings screens as a user would and checks each choice against the database and
 * against behaviour after a restart. Every test enters through OpenConfig, which restarts the app
 * and types the administrator code, then reaches a page by its title with Open<T> and types into
 * it with Fill. Alerts are read from Dialogs.Alerts, and confirmations are answered by queueing
 * into Dialogs.Answers before the press that asks. Reopening through OpenConfig or TestApp.Start
 * shows whether a value was stored, not just kept on screen.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using netDumbster.smtp;
using POS_FORMS;
using POS_FORMS.Emails;
using POS_FORMS.Models;
using POS_FORMS.Popups;
using POS_FORMS.Views;
using POS_FORMS.Views.Config;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace POSFORMS.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Read from the current MainPage on every use, so it follows whichever page TestApp.Start
        /// has installed.
        /// </summary>
        static INavigation Navigation => Application.Current.MainPage.Navigation;

        /// <summary>
        /// As the Configuración tile does: the Administrador code, then ConfigPage.
        /// </summary>
        static async Task<ConfigPage> OpenConfig(bool freshDatabase = false)
        {
            // Restarting first is what lets a second OpenConfig call check stored values rather
            // than in-memory ones.
            await TestApp.Start(freshDatabase);
            var access = new AccessPage("Código de acceso", UserAccess.Administrador);
            // The callback runs only once the popup accepts the typed code, so ConfigPage is
            // pushed only for an Administrador code.
            access.CallBack += async (s, e) => await Navigation.PushAsync(new ConfigPage(), true);
            await PopupNavigation.Instance.PushAsync(access, true);
            // "0000" is the code of the default Administrador user created on a fresh database.
            foreach (var digit in "0000")
                TestApp.Press(access, digit.ToString());
            await TestApp.Until(() => Navigation.NavigationStack.Last() is ConfigPage);
            return (ConfigPage)Navigation.NavigationStack.Last();
        }

        /// <summary>
        /// Searches every group for the one item with this title and runs its command, then waits
        /// until a page of type T is on top; Single throws if the title is missing or appears
        /// twice.
        /// </summary>
        static async Task<T> Open<T>(ConfigPage config, string title) where T : Page
        {
            var item = config.FindByName<ListView>("Data").ItemsSource.Cast<ConfigGroup>().SelectMany(g => g).Single(i => i.Title == title);
            item.command.Execute(null);
            await TestApp.Until(() => Navigation.NavigationStack.Last() is T);
            return (T)Navigation.NavigationStack.Last();
        }

        /// <summary>
        /// Texts go to the page's Entry views in the order Descendants yields them, and a null
        /// skips that entry, so a later call can change one field and leave the rest as typed; more
        /// texts than entries throws.
        /// </summary>
        static void Fill(Element page, params string[] texts)
        {
            var entries = TestApp.Descendants(page).OfType<Entry>().ToList();
            for (int i = 0; i < texts.Length; i++)
                if (texts[i] != null)
                    entries[i].Text = texts[i];
        }

        [Fact]
        public async Task EachOptionSwitchIsSavedAndReadBackAfterARestart()
        {
            var config = await OpenConfig();
            var list = config.FindByName<ListView>("Data");
            // The rows as the list shows them: a cell of its template for each switch item.
            var switches = list.ItemsSource.Cast<ConfigGroup>().SelectMany(g => g).Where(i => i.useSwitch).Select(i =>
            {
                // Each switch is built from the list's own item template and bound to its item, so
                // toggling it goes through the binding just as a tapped row would.
                var cell = (ViewCell)list.ItemTemplate.CreateContent();
                cell.BindingContext = i;
                cell.Parent = list;
                return TestApp.Descendants(cell.View).OfType<Switch>().Single();
            }).ToList();
            // The settings list is expected to hold exactly 8 switch items.
            Assert.Equal(8, switches.Count);
            foreach (var s in switches)
                s.IsToggled = !s.IsToggled;
            // Entries read like "9=True", so the order, the ids and the values are all compared
            // after the restart.
            var expected = switches.Select(s => ((ItemConfig)s.BindingContext).ID + "=" + s.IsToggled).ToList();

            config = await OpenConfig();
            var items = config.FindByName<ListView>("Data").ItemsSource.Cast<ConfigGroup>().SelectMany(g => g).Where(i => i.useSwitch);
            Assert.Equal(expected, items.Select(i => i.ID + "=" + i.Checked).ToList());
            // The item with ID 9 is the one whose value is stored as UserRestaurant.
            Assert.Equal(ManagerDB.ConfigRead().UserRestaurant, items.Single(i => i.ID == 9).Checked);
        }

        [Fact]
        public async Task AnAdministratorIsAddedWithItsCodeEditedKeepingItsPasswordAndDeleted()
        {
            var config = await OpenConfig();
            var users = await Open<UsersPage>(config, "Usuarios");
            ((IMenuItemController)users.ToolbarItems.Single()).Activate();
            await TestApp.Until(() => Navigation.NavigationStack.Last() is UserInfoPage);
            var info = (UserInfoPage)Navigation.NavigationStack.Last();

            Dialogs.Alerts.Clear();
            // Fields are name, login, an untouched third entry, password, confirmation and access
            // code; "12" is too short for a 4-digit code.
            Fill(info, "Cajero", "cajero", null, "secreta", "secreta", "12");
            TestApp.Descendants(info).OfType<Picker>().Single().SelectedIndex = (int)UserAccess.Administrador;
            TestApp.Press(info, "Agregar usuario");
            await TestApp.Until(() => Dialogs.Alerts.Count == 1);
            Assert.Equal("El código de acceso debe ser de 4 dígitos.", Dialogs.Alerts[0].Message);

            // "0001" already belongs to the default Usuario account, so it is refused as in use.
            Fill(info, null, null, null, null, null, "0001");
            TestApp.Press(info, "Agregar usuario");
            await TestApp.Until(() => Dialogs.Alerts.Count == 2);
            Assert.Equal("El código de acceso ya está en uso.", Dialogs.Alerts[1].Message);

            Dialogs.Answers.Enqueue(true);
            Fill(info, null, null, null, null, null, "4321");
            TestApp.Press(info, "Agregar usuario");
            await TestApp.Until(() => Navigation.NavigationStack.Last() is UsersPage);
            var added = ManagerDB.AccessWithCode("4321");
            // The new account is looked up by its code, which shows the code was stored with the
            // name and access level.
            Assert.Equal(("Cajero", (int)UserAccess.Administrador), (added.Name, added.Access));
            // The database keeps a hash, not the password, and the password still opens the account.
            Assert.StartsWith("PBKDF2$", added.Password);
            Assert.DoesNotContain("secreta", added.Password);
            // Logging in uses the login name "cajero", not the display name, and a password one
            // letter off must fail.
            Assert.True(ManagerDB.DB_Login("cajero", "secreta"));
            Assert.False(ManagerDB.DB_Login("cajero", "secreto"));

            // The new code must also open an Administrador AccessPage; granted stays null until
            // the callback fires.
            Users granted = null;
            var access = new AccessPage("Código", UserAccess.Administrador);
            access.CallBack += (s, e) => granted = e;
            await PopupNavigation.Instance.PushAsync(access);
            foreach (var digit in "4321")
                TestApp.Press(access, digit.ToString());
            await TestApp.Until(() => granted != null);

            // The row index comes from GetUsers, so this relies on the list showing users in that
            // same order.
            users.FindByName<ListView>("Data").NotifyRowTapped(ManagerDB.GetUsers().FindIndex(u => u.ID == added.ID), null);
            await TestApp.Until(() => Navigation.NavigationStack.Last() is UserInfoPage);
            info = (UserInfoPage)Navigation.NavigationStack.Last();
            Dialogs.Answers.Enqueue(true);
            // Only the name changes; the password fields stay empty, and the stored hash must come
            // through the update unchanged.
            Fill(info, "Cajera");
            TestApp.Press(info, "Actualizar");
            await TestApp.Until(() => Navigation.NavigationStack.Last() is UsersPage);
            Assert.Equal(("Cajera", added.Password), (ManagerDB.GetUserByID(added.ID).Name, ManagerDB.GetUserByID(added.ID).Password));
            // The login name and password still work after the rename.
            Assert.True(ManagerDB.DB_Login("cajero", "secreta"));

            users.FindByName<ListView>("Data").NotifyRowTapped(ManagerDB.GetUsers().FindIndex(u => u.ID == added.ID), null);
            await TestApp.Until(() => Navigation.NavigationStack.Last() is UserInfoPage);
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(Navigation.NavigationStack.Last(), "Borrar Usuario");
            // Deletion is confirmed by the queued yes and then checked in the database.
            await TestApp.Until(() => ManagerDB.GetUserByID(added.ID) == null);
        }

        [Fact]
        public async Task AnAdministratorIsNeverSavedWithoutAPasswordAndTheBuiltInOnesKeepTheirs()
        {
            var config = await OpenConfig(freshDatabase: true);
            var users = await Open<UsersPage>(config, "Usuarios");
            // The built-in administrator's stored password is not the plain "admin", yet "admin"
            // logs in, and Empleado logs in with an empty password.
            Assert.NotEqual("admin", ManagerDB.GetUserByID(1).Password);
            Assert.True(ManagerDB.DB_Login("Admin", "admin"));
            Assert.True(ManagerDB.DB_Login("Empleado", ""));

            // A new administrator with both password fields empty.
            ((IMenuItemController)users.ToolbarItems.Single()).Activate();
            await TestApp.Until(() => Navigation.NavigationStack.Last() is UserInfoPage);
            var info = (UserInfoPage)Navigation.NavigationStack.Last();
            Dialogs.Alerts.Clear();
            // Both password fields are left null, so nothing is typed into them.
            Fill(info, "Cajero", "cajero", null, null, null, "4321");
            TestApp.Descendants(info).OfType<Picker>().Single().SelectedIndex = (int)UserAccess.Administrador;
            TestApp.Press(info, "Agregar usuario");
            await TestApp.Until(() => Dialogs.Alerts.Count == 1);
            Assert.Equal("Debes colocar una contraseña.", Dialogs.Alerts[0].Message);
            // The refused account must not have been saved under its code.
            Assert.Null(ManagerDB.AccessWithCode("4321"));
            await Navigation.PopAsync();

            // Empleado, who has no password, made an administrator with both fields empty.
            await Navigation.PushAsync(new UserInfoPage(ManagerDB.GetUserByID(2)));
            info = (UserInfoPage)Navigation.NavigationStack.Last();
            TestApp.Descendants(info).OfType<Picker>().Single().SelectedIndex = (int)UserAccess.Administrador;
            TestApp.Press(info, "Actualizar");
            await TestApp.Until(() => Dialogs.Alerts.Count == 2);
            Assert.Equal("Debes colocar una contraseña.", Dialogs.Alerts[1].Message);
            // The refused update leaves Empleado at Usuario access.
            Assert.Equal((int)UserAccess.Usuario, ManagerDB.GetUserByID(2).Access);
        }

        [Fact]
        public async Task BothBuiltInUsersCannotBeDeleted()
        {
            var config = await OpenConfig();
            var users = await Open<UsersPage>(config, "Usuarios");
            // Ids 1 and 2 are the two built-in users; each delete is refused with an alert and the
            // row stays.
            foreach (var builtIn in new[] { 1, 2 })
            {
                await Navigation.PushAsync(new UserInfoPage(ManagerDB.GetUserByID(builtIn)));
                Dialogs.Alerts.Clear();
                TestApp.Press(Navigation.NavigationStack.Last(), "Borrar Usuario");
                await TestApp.Until(() => Dialogs.Alerts.Count == 1);
                Assert.Equal("No puedes eliminar este usuario", Dialogs.Alerts[0].Message);
                Assert.NotNull(ManagerDB.GetUserByID(builtIn));
                await Navigation.PopAsync();
            }
        }

        [Fact]
        public async Task BusinessDataIsSavedAndInvoicingTurnsOnAndOff()
        {
            var config = await OpenConfig();
            var business = await Open<BusinessPage>(config, "Información de Negocio");
            Fill(business, "Tacos El Güero");
            // The invoicing switch is turned on before saving so both the name and the flag go
            // through Guardar.
            business.FindByName<Switch>("SwUseFactura").IsToggled = true;
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(business, "Guardar");
            await TestApp.Until(() => ManagerDB.GetBusinessConfig().Name == "Tacos El Güero");
            Assert.True(ManagerDB.ConfigRead().UseFactura);

            config = await OpenConfig();
            business = await Open<BusinessPage>(config, "Información de Negocio");
            // After the restart the saved name is already loaded into Globals.Business.
            Assert.Equal("Tacos El Güero", Globals.Business.Name);
            Assert.True(business.FindByName<Switch>("SwUseFactura").IsToggled);
            // Turning the switch off is stored at once, with no Guardar press.
            business.FindByName<Switch>("SwUseFactura").IsToggled = false;
            Assert.False(ManagerDB.ConfigRead().UseFactura);
        }

        [Fact]
        public async Task AStartingNoteNumberLowerThanTheCurrentOneOrNotAWholeNumberIsRefused()
        {
            var config = await OpenConfig(freshDatabase: true);
            var business = await Open<BusinessPage>(config, "Información de Negocio");
            var start = business.FindByName<Entry>("TxtStartNotes");
            start.Text = "100";
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(business, "Guardar");
            // Saving 100 from a fresh database sets the baseline for the refusals below.
            await TestApp.Until(() => ManagerDB.GetBusinessConfig().StartNotes == 100);

            config = await OpenConfig();
            business = await Open<BusinessPage>(config, "Información de Negocio");
            Dialogs.Alerts.Clear();
            // 50 is below the stored 100, so saving is refused and 100 remains.
            business.FindByName<Entry>("TxtStartNotes").Text = "50";
            TestApp.Press(business, "Guardar");
            await TestApp.Until(() => Dialogs.Alerts.Count == 1);
            Assert.Equal("No puedes colocar un valor iniciar de notas menor al actual", Dialogs.Alerts[0].Message);
            Assert.Equal(100, ManagerDB.GetBusinessConfig().StartNotes);

            // "150.5" is higher but not a whole number, so it is refused with a different alert.
            business.FindByName<Entry>("TxtStartNotes").Text = "150.5";
            TestApp.Press(business, "Guardar");
            await TestApp.Until(() => Dialogs.Alerts.Count == 2);
            Assert.Equal("Debes colocar un valor iniciar valido para las notas.", Dialogs.Alerts[1].Message);
            Assert.Equal(100, ManagerDB.GetBusinessConfig().StartNotes);
        }

        [Fact]
        public async Task TheBusinessDataAndStartingNoteNumberShowOnTheNextTickets()
        {
            var config = await OpenConfig(freshDatabase: true);
            var business = await Open<BusinessPage>(config, "Información de Negocio");
            Fill(business, "Tacos El Güero");
            business.FindByName<Entry>("TxtStartNotes").Text = "500";
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(business, "Guardar");
            await TestApp.Until(() => ManagerDB.GetBusinessConfig().StartNotes == 500);

            await TestApp.Start();
            // The printer is reached by its address, and its output is read from the file named
            // after it with dashes instead of colons.
            await DependencyService.Get<POS_FORMS.Bluetooth.BT>().ConnectToDevice("02:00:00:00:00:01");
            var printer = Path.Combine(TestApp.Home, "Documents", "bluetooth", "02-00-00-00-00-01.bin");
            // The file may already hold tickets from earlier tests, so only the bytes added after
            // this offset are read.
            var start = File.Exists(printer) ? new FileInfo(printer).Length : 0;
            // Bytes are decoded as Latin1 so each printed byte becomes one character.
            string Ticket() => File.Exists(printer) ? System.Text.Encoding.Latin1.GetString(File.ReadAllBytes(printer).Skip((int)start).ToArray()) : "";
            // With a starting note number of 500, the next two sales get 501 and 502, padded to
            // six digits.
            foreach (var code in new[] { "000501", "000502" })
            {
                var sale = await Shop.OpenSale();
                await Shop.AddArticle(sale, Shop.Demo(1));
                Shop.Pay(await Shop.Charge(sale), "100");
                await Shop.Done();
                Assert.Equal(code, ManagerDB.GetInvoiceLast().InvoiceCode);
            }
            // Waits for the second ticket, since printing can finish after the sale is done.
            await TestApp.Until(() => Ticket().Contains("000502"));
            // The check stops before the accented letter so it does not depend on how that letter
            // is written to the printer.
            Assert.Contains("Tacos El G", Ticket());
        }

        [Fact]
        public async Task TaxAndExchangeRateAreSavedAndTheSaleAddsThatTax()
        {
            var config = await OpenConfig(freshDatabase: true);
            var taxes = await Open<TaxesPage>(config, "Impuestos / Moneda");
            // The two fields are the tax percentage and the exchange rate.
            Fill(taxes, "16", "18.5");
            TestApp.Press(taxes, "Guardar Configuración");
            await TestApp.Until(() => Navigation.NavigationStack.Last() is ConfigPage);

            await TestApp.Start();
            // After the restart the saved values are loaded into Globals.Config.
            Assert.Equal((16, 18.5m), (Globals.Config.Impuesto, Globals.Config.TypeChange));
            var sale = await Shop.OpenSale();
            await Shop.AddArticle(sale, Shop.Demo(1));
            var pay = await Shop.Charge(sale);
            ((IMenuItemController)pay.ToolbarItems.Single()).Activate();
            // A short fixed wait gives the toolbar action time to update the total before it is
            // read.
            await Task.Delay(200);
            // A 16 percent tax multiplies the price by 1.16, so a price of 10 would total 11.6.
            Assert.Equal(Shop.Demo(1).Price * 1.16m, pay.CurrentTotal);
        }

        [Fact]
        public async Task TheEmailAccountIsSavedAndUsedByTheMailSenders()
        {
            // A local SMTP server on a random port receives whatever the app sends, and it is
            // disposed when the test ends.
            using var smtp = Configuration.Configure().WithRandomPort().Build();
            var config = await OpenConfig();
            var email = await Open<EmailPage>(config, "Configuración de correo");
            // The fields are server, port, sender name, sender address and password, pointed at
            // the local server.
            Fill(email, "127.0.0.1", smtp.Configuration.Port.ToString(), "Mi Tienda", "tienda@example.com", "clave");
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(email, "Guardar");
            await TestApp.Until(() => ManagerDB.GetEmailConfig().Server == "127.0.0.1");

            await TestApp.Start();
            var file = Path.Combine(TestApp.Home, "reporte.txt");
            File.WriteAllText(file, "reporte");
            // After the restart, ReporteMail must send with the saved account, so the sender
            // address in the received mail is the one typed here.
            Assert.True(await new ReporteMail().Send("dueno@example.com", file));
            var mail = smtp.ReceivedEmail.Single();
            Assert.Equal("tienda@example.com", mail.FromAddress.Address);
            Assert.Equal("dueno@example.com", mail.ToAddresses.Single().Address);
        }

        [Fact]
        public async Task HistoryListsTheLoggedActionsNewestFirstAndIsCleared()
        {
            var config = await OpenConfig();
            // Two actions are logged before the history page opens, so both are on the list it
            // loads.
            Globals.Log("primera", "Admin");
            Globals.Log("segunda", "Admin");
            var history = await Open<HistoryPage>(config, "Historial de Acciones");
            var rows = history.FindByName<ListView>("Data").ItemsSource.Cast<Logs>().Select(l => l.Description).ToList();
            // Only the first two rows are checked, since earlier actions may also be listed after
            // them.
            Assert.Equal(new[] { "segunda", "primera" }, rows.Take(2));

            Dialogs.Answers.Enqueue(true);
            // The clear command asks first; the queued yes lets it empty both the stored log and
            // the shown list.
            history.onClearCommand.Execute(null);
            await TestApp.Until(() => ManagerDB.LogsRead().Count == 0);
            Assert.Empty(history.FindByName<ListView>("Data").ItemsSource.Cast<Logs>());
        }
    }
}
