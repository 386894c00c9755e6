using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Plugin.Bluetooth.Abstractions;
using Plugin.Settings;
using POS_FORMS.Models;
using Xamarin.Forms;

namespace POS_FORMS
{
    public enum PLATFORM
    {
        ANDROID,
        IOS,
        /// <summary>
        /// Same platform as ANDROID, under the name the printer page uses.
        /// </summary>
        DROID = ANDROID
    }

    /// <summary>
    /// Access levels stored in Users.Access, in the order of Preferences.UserAccess.
    /// </summary>
    public enum UserAccess
    {
        Ventas = 0,
        Usuario = 1,
        Supervisor = 2,
        Administrador = 3
    }

    /// <summary>
    /// Where the current sale is made; (0, 0) until a fix is known.
    /// </summary>
    public class GeoLocation
    {
        public GeoPosition position { get; private set; } = new GeoPosition();

        /// <summary>
        /// Asks the device for its position; with no fix (or no permission) it stays at (0, 0).
        /// </summary>
        public async void Init()
        {
            try
            {
                var location = await Xamarin.Essentials.Geolocation.GetLocationAsync();
                position = location == null ? new GeoPosition() : new GeoPosition { Latitude = location.Latitude, Longitude = location.Longitude };
            }
            catch (Exception)
            {
                position = new GeoPosition();
            }
        }
    }

    public class GeoPosition
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// State shared by every page: the loaded settings rows, the current user and employee,
    /// the formats the database and the tickets use, and the licence.
    /// </summary>
    public static class Globals
    {
        public static PLATFORM Platform { get; set; }

        public static IUserDialogs Dialog => UserDialogs.Instance;

        public static Config Config { get; set; }
        public static Business Business { get; set; }
        public static Email Email { get; set; }

        /// <summary>
        /// Who entered the access code for the current sale.
        /// </summary>
        public static Users Employer { get; set; }
        /// <summary>
        /// The signed-in account's user.
        /// </summary>
        public static Users User { get; set; }
        public static string Info_Email { get; set; }
        public static string DeviceId { get; set; }
        public static IBluetoothDevice device { get; set; }

        public static GeoLocation Location { get; } = new GeoLocation();

        /// <summary>
        /// Report lines to print: 0 Ingresos, 1 Efectivo, 2 Tarjeta, 3 Transfer, 4 Gastos,
        /// 5 Reembolsos, 6 Descuentos, 7 En Caja, 8 Impuestos, 9 P.Unitario, 10 Ganancias,
        /// 11 Pendientes.
        /// </summary>
        public static bool[] Reports = new bool[12];

        public static ObservableCollection<SellPendingModel> SellPendings { get; } = new ObservableCollection<SellPendingModel>();

        /// <summary>
        /// Dates as SQLite's date() reads them.
        /// </summary>
        public static string FormatValidDate = "yyyy-MM-dd";
        public static string FormatDate = "dd/MM/yyyy";
        public static string FormatTime = "HH:mm:ss";
        public static string FormatValidTime = "HH:mm:ss";
        public static string FormatNotes = "000000";
        public static string FormatCode = "000000";

        static readonly Random random = new Random();

        /// <summary>
        /// Reads the report flags from a "1,0,...," list; a flag the list lacks reads as on.
        /// </summary>
        public static void LoadReports(string preferences)
        {
            var flags = (preferences ?? "").Split(',');
            for (int i = 0; i < Reports.Length; i++)
            {
                Reports[i] = i >= flags.Length || flags[i] != "0";
            }
        }

        public static bool isPhone()
        {
            return Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS;
        }

        public static bool isTablet()
        {
            return Device.Idiom == TargetIdiom.Tablet;
        }

        public static bool IsAccess(Users user)
        {
            return user != null && user.Access == (int)UserAccess.Administrador;
        }

        public static Users GetUser()
        {
            return ManagerDB.GetUserByID(1);
        }

        public static void Log(string description, string user)
        {
            ManagerDB.LOG(new Logs { Description = description, User = user, Date = DateTime.Now.ToString(FormatDate + " " + FormatTime) });
        }

        /// <summary>
        /// Digits only, as the client code is entered on a numeric keyboard.
        /// </summary>
        public static string RandomString(int length)
        {
            return new string(Enumerable.Range(0, length).Select(i => (char)('0' + random.Next(10))).ToArray());
        }

        public static string RandomCode(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Range(0, length).Select(i => chars[random.Next(chars.Length)]).ToArray());
        }

        public static string ReadSize(long bytes)
        {
            if (bytes >= 1024 * 1024)
                return (bytes / 1024.0 / 1024.0).ToString("0.##") + " Mb";
            return (bytes / 1024.0).ToString("0.##") + " Kb";
        }

        /// <summary>
        /// Whether a valid licence is in Preferences.LicenceFile. The licence is made and checked
        /// with a key that is not part of this program, so none is ever valid: the app runs in
        /// trial mode.
        /// </summary>
        public static bool FullAccess { get; set; }

        /// <summary>
        /// Reads the licence file; without the key no licence passes.
        /// </summary>
        public static bool ReadLicence()
        {
            return false;
        }

        /// <summary>
        /// Writes the licence file once the server granted premium; without the key no licence
        /// is made, and false tells the caller so.
        /// </summary>
        public static bool GenerateLicence()
        {
            FullAccess = ReadLicence();
            return FullAccess;
        }

        /// <summary>
        /// Sales made without a licence (the trial counter), kept in the settings.
        /// </summary>
        public static int ReadSystem()
        {
            int.TryParse(CrossSettings.Current.GetValueOrDefault("System", "0"), out int sales);
            return sales;
        }

        public static void SaveSystem()
        {
            CrossSettings.Current.AddOrUpdateValue("System", (ReadSystem() + 1).ToString());
        }
    }
}
