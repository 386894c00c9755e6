/*
 * Hosts the phone sell layout and exposes bindable commands for barcode scanning, item search,
 * parking and restoring pending sales, and leaving the sale. Each command is created on first
 * access and cached, and the page binds to itself so the XAML reaches them. The static window
 * property holds the most recently constructed instance. Pending-sale and clear operations work on
 * the static window of either SellPagePhone or SellPageDefault, chosen by Globals.isPhone() or by
 * Device.RuntimePlatform. Popups and the scanner report back through event callbacks that put
 * their result into the active cart or client.
 */
using POS_FORMS.Models;
using POS_FORMS.Popups;
using POS_FORMS.Views.Default;
using POS_FORMS.Views.Phone;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SellPage : ContentPage, INotifyPropertyChanged
    {

        Command _onScanItemCommand;
        /// <summary>
        /// Created on first read and cached in the backing field, so every binding gets the same
        /// Command instance; the other command properties follow the same pattern.
        /// </summary>
        public Command onScanItemCommand =>
            _onScanItemCommand != null ? _onScanItemCommand : (_onScanItemCommand = new Command(async () => await onScan()));

        Command _onMenu1Command;
        public Command onMenu1Command =>
            _onMenu1Command != null ? _onMenu1Command : (_onMenu1Command = new Command(async () => await onMenu1()));

        Command _onItemSearchCommand;
        public Command onItemSearchCommand =>
            _onItemSearchCommand != null ? _onItemSearchCommand : (_onItemSearchCommand = new Command(async () => await onItemSearch()));

        Command _onSetPendingCommand;
        public Command onSetPendingCommand =>
            _onSetPendingCommand != null ? _onSetPendingCommand : (_onSetPendingCommand = new Command(async () => await onSetPending()));
        /// <summary>
        /// After confirmation, parks the current cart in Globals.SellPendings. If an entry with the
        /// window's VentaCode already exists, it is updated in place; otherwise a new entry is
        /// added. An empty cart shows an alert and returns before anything is stored or cleared.
        /// </summary>
        private async Task onSetPending()
        {
            if (await DisplayAlert("Confirmar", "¿Está seguro que desea pasar a la lista pendientes esta venta?", "SI", "NO"))
            {
                SellPendingModel sell = new SellPendingModel();
                // The fresh 10-character code is generated up front but is used only when no
                // existing entry matches and a new one is added.
                sell.venta_code = Globals.RandomCode(10);
                if (Globals.isPhone())
                {
                    if (SellPagePhone.SellItems.Count == 0)
                    {
                        await DisplayAlert("Vacío", "No hay artículos para agregar a las ventas pendientes", "OK");
                        return;
                    }
                    // FirstOrDefault means that if several entries share the code, only the first
                    // is updated.
                    var itemActive = Globals.SellPendings.Where(x => x.venta_code == SellPagePhone.window.VentaCode).FirstOrDefault();
                    if (itemActive != null)
                    {
                        itemActive.client = SellPagePhone.window.Client;
                        // ToList stores a new list, so later changes to the cart collection do not
                        // change the parked list, although the Inventario objects are shared.
                        itemActive.items = SellPagePhone.SellItems.ToList();
                        itemActive.note = SellPagePhone.window.Anotacion;
                    }
                    else
                    {
                        sell.client = SellPagePhone.window.Client;
                        sell.items = SellPagePhone.SellItems.ToList();
                        sell.note = SellPagePhone.window.Anotacion;
                        Globals.SellPendings.Add(sell);
                    }
                }
                else
                {
                    if (SellPageDefault.SellItems.Count == 0)
                    {
                        await DisplayAlert("Vacío", "No hay artículos para agregar a las ventas pendientes", "OK");
                        return;
                    }
                    var itemActive = Globals.SellPendings.Where(x => x.venta_code == SellPageDefault.window.VentaCode).FirstOrDefault();
                    if (itemActive != null)
                    {
                        itemActive.client = SellPageDefault.window.Client;
                        itemActive.items = SellPageDefault.SellItems.ToList();
                        itemActive.note = SellPageDefault.window.Anotacion;
                    }
                    else
                    {
                        sell.client = SellPageDefault.window.Client;
                        sell.items = SellPageDefault.SellItems.ToList();
                        sell.note = SellPageDefault.window.Anotacion;
                        Globals.SellPendings.Add(sell);
                    }
                }
                // Runs only after a park or update succeeds. ClearVenta picks its branch by
                // Device.RuntimePlatform, independently of the isPhone test above.
                ClearVenta();
            }
        }

        Command _onSellPendingCommand;
        public Command onSellPendingCommand =>
            _onSellPendingCommand != null ? _onSellPendingCommand : (_onSellPendingCommand = new Command(async () => await onSellPending()));
        /// <summary>
        /// Opens the pending-sales popup; the chosen entry comes back through onSellcallback.
        /// </summary>
        private async Task onSellPending()
        {
            SellStorePage page = new SellStorePage();
            page.CallBack += onSellcallback;
            await PopupNavigation.Instance.PushAsync(page);
        }
        /// <summary>
        /// Restores a parked sale into the active window. Copying venta_code into VentaCode makes a
        /// later onSetPending update this same entry instead of adding a duplicate. The cart is
        /// rebuilt as a new ObservableCollection from the stored list, and TotalUpdate runs last so
        /// the total reflects the restored items. A callback argument that is not a
        /// SellPendingModel is ignored.
        /// </summary>
        private void onSellcallback(object sender, object e)
        {
            var item = e as SellPendingModel;
            if(item != null)
            {
                if (Globals.isPhone()) {
                    SellPagePhone.window.VentaCode = item.venta_code;
                    SellPagePhone.window.Client = item.client;
                    SellPagePhone.window.SetCarrito(new ObservableCollection<Inventario>(item.items));
                    SellPagePhone.window.Anotacion = item.note;
                    SellPagePhone.window.TotalUpdate();
                }
                else
                {
                    SellPageDefault.window.VentaCode = item.venta_code;
                    SellPageDefault.window.Client = item.client;
                    SellPageDefault.window.SetCarrito(new ObservableCollection<Inventario>(item.items));
                    SellPageDefault.window.Anotacion = item.note;
                    SellPageDefault.window.TotalUpdate();
                }
            }
        }

        Command _onExitCommand;
        public Command onExitCommand =>
            _onExitCommand != null ? _onExitCommand : (_onExitCommand = new Command(async () => await onExit()));

        /// <summary>
        /// Null when the page is opened without a table; onExit uses it to choose between popping
        /// back and pushing MainPage.
        /// </summary>
        private Tables Table;
        /// <summary>
        /// Points to the last constructed SellPage, so static callers reach whichever instance was
        /// created most recently.
        /// </summary>
        public static SellPage window
        {
            get; private set;
        }
        public SellPage()
        {
            InitializeComponent();
            window = this;
            Content = new SellPagePhone(null);
            BindingContext = this;
        }
        public SellPage(Tables table)
        {
            InitializeComponent();
            window = this;
            Table = table;
            // The table is passed on to the phone layout, which becomes the page content.
            Content = new SellPagePhone(table);
            BindingContext = this;
        }

        private async Task onScan()
        {
            // Pushed modally; the decoded result arrives through Scanner_Return.
            ScannerPage scanner = new ScannerPage(false);
            scanner.ResultReturn += Scanner_Return;
            await Navigation.PushModalAsync(scanner);
        }

        /// <summary>
        /// Routes a scanned code by its first character. "C123" (either case of C) looks up client
        /// "123" and sets it on the phone window; "789" looks up article "789" and adds it with
        /// quantity 1. An unknown client is silently ignored, but an unknown article shows an
        /// alert. The work is posted to the main thread because it changes the UI.
        /// </summary>
        private async void Scanner_Return(object sender, ZXing.Result e)
        {
            string codigo = e.Text;

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (codigo.Substring(0, 1).ToUpper() == "C")
                {
                    var mcliente = ManagerDB.GetClientByCode(codigo.Substring(1));
                    if(mcliente != null && SellPagePhone.window != null)
                    {
                        SellPagePhone.window.Client = mcliente;
                    }
                }
                else
                {

                    var miarticulo = ManagerDB.GetArticuloByCode(codigo);
                    if (miarticulo != null)
                    {
                        if (SellPagePhone.window != null)
                        {
                            // Only the phone window receives scanned items; nothing happens if it
                            // has not been created.
                            await SellPagePhone.window.ItemToSell(miarticulo, 1);
                        }
                    }
                    else
                    {
                        await DisplayAlert("No encontrado", "No se encontró el artículo en el sistema.", "Ok");
                    }
                }
            });
        }
        private async Task onMenu1()
        {
            // The command only reports that the option is disabled.
            await Application.Current.MainPage.DisplayAlert("Deshabilitado", "Esta opción se encuentra temporalmente desactivada.", "Ok");
        }
        private async Task onItemSearch()
        {
            // The selected item comes back through onitemSearchBack.
            ItemSearchPage page = new ItemSearchPage();
            page.CallBack += onitemSearchBack;
            await PopupNavigation.Instance.PushAsync(page);
        }
        private void onitemSearchBack(object sender, object e)
        {
            var item = e as Inventario;
            if (item != null)
            {
                // Adds one unit of the selected item to the phone window's cart.
                SellPagePhone.window.ItemToSell(item, 1);
            }
        }

        /// <summary>
        /// After confirmation, clears the cart, then pops back when opened for a table, otherwise
        /// pushes a new MainPage. Parked entries in Globals.SellPendings are left as they are.
        /// </summary>
        private async Task onExit()
        {
            var accepted = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea salir de la venta?", "Si", "No");
            if (accepted)
            {
                ClearVenta();
                if(Table != null)
                    await Navigation.PopAsync();
                else
                    await Navigation.PushAsync(new MainPage());
            }
        }


        /// <summary>
        /// Returning true cancels the default back navigation right away. The confirmation runs
        /// afterwards on the main thread and pops the page only if accepted. Unlike onExit, this
        /// path does not clear the cart.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            Device.BeginInvokeOnMainThread(async () =>
            {
                var accepted = await DisplayAlert("Confirmación", "¿Desea salir de la venta?", "Si", "No");
                if (accepted)
                {
                    await Navigation.PopAsync();
                }

            });

            return true;
        }

        /// <summary>
        /// Static so other pages can reset the active sale. The branch is chosen by runtime
        /// platform: Android or iOS use the phone window, and any other platform uses the default
        /// window.
        /// </summary>
        public static void ClearVenta()
        {
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                SellPagePhone.window.ClearVenta();
            }
            else{
                SellPageDefault.window.ClearVenta();
            }
        }

        /// <summary>
        /// Removes the pending entry whose code matches the active window's VentaCode, chosen by
        /// the same platform test as ClearVenta. It does nothing when no entry matches, and removes
        /// only the first match.
        /// </summary>
        public static void DeleteSellPending()
        {
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                var itemActive = Globals.SellPendings.Where(x => x.venta_code == SellPagePhone.window.VentaCode).FirstOrDefault();
                if (itemActive != null)
                {
                    Globals.SellPendings.Remove(itemActive);
                }
            }
            else
            {
                var itemActive = Globals.SellPendings.Where(x => x.venta_code == SellPageDefault.window.VentaCode).FirstOrDefault();
                if (itemActive != null)
                {
                    Globals.SellPendings.Remove(itemActive);
                }
            }
        }
    }
}
