/*
 * Main menu view whose six lazily created commands open the app's sections. Sales, reports,
 * inventory and settings first push an access-code popup and navigate only from its callback, when
 * a non-null user comes back. Clients and quotes navigate directly. Each entry point does nothing
 * while a static window field is set, so repeated taps don't stack pages or popups.
 */
using System;
using System.Threading.Tasks;
using POS_FORMS.Views.Phone;
using POS_FORMS.Views.Reports;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DefaultMainMenu : ContentView
	{
		Command _ventaCommand;
		Command _reportesCommand;
		Command _inventarioCommand;
		Command _clientesCommand;
		Command _configCommand;
		Command _cotizacionesCommand;
		
		public DefaultMainMenu()
		{
			InitializeComponent();

			// XAML bindings resolve the command properties against this instance.
			BindingContext = this;
		}

		public Command VentaCommand
		{
			get
			{
				// Each command is built on first read and cached in its field, so later reads
				// return the same instance.
				return _ventaCommand ?? (_ventaCommand = new Command(async () =>
															 {
																 await onVenta();
															 }
													   ));
			}
		}

		public Command ReportesCommand
		{
			get
			{
				return _reportesCommand ?? (_reportesCommand = new Command(async () =>
															 {
																 await onReportes();
															 }
													   ));
			}
		}

		public Command InventarioCommand
		{
			get
			{
				return _inventarioCommand ?? (_inventarioCommand = new Command(async () =>
															 {
																 await onInventario();
															 }
													   ));
			}
		}

		public Command ClientesCommand
		{
			get
			{
				return _clientesCommand ?? (_clientesCommand = new Command(async () =>
															 {
				                                                 await onClientes();
															 }
													   ));
			}
		}

		public Command ConfigCommand
		{
			get
			{
				return _configCommand ?? (_configCommand = new Command(async () =>
															 {
																 await onConfig();
															 }
													   ));
			}
		}

		public Command CotizacionesCommand
		{
			get
			{
				return _cotizacionesCommand ?? (_cotizacionesCommand = new Command(async () =>
															 {
																 await onCotizaciones();
															 }
													   ));
			}
		}

		async Task onVenta()
		{

			// A non-null AccessPage.window blocks a second access popup from being pushed.
			if (Popups.AccessPage.window == null)
			{
				Popups.AccessPage accessPage = new Popups.AccessPage("Código de acceso", UserAccess.Usuario);
                // Navigation happens in the callback, not here; pushing the popup only starts the
                // access check.
                accessPage.CallBack += onBackAcessVenta;
				await PopupNavigation.Instance.PushAsync(accessPage);
			}
		}

        /// <summary>
        /// The client is looked up by the scanned text before the sale page is pushed. It is
        /// assigned only if found and if SellPagePhone.window is set; otherwise the page stays
        /// without a client.
        /// </summary>
        async void Scanner_Return(object sender, ZXing.Result e)
        {
            var code = e.Text;

            var client = ManagerDB.GetClientByCode(code);

			var page = new Views.SellPage();

			await Navigation.PushAsync(page);

			await Task.Delay(100);

            // The loading dialog appears after a 100 ms pause and hides a second later, whether or
            // not a client was found.
            Globals.Dialog.ShowLoading("Buscando cliente...");

            await Task.Delay(1000);

            if (client != null)
            {
                if (Views.Phone.SellPagePhone.window != null)
                {
                    Views.Phone.SellPagePhone.window.Client = client;
                }
            }

            Globals.Dialog.HideLoading();
        }

        async void onBackAcessVenta(object sender, Users e)
		{
			// A null user means no access was granted, so nothing opens.
			if (e != null)
			{
				// The user who passed the check is stored globally before the sale page opens.
				Globals.Employer = e;
				await Navigation.PushAsync(new SellPage());
			}
		}

		async Task onReportes()
		{
			if (Popups.AccessPage.window == null)
			{
				// Reports, inventory and settings require the Administrador level, while sales
				// accept Usuario.
				Popups.AccessPage accessPage = new Popups.AccessPage("Código de acceso", UserAccess.Administrador);
				accessPage.CallBack += onBackAcessReport;
				await PopupNavigation.Instance.PushAsync(accessPage);
			}
		}

		async void onBackAcessReport(object sender, Users e)
		{
			if (e != null)
			{
				await Navigation.PushAsync(new CalendarPage());
			}
		}

		async Task onInventario()
		{
			if (Popups.AccessPage.window == null)
			{
				Popups.AccessPage accessPage = new Popups.AccessPage("Código de acceso", UserAccess.Administrador);
				accessPage.CallBack += onBackAcessInventario;
				await PopupNavigation.Instance.PushAsync(accessPage);
			}
		}

		async void onBackAcessInventario(object sender, Users e)
		{
			if (e != null)
			{
				await Navigation.PushAsync(new CategoriesPage());
			}
		}

		async Task onClientes()
		{
			// Clients need no access code but still won't open while an access popup is tracked.
			if (Popups.AccessPage.window == null)
			{
				await Navigation.PushAsync(new ClientsPage());
			}
		}

		async Task onConfig()
		{
			if (Popups.AccessPage.window == null)
			{
				Popups.AccessPage accessPage = new Popups.AccessPage("Código de acceso", UserAccess.Administrador);
				accessPage.CallBack += onBackAcessConfig;
				await PopupNavigation.Instance.PushAsync(accessPage);
			}
		}

		async void onBackAcessConfig(object sender, Users e)
		{
			if (e != null)
			{
				await Navigation.PushAsync(new ConfigPage());
			}
		}

		async Task onCotizaciones()
		{
			// Quotes are guarded by their own page's window field, not by the access popup.
			if (PendientesPage.window == null)
			{
				await Navigation.PushAsync(new PendientesPage());
			}
		}
	}
}
