/*
 * Lets the user pick a Bluetooth printer and a paper width, connect to that printer, and store
 * both in the shared configuration. The constructor binds the device list to the platform's
 * collection in the BT service, and searchDevice refills it after onRequest asks for location
 * permission and the Bluetooth adapter is found switched on. Tapping an item connects through the
 * same BT service, then stores the device's id or address in Globals.Config.PrinterUUID, saves it
 * and prints a line through Printer. The static window property points at this page from
 * construction until it disappears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using POS_FORMS.Bluetooth;

using Permission = Plugin.Permissions.Abstractions.Permission;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;


using Plugin.BLE;

namespace POS_FORMS.Views.Config
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrintersPage : ContentPage, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Index into the paper-width picker: 1 when Printer80mm is set, otherwise 0; the
		/// constructor writes the field directly, before BindingContext is assigned, so no change
		/// notification is needed.
		/// </summary>
		private int printerIndexSelect;
		/// <summary>
		/// Stays false until OnAppearing, so onPrinterIndexSelect ignores picker changes raised
		/// before the page is shown, such as any caused by the binding applying the initial index.
		/// </summary>
		private bool isLoaded;

		/// <summary>
		/// Set in the constructor and in OnAppearing, and cleared in OnDisappearing, so it is null
		/// while the page is off screen.
		/// </summary>
		public static PrintersPage window
		{
			get;
			private set;
		}


		public int PrinterIndexSelect {
			get {
				return printerIndexSelect;
			}
			set {
				printerIndexSelect = value;
				OnPropertyChanged("PrinterIndexSelect");
			}
		}
		public PrintersPage()
		{
			InitializeComponent();
			isLoaded = false;
			window = this;


			// Same mapping that onPrinterIndexSelect applies in reverse: Printer80mm true gives
			// index 1, false gives 0.
			if (Globals.Config.Printer80mm)
			{
				printerIndexSelect = 1;
			}
			else {
				printerIndexSelect = 0;
			}


			if (Globals.Platform == PLATFORM.IOS)
			{
				Data.ItemsSource = DependencyService
					.Get<BT>()
					.IOS_Devices;
			} else {
				Data.ItemsSource = DependencyService
					.Get<BT>()
					.DROID_Devices;
			}
			// Assigned last, so bindings first read printerIndexSelect after it has been set.
			BindingContext = this; 
		}


		protected override void OnAppearing()
		{
			base.OnAppearing();
			isLoaded = true;
			// Reassigned because OnDisappearing clears it and the same page instance can appear
			// again.
			window = this;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			window = null;
		}

		private async void onScanDevices(object sender, EventArgs e)
		{
			await searchDevice();
		}

		private async void onBuyPrinters(object sender, EventArgs e)
		{
			await Xamarin.Essentials.Launcher.TryOpenAsync("http://printer-shop.example/tienda/");
		}
		async System.Threading.Tasks.Task searchDevice()
		{
			// The permission result is only logged; the scan goes ahead even when it is false.
			var result = await onRequest();
			System.Console.WriteLine("Request: "+ result.ToString());

			if (Globals.Platform == PLATFORM.IOS)
			{
				if (
					DependencyService.Get<BT>().IOS_CrossBluetooth().State == Plugin.BLE.Abstractions.Contracts.BluetoothState.Off
					) {
					
					
					await DisplayAlert("Atención","Las funciones de bluetooth están deshabilitadas en tu dispositivo, habilitalas para usar esta función.","Aceptar");
					return;

				} else {

					Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Buscando Dispositivos...");
					// The short delay gives the loading dialog a chance to show before the device
					// search starts.
					await System.Threading.Tasks.Task.Delay(50);

					await DependencyService.Get<BT>().GetDevices();
					Acr.UserDialogs.UserDialogs.Instance.HideLoading();
				}
				
				
			}

			if (Globals.Platform == PLATFORM.DROID)
			{
				// The Bluetooth object is disposed when the using block ends, after the scan has
				// finished.
				using (Plugin.Bluetooth.Abstractions.IBluetooth bluetooth = DependencyService.Get<BT>().DROID_CrossBluetooth())
				{
					if (!bluetooth.IsTurnedOn)
					{
						await DisplayAlert("Atención", "Las funciones de bluetooth están deshabilitadas en tu dispositivo, habilitalas para usar esta función.", "Aceptar");
						return;

					}
					else {
						Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Buscando Dispositivos...");
						await System.Threading.Tasks.Task.Delay(50);
						await DependencyService.Get<BT>().GetDevices();

						Acr.UserDialogs.UserDialogs.Instance.HideLoading();
					}

				}
			}
		}

		async System.Threading.Tasks.Task<bool> onRequest() {
			try
			{
				var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
				if (status != PermissionStatus.Granted)
				{
					if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
					{
						await DisplayAlert("Localización necesaria", "Esta app requiere de permisos de localización para continuar...", "OK");
					}

					// Asked for only when not already granted; if the result has no Location
					// entry, status keeps its earlier value and the method returns false.
					var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });


					if (results.ContainsKey(Permission.Location))
						status = results[Permission.Location];
				}

				if (status == PermissionStatus.Granted)
				{
					return true;
				}
				else
				{
					return false;
				}
			} catch (System.Exception) {
				return false;
			}
		}

		async void onItemCommand(object sender, ItemTappedEventArgs e)
		{
			// Cancel returns before any connection attempt or loading dialog.
			var answer = await DisplayAlert("'Nimbo POS' quiere usar Bluetooth", "Esto permitirá que tu dispositivo encuentre impresoras Bluetooth cercanas y pueda conectarse.", "Aceptar", "Cancelar");

			if (!answer)
			{
				return;
			}

			try
			{
				Globals.Dialog.ShowLoading("Conectando");
				if (Globals.Platform == PLATFORM.IOS) {
					// A tapped item of another type casts to null, and the handler hides the
					// loading dialog and returns.
					DependencyService.Get<BT>().IOS_device = e.Item as Plugin.BLE.Abstractions.Contracts.IDevice;
                    
					if (DependencyService.Get<BT>().IOS_device == null)
					{
						Globals.Dialog.HideLoading();
						return;
					}

					if (DependencyService.Get<BT>().IOS_device.State != Plugin.BLE.Abstractions.DeviceState.Connected)
					{

						await DependencyService.Get<BT>().ConnectToDevice(String.Empty);
						await DependencyService.Get<BT>().ReadDevice();
					}

					// Checked again after connecting, because ConnectToDevice can return without
					// an established connection.
					if (DependencyService.Get<BT>().IOS_device.State != Plugin.BLE.Abstractions.DeviceState.Connected)
					{
						Globals.Dialog.HideLoading();
						await DisplayAlert("Error", "No fue posible conectarse.", "Ok");
						return;
					}
				} else {
					DependencyService.Get<BT>().DROID_device = e.Item as Plugin.Bluetooth.Abstractions.IBluetoothDevice;
					if (DependencyService.Get<BT>().DROID_device == null)
					{
						Globals.Dialog.HideLoading();
						return;
					}

					// An Android device that is already connected returns here, so its address is
					// not saved and nothing is printed; on iOS a connected device goes on to be
					// saved.
					if (DependencyService.Get<BT>().DROID_device.IsConnected)
					{
						Globals.Dialog.HideLoading();
						return;
					}

					if (!DependencyService.Get<BT>().DROID_device.IsConnected)
					{
						

						await DependencyService.Get<BT>().DROID_device.Connect();
					}

					if (!DependencyService.Get<BT>().DROID_device.IsConnected)
					{
						Globals.Dialog.HideLoading();
						await DisplayAlert("Error", "No fue posible conectarse.", "Ok");
						return;
					}
				}
			}
			catch
			{
				Globals.Dialog.HideLoading();
				await DisplayAlert("Error", "No fue posible conectar con el dispositivo.", "Ok");
				return;
			}

			// Reached only once the device is connected: its identifier is saved and a test line
			// printed.
			try
			{
				Globals.Dialog.HideLoading();

				if (Globals.Platform == PLATFORM.IOS)
				{
					// iOS stores the device Id as a string, Android the device Address.
					Globals.Config.PrinterUUID = DependencyService.Get<BT>().IOS_device.Id.ToString();
				}
				else {
					Globals.Config.PrinterUUID = DependencyService.Get<BT>().DROID_device.Address;
				}

				saveConfig();

				// Runs after the configuration is saved, so if printing throws, the new
				// PrinterUUID stays stored although the error alert is shown.
				await Printer.NewLine();


			}
			catch {
				
				Globals.Dialog.HideLoading();
				await DisplayAlert("Error", "No fue posible configurar la impresora.", "Ok");
			}
            
        }

		private void onPrinterIndexSelect(object sender, System.EventArgs e)
		{
			if (!isLoaded) { return; }


			Picker picker = sender as Picker;
			if (picker != null)
			{
				// Any index other than 0 sets Printer80mm, including -1 when nothing is selected.
				printerIndexSelect = picker.SelectedIndex;

				if (printerIndexSelect == 0)
				{
					Globals.Config.Printer80mm = false;
				} else {
					Globals.Config.Printer80mm = true;
				}

				ManagerDB.ConfigSave(Globals.Config);


			}

		}

        public void saveConfig()
        {
            // ConfigSave returns a bool; only a true result is logged, and nothing else happens on
            // false.
            if (ManagerDB.ConfigSave(Globals.Config)){
                
                Console.WriteLine("Printer: Config Save!!!");

            }
        }

    }
}
