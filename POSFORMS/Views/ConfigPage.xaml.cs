/*
 * Builds a grouped settings menu and routes taps and switch changes from it. The constructor
 * assembles ConfigGroup lists of ItemConfig rows and binds them to the Data list. A row tap runs
 * that row's command, which either pushes a settings sub-page or opens a web page through
 * Launcher. Switch rows copy their starting Checked state from Globals.Config. onToggled maps the
 * row ID back to the matching Globals.Config field and saves the whole configuration with
 * ManagerDB.ConfigSave. The isLoaded flag, set in OnAppearing, makes onToggled ignore switch
 * events raised before the page first appears.
 */
using FFImageLoading.Svg.Forms;
using POS_FORMS.Models;
using POS_FORMS.Views.Config;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigPage : ContentPage
    {

        /// <summary>
        /// Static handle to the most recently constructed ConfigPage, assigned in the constructor;
        /// only this class can set it. The sub-pages opened below expose the same kind of static
        /// window, which the tap handlers check.
        /// </summary>
        public static ConfigPage window { private set; get; }

        /// <summary>
        /// Each ConfigGroup is one headed section of the list, in the order added below.
        /// </summary>
        ObservableCollection<ConfigGroup> Items = new ObservableCollection<ConfigGroup>();

        /// <summary>
        /// Stays false until OnAppearing runs, so onToggled skips any Toggled event raised while
        /// the list is being built and bound, and no save happens then.
        /// </summary>
        private bool isLoaded;
        public ConfigPage()
        {
            InitializeComponent();

            window = this;

            // Rows with useSwitch false act like navigation entries, and tapping them runs their
            // command. These rows carry no ID, so onToggled never matches them.
            ConfigGroup generalGroup = new ConfigGroup
            {
                new ItemConfig
                {
                    Icon = SvgImageSource.FromFile("images/svg/svg_usuarios_config.svg"),
                    Title = "Usuarios",
                    useSwitch = false,
                    command = new Command(onUsers)
                },
                new ItemConfig
                {
                    Icon = SvgImageSource.FromFile("images/svg/svg_bus_info_config.svg"),
                    Title = "Información de Negocio",
                    useSwitch = false,
                    command = new Command(onBusinessinfo)
                },
                new ItemConfig
                {
                    Icon = SvgImageSource.FromFile("images/svg/svg_tax_config.svg"),
                    Title = "Impuestos / Moneda",
                    useSwitch = false,
                    command = new Command(onTaxes)
                },
                new ItemConfig
                {
                    Icon = SvgImageSource.FromFile("images/svg/svg_email_config.svg"),
                    Title = "Configuración de correo",
                    useSwitch = false,
                    command = new Command(onEmail)
                },
            };

            // Headings are assigned after the collection initializer because the initializer
            // syntax only calls Add for the rows.
            generalGroup.Heading = "General";



            ConfigGroup optionalGroup = new ConfigGroup();
            // The iZettle row is added only on iOS, so optionalGroup is created empty first and
            // the optional rows are appended after it.
            if(Globals.Platform == PLATFORM.IOS)
            {
                // ID 1 ties this row to UseiZettle in onToggled. Even so, with useSwitch false its
                // tap opens IzettlePage.
                optionalGroup.Add(new ItemConfig
                {
                    ID = 1,
                    Icon = SvgImageSource.FromFile("images/svg/svg_izettle_config.svg"),
                    Title = "iZettle",
                    useSwitch = false,
                    command = new Command(onIzettle),
                    Checked = Globals.Config.UseiZettle
                });
            }
            


            // Each ID from 3 to 10 must match its case in onToggled, which writes the switch value
            // back to the same Globals.Config property this row reads for Checked. Checked is
            // copied once here, so later changes to Globals.Config reach the list only when a new
            // ConfigPage is built. For example, on iOS the Opcionales section shows 9 rows with
            // iZettle first; elsewhere it shows the 8 rows below.
            ConfigGroup optionalSwitches = new ConfigGroup{                  
                new ItemConfig
                {
                    ID = 3,
                    Icon = SvgImageSource.FromFile("images/svg/svg_autoprint_venta_config.svg"),
                    Title = "Auto imprimir en ventas",
                    useSwitch = true,
                    command = new Command(onAutoprint),Checked = Globals.Config.isAutoPrint
                },
                new ItemConfig
                {
                    ID = 4,
                    Icon = SvgImageSource.FromFile("images/svg/svg_print_estado_config.svg"),
                    Title = "Imprimir nota al cambiar estado",
                    useSwitch = true,
                    command = new Command(onAutoprintreceipt),Checked = Globals.Config.AutoPrintStatus
                },
                new ItemConfig
                {
                    ID = 5,
                    Icon = SvgImageSource.FromFile("images/svg/svg_exact_pay_config.svg"),
                    Title = "Auto cobrar en pago exacto",
                    useSwitch = true,
                    command = new Command(onAutoexact),Checked = Globals.Config.AutoPayExactly
                },
                new ItemConfig
                {
                    ID = 6,
                    Icon = SvgImageSource.FromFile("images/svg/svg_qrcode_config.svg"),
                    Title = "Usar código QR",
                    useSwitch = true,
                    command = new Command(onCodeqr),Checked = Globals.Config.UseiQR
                },

                new ItemConfig
                {
                    ID = 7,
                    Icon = SvgImageSource.FromFile("images/svg/svg_barcode_config.svg"),
                    Title = "Usar código en Clientes",
                    useSwitch = true,
                    command = new Command(onUseScanClients),Checked = Globals.Config.UseScanClients
                },

                new ItemConfig
                {
                    ID = 8,
                    Icon = SvgImageSource.FromFile("images/svg/svg_pending_config.svg"),
                    Title = "Permitir pendientes en '0'",
                    useSwitch = true,
                    command = new Command(onZero),Checked = Globals.Config.UsePendiente
                },
                new ItemConfig
                {
                    ID = 9,
                    Icon = SvgImageSource.FromFile("images/svg/svg_restaurant_config.svg"),
                    Title = "Modo Restaurante",
                    useSwitch = true,
                    command = new Command(onRestaurant),Checked = Globals.Config.UserRestaurant
                },
                new ItemConfig
                {
                    ID = 10,
                    Icon = SvgImageSource.FromFile("images/svg/svg_payprint_auto_config.svg"),
                    Title = "Auto imprimir en Abonos",
                    useSwitch = true,
                    command = new Command(onAutoAbonos),Checked = Globals.Config.AutoAbonos
                }
            };

            optionalGroup.Heading = "Opcionales";
            // optionalSwitches is never added to Items on its own; its rows are copied into
            // optionalGroup so that they appear under the "Opcionales" heading after the iZettle
            // row.
            optionalGroup.AddRange(optionalSwitches.ToArray());

            //Dispositivos
            ConfigGroup devicesGroup = new ConfigGroup{
                new ItemConfig{Icon = SvgImageSource.FromFile("images/svg/svg_printers_config.svg"), Title = "Impresora Térmica (58/88mm)", useSwitch=false, command = new Command(onPrinterT)},
                new ItemConfig{Icon = SvgImageSource.FromFile("images/svg/svg_cloudbackup_config.svg"), Title = "Almacenamiento en la nube", useSwitch = false, command = new Command(onCloud)},
            };
            devicesGroup.Heading = "Dispositivos";

            ConfigGroup helpGroup = new ConfigGroup{
                new ItemConfig{Icon = SvgImageSource.FromFile("images/svg/svg_report_comment_config.svg"), Title = "Enviar comentarios / Reportar error", useSwitch = false, command = new Command(onContact)},
                new ItemConfig{Icon = SvgImageSource.FromFile("images/svg/svg_support_config.svg"), Title = "Guía de Inicio y Soporte", useSwitch = false, command = new Command(onSupport)},
            };
            helpGroup.Heading = "Ayuda";

            ConfigGroup systemGroup = new ConfigGroup
            {
                new ItemConfig{Icon = SvgImageSource.FromFile("images/svg/svg_history_config.svg"), Title = "Historial de Acciones", useSwitch = false, command = new Command(onHistorial)},
            };
            systemGroup.Heading = "Sistema";

            // The list shows sections in the order they are added here: General, Opcionales,
            // Dispositivos, then Tienda, Ayuda and Sistema. The store group is created later but
            // is still inserted before help and system.
            Items.Add(generalGroup);
            Items.Add(optionalGroup);
            Items.Add(devicesGroup);

            ConfigGroup storeGroup = new ConfigGroup{
                new ItemConfig{Icon = SvgImageSource.FromFile("images/svg/svg_store_config.svg"), Title = "Obtener versión PRO", useSwitch = false, command = new Command(onPro)},
            };
            storeGroup.Heading = "Tienda";

            Items.Add(storeGroup);

            Items.Add(helpGroup);
            Items.Add(systemGroup);
            // ItemsSource is assigned only after every group is in Items. Because Items is an
            // ObservableCollection, any group added or removed later would also show up in the
            // list.
            Data.ItemsSource = Items;

            // The page is its own binding context, so XAML bindings resolve against this
            // instance's public members.
            BindingContext = this;
        }

        private void onUseScanClients(object obj)
        {
        }

        /// <summary>
        /// isLoaded is set only after base.OnAppearing, so from then on every switch change made by
        /// the user reaches onToggled's save logic.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            isLoaded = true;
        }

        /// <summary>
        /// Handles a tap on any row. The command runs with a null parameter, so every handler's obj
        /// argument is null. On switch rows the tap runs the row's command, but the setting itself
        /// changes only through onToggled.
        /// </summary>
        void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            ItemConfig item = e.Item as ItemConfig;
            if (item.command != null)
            {
                item.command.Execute(null);
            }

        }

        //General
        private async void onUsers(object obj)
        {
            // The page is pushed only while UsersPage.window is null. This keeps a second copy
            // from being stacked while that page reports an existing instance. The same check
            // guards Business, Taxes, Email, Printers, Cloud and History below.
            if (UsersPage.window == null)
            {
                await Navigation.PushAsync(new UsersPage());
            }
        }

        private async void onBusinessinfo(object obj)
        {
            if (BusinessPage.window == null)
            {
                await Navigation.PushAsync(new BusinessPage());
            }
        }

        private async void onTaxes(object obj)
        {
            if (TaxesPage.window == null)
            {
                await Navigation.PushAsync(new TaxesPage());
            }
        }

        private async void onEmail(object obj)
        {
            if (EmailPage.window == null)
            {
                await Navigation.PushAsync(new EmailPage());
            }
        }

        /// <summary>
        /// Unlike the guarded handlers, this one and those for ImportexportPage, IzettlePage and
        /// StorePage push a new page on every call.
        /// </summary>
        private async void onPromo(object obj)
        {
            await Navigation.PushAsync(new PromosPage());
        }

        private async void onExportImport(object obj)
        {
            await Navigation.PushAsync(new ImportexportPage());
        }

        //Opcionales
        private async void onIzettle(object obj)
        {
            await Navigation.PushAsync(new IzettlePage());
        }

        private void onMic(object obj)
        {

        }

        private void onCode(object obj)
        {

        }

        private void onAutoprint(object obj)
        {
        }

        private void onAutoclose(object obj)
        {
        }

        private void onAirplay(object obj)
        {

        }

        private void onAutoprintreceipt(object obj)
        {

        }

        private void onAutoexact(object obj)
        {

        }

        private void onCodeqr(object obj)
        {

        }

        private void onProvider(object obj)
        {

        }

        private void onZero(object obj)
        {

        }

        private void onRestaurant(object obj)
        {

        }

        //Devices
        private async void onPrinterT(object obj)
        {
            if (PrintersPage.window == null)
            {
                await Navigation.PushAsync(new PrintersPage());
            }
        }

        private async void onCloud(object obj)
        {
            if (CloudPage.window == null)
            {
                await Navigation.PushAsync(new CloudPage());
            }
        }

        private async void onPro(object obj)
        {
            await Navigation.PushAsync(new StorePage());
        }

        private void onAutoAbonos(object obj)
        {

        }

        private void onUseAccess(object obj)
        {
        }

            private async void onContact(object obj)
        {
            // TryOpenAsync returns false when nothing on the device can open the address. That
            // result is discarded here and in onSupport, so the tap then has no visible effect.
            await Launcher.TryOpenAsync("https://posapp.example/contactanos/");
        }

        private async void onSupport(object obj)
        {
            await Launcher.TryOpenAsync("http://posapp.example/tutoriales/");
        }

        private async void onHistorial(object obj)
        {
            if (HistoryPage.window == null)
            {
                await Navigation.PushAsync(new HistoryPage());
            }
        }

        /// <summary>
        /// Raised by the switch on each switch row. It updates Globals.Config and persists it right
        /// away, so each flip is saved on its own.
        /// </summary>
        void onToggled(object sender, ToggledEventArgs e)
        {
            if (!isLoaded)
                return;

            // The sender is expected to be the row's Switch. Any other sender is ignored and
            // nothing is saved.
            Switch s = sender as Switch;
            if (s != null)
            {
                // The switch takes its BindingContext from the list row, which is the ItemConfig
                // built in the constructor. Its ID chooses the setting to change.
                ItemConfig item = s.BindingContext as ItemConfig;

                // For example, turning "Modo Restaurante" on arrives with ID 9 and e.Value true,
                // so UserRestaurant becomes true before the save below. An ID with no case falls
                // to default and changes no field.
                switch (item.ID)
                {
                    case 1:
                        Globals.Config.UseiZettle = e.Value;
                        break;
                    case 2:
                        Globals.Config.isCodeRequired = e.Value;
                        break;
                    case 3:
                        Globals.Config.isAutoPrint = e.Value;
                        break;
                    case 4:
                        Globals.Config.AutoPrintStatus = e.Value;
                        break;
                    case 5:
                        Globals.Config.AutoPayExactly = e.Value;
                        break;
                    case 6:
                        Globals.Config.UseiQR = e.Value;
                        break;
                    case 7:
                        Globals.Config.UseScanClients = e.Value;
                        break;
                    case 8:
                        Globals.Config.UsePendiente = e.Value;
                        break;
                    case 9:
                        Globals.Config.UserRestaurant = e.Value;
                        break;
                    case 10:
                        Globals.Config.AutoAbonos = e.Value;
                        break;
                    case 11:
                        Globals.Config.UseAccess = e.Value;
                        break;
                    default:
                        break;
                }

                // The switch is set to the value just stored, so the control and Globals.Config
                // agree before saving.
                s.IsToggled = e.Value;

                // The save runs after the switch statement for any ID, including the default case.
                // It writes the entire Globals.Config object, not just the field that changed.
                ManagerDB.ConfigSave(Globals.Config);
            }
        }
    }
}
