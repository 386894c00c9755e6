/*
 * Phone home-menu view whose commands, bound against the view itself, open the app's main
 * sections. Sales, reports, inventory and configuration first push an AccessPage popup with a
 * required access level. The popup's CallBack handler navigates only when it receives a non-null
 * user. Clients and quotes navigate directly. Every handler does nothing while AccessPage.window
 * is non-null. Scanner_Return opens a sell page and tries to preset the client whose code was
 * scanned.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using POS_FORMS.Popups;
using Xamarin.Essentials;
using ZXing;
using POS_FORMS.Views.Phone;
using POS_FORMS.Views.Reports;
using Rg.Plugins.Popup.Services;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhoneMainMenu : ContentView
    {
        Command _ventaCommand;

        /// <summary>
        /// Created on first read and kept in the field, so every binding gets the same Command
        /// instance.
        /// </summary>
        public Command VentaCommand =>
            _ventaCommand ?? (_ventaCommand = new Command(async () => await onVenta()));

        Command _reportesCommand;

        public Command ReportesCommand =>
            _reportesCommand ?? (_reportesCommand = new Command(async () => await onReportes()));

        Command _inventarioCommand;

        public Command InventarioCommand =>
            _inventarioCommand ?? (_inventarioCommand = new Command(async () => await onInventario()));

        Command _clientesCommand;

        public Command ClientesCommand =>
            _clientesCommand ?? (_clientesCommand = new Command(async () => await onClientes()));

        Command _configCommand;

        public Command ConfigCommand =>
            _configCommand ?? (_configCommand = new Command(async () => await onConfig()));

        Command _cotizacionesCommand;

        public Command CotizacionesCommand =>
            _cotizacionesCommand ?? (_cotizacionesCommand = new Command(async () => await onCotizaciones()));

        public PhoneMainMenu()
        {
            InitializeComponent();

            // XAML bindings such as VentaCommand resolve against this view's own properties.
            BindingContext = this;
        }

        async Task onVenta()
        {
            // A non-null AccessPage.window makes the tap a no-op.
            if (AccessPage.window == null)
            {
                // Sales asks for UserAccess.Usuario. Reports, inventory and configuration ask for
                // UserAccess.Administrador.
                AccessPage accessPage = new AccessPage("Código de acceso", UserAccess.Usuario);
                accessPage.CallBack += onBackAcessVenta;

                await PopupNavigation.Instance.PushAsync(accessPage, true);
            }            
        }

        async void Scanner_Return(object sender, Result e)
        {
            var code = e.Text;

            // The lookup runs before navigation. A null result still opens the sell page, just
            // without a client.
            Clients client = ManagerDB.GetClientByCode(code);

            SellPage venta = new SellPage();
            await Navigation.PushAsync(venta);

            // The client is assigned only after about 1.1 s of waiting (100 ms plus 1000 ms). It
            // is assigned only if SellPagePhone.window is set by then; otherwise it is silently
            // not applied.
            await Task.Delay(100);
            Globals.Dialog.ShowLoading("Buscando cliente...");
            await Task.Delay(1000);

            if (client != null && SellPagePhone.window != null)
            {
                SellPagePhone.window.Client = client;
            }
            


            // The loading dialog is hidden whether or not a client was found.
            Globals.Dialog.HideLoading();

        }

        async void onBackAcessVenta(object sender, Users e)
        {
            // A null user means access was not granted, so nothing opens.
            if (e != null)
            {
                // The granted user is stored globally before navigating, so the next page can read
                // it.
                Globals.Employer = e;

                // With the restaurant setting on, sales start from the table view instead of the
                // sell page.
                if (Globals.Config.UserRestaurant)
                {
                    TablesView view = new TablesView();
                    await Navigation.PushAsync(view, true);
                }
                else
                {
                    SellPage venta = new SellPage();
                    await Navigation.PushAsync(venta, true);
                }                
            }
        }

        async Task onReportes()
        {
            if (AccessPage.window == null)
            {
                AccessPage accessPage = new AccessPage("Código de acceso", UserAccess.Administrador);
                accessPage.CallBack += onBackAcessReport;

                await PopupNavigation.Instance.PushAsync(accessPage, true);
            }            
        }

        async void onBackAcessReport(object sender, Users e)
        {
            // Only a granted user reaches the report calendar.
            if (e != null)
            {
                CalendarPage calendarPage = new CalendarPage();
                await Navigation.PushAsync(calendarPage, true);
            }
        }

        async Task onInventario()
        {
            if (AccessPage.window == null)
            {
                AccessPage accessPage = new AccessPage("Código de acceso", UserAccess.Administrador);
                accessPage.CallBack += onBackAcessInventario;

                await PopupNavigation.Instance.PushAsync(accessPage, true);
            }
        }

        async void onBackAcessInventario(object sender, Users e)
        {
            // Inventory opens at the category list once access is granted.
            if (e != null)
            {
                CategoriesPage categorys = new CategoriesPage();
                await Navigation.PushAsync(categorys, true);
            }
        }

        async Task onClientes()
        {
            // Clients need no access code, only the AccessPage.window guard.
            if (AccessPage.window == null)
            {
                var clientes = new ClientsPage();

                await Navigation.PushAsync(clientes);
            }
        }

        async Task onConfig()
        {
            if(AccessPage.window == null)
            {
                AccessPage accessPage = new AccessPage("Código de acceso", UserAccess.Administrador);
                accessPage.CallBack += onBackAcessConfig;

                await PopupNavigation.Instance.PushAsync(accessPage, true);
            }
        }

        async void onBackAcessConfig(object sender, Users e)
        {
            // Configuration opens only for a user returned by the administrator-level popup.
            if (e != null)
            {
                ConfigPage configPage = new ConfigPage();
                await Navigation.PushAsync(configPage, true);
            }
        }

        async Task onCotizaciones()
        {
            // Pending quotes also skip the access popup.
            if (AccessPage.window == null)
            {
                var pendientesPage = new PendientesPage();

                await Navigation.PushAsync(pendientesPage, true);

            }
        }
    }
}
