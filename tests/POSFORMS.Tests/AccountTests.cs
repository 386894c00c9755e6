/*
 * Exercises sign-in, registration and premium checks against an account server that runs
 * in-process for the whole test class. Each test points Settings.Address at that server and clears
 * the recorded alerts. When a test needs an account, it registers a fresh one through
 * Service.Register. It then starts the app signed out and fills the sign-in page's Entry fields in
 * order. The assertions read the front page, the popup stack, the stored Settings and Globals, and
 * the alerts captured by Dialogs.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using POS_FORMS;
using POS_FORMS.API;
using POS_FORMS.Helpers;
using POS_FORMS.Popups;
using POS_FORMS.Views;
using POS_FORMS.Views.Config;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace POSFORMS.Tests
{
    /// <summary>
    /// The account server stand-in, started in this process on 127.0.0.1 for the account tests.
    /// </summary>
    public class AccountServerFixture : IDisposable
    {
        /// <summary>
        /// Start runs when the fixture is built, and its returned address is kept for every test in
        /// the class; Dispose stops the same server.
        /// </summary>
        public string Address { get; } = AccountServer.Server.Start();

        public void Dispose()
        {
            AccountServer.Server.Stop();
        }
    }

    public class AccountTests : IClassFixture<AccountServerFixture>
    {
        /// <summary>
        /// Every account these tests register shares this password, so SignIn can type it without
        /// being told.
        /// </summary>
        const string Password = "clave123";
        static int accounts;

        public AccountTests(AccountServerFixture server)
        {
            // xUnit builds a new instance for each test, so this reset runs before every test and
            // earlier alerts never shift the indexes asserted below.
            Settings.Address = server.Address;
            Dialogs.Alerts.Clear();
        }

        static async Task<string> NewAccount()
        {
            // The prefix increment runs before the concatenation, so the first account is numbered
            // 1.
            var account = "cuenta" + ++accounts + "@tienda.mx";
            Assert.True((await new Service().Register(account, Password, "Ana", "5512345678", "Tienda Ana")).status);
            return account;
        }

        static void Type(Element root, params string[] texts)
        {
            // Entries are filled in the order Descendants yields them, so texts must follow the
            // page's field order. Surplus entries are left untouched, and passing more texts than
            // there are entries throws.
            var entries = TestApp.Descendants(root).OfType<Entry>().ToList();
            for (int i = 0; i < texts.Length; i++)
                entries[i].Text = texts[i];
        }

        /// <summary>
        /// A start with nobody signed in: the loader hands over to the sign-in page.
        /// </summary>
        static async Task<ServiceLoginPage> StartSignedOut()
        {
            // Cleared before Start so the loader finds no stored sign-in and routes to
            // ServiceLoginPage.
            Settings.isLogin = false;
            await TestApp.Start();
            await TestApp.Until(() => TestApp.Front is ServiceLoginPage);
            return (ServiceLoginPage)TestApp.Front;
        }

        static async Task SignIn(string account)
        {
            var login = await StartSignedOut();
            Type(login, account, Password);
            TestApp.Press(login, "Iniciar Sesión");
            await TestApp.Until(() => TestApp.Front is MainPage);
        }

        [Fact]
        public async Task FirstStartShowsTheSignInPageAndRegisteringSignsInAndGoesOn()
        {
            var login = await StartSignedOut();

            TestApp.Press(login, "Registrarme");
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is RegisterPage);
            var register = PopupNavigation.Instance.PopupStack.Last();
            Type(register, "nueva@tienda.mx", Password, "Ana", "5512345678", "Tienda Ana");
            TestApp.Descendants(register).OfType<CheckBox>().Single().IsChecked = true;
            TestApp.Press(register, "Registrarme");

            await TestApp.Until(() => TestApp.Front is MainPage);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.True(Settings.isLogin);
            Assert.Equal("nueva@tienda.mx", Settings.Account);
            Assert.NotEmpty(Settings.Token);
            Assert.Equal("nueva@tienda.mx", Globals.Info_Email);
            Assert.NotNull(Globals.User);
            Assert.False(Globals.FullAccess);
        }

        [Fact]
        public async Task SignInTakesTheRightPasswordAndRefusesAWrongOneOrAnEmptyField()
        {
            var account = await NewAccount();
            var login = await StartSignedOut();

            // An empty password is refused by the page itself and gives the first alert.
            Type(login, account, "");
            TestApp.Press(login, "Iniciar Sesión");
            await TestApp.Until(() => Dialogs.Alerts.Count == 1);
            Assert.Equal(("Inicio de sesión", "Debes colocar tu correo y tu contraseña."), Dialogs.Alerts[0]);

            Type(login, account, "otra");
            TestApp.Press(login, "Iniciar Sesión");
            await TestApp.Until(() => Dialogs.Alerts.Count == 2);
            Assert.Equal(("Inicio de sesión", "Correo o contraseña incorrectos."), Dialogs.Alerts[1]);
            Assert.Same(login, TestApp.Front);
            Assert.False(Settings.isLogin);

            Type(login, account, Password);
            TestApp.Press(login, "Iniciar Sesión");
            await TestApp.Until(() => TestApp.Front is MainPage);
            Assert.True(Settings.isLogin);
            Assert.Equal(account, Settings.Account);
        }

        [Fact]
        public async Task NextStartUsesTheStoredSignIn()
        {
            var account = await NewAccount();
            await SignIn(account);
            // Wiped so the asserts below can only pass if the restart reloads these values from
            // the stored sign-in.
            Globals.Info_Email = null;
            Globals.User = null;

            await TestApp.Start();

            Assert.IsType<MainPage>(TestApp.Front);
            Assert.Equal(account, Globals.Info_Email);
            Assert.NotNull(Globals.User);
        }

        [Fact]
        public async Task CloudBackupAndRestoreAreRefusedToAnAccountWithoutPremium()
        {
            var account = await NewAccount();
            await SignIn(account);
            var backupDate = Globals.Config.BackupDate;
            var cloud = new CloudPage();
            await TestApp.Front.Navigation.PushAsync(cloud);

            // The server never answers premium: the page refuses its buttons.
            await TestApp.Until(() => Dialogs.Alerts.Count == 1);
            Assert.Equal("Denegado", Dialogs.Alerts[0].Title);
            Assert.False(cloud.FindByName<Button>("TxtRespaldar").IsEnabled);
            Assert.False(cloud.FindByName<Button>("TxtRestaurar").IsEnabled);

            // Queued so that, if either press reached a confirmation, it would go ahead; the
            // single alert and the unchanged BackupDate then show that neither press did anything.
            Dialogs.Answers.Enqueue(true);
            Dialogs.Answers.Enqueue(true);
            TestApp.Press(cloud, "Respaldar");
            TestApp.Press(cloud, "Restaurar");
            await Task.Delay(300);

            Assert.Single(Dialogs.Alerts);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Equal(backupDate, Globals.Config.BackupDate);
            Assert.Same(cloud, TestApp.Front);
        }

        [Fact]
        public async Task RestoringThePurchaseAsksTheServerAndTheAppStaysInTrialMode()
        {
            var account = await NewAccount();
            await SignIn(account);
            // An empty licence file exists before the restore, so its removal is what the wait
            // below detects.
            File.WriteAllText(Preferences.LicenceFile, "");
            var store = new StorePage();
            await TestApp.Front.Navigation.PushAsync(store);
            Assert.True(store.FindByName<Grid>("gridDroid").IsVisible);

            ((IButtonController)store.FindByName<Button>("BtnDROIDRestore")).SendClicked();

            // A verified account loses its old licence file; premium refused, nothing replaces it.
            await TestApp.Until(() => !File.Exists(Preferences.LicenceFile));
            Assert.False(Globals.Dialog.IsLoading);
            Assert.Empty(Dialogs.Alerts);
            Assert.False(Globals.FullAccess);
            Assert.Equal("Comprar", store.FindByName<Button>("BtnBuyDroid").Text);
            Assert.True(store.FindByName<Button>("BtnBuyDroid").IsEnabled);
        }
    }
}
