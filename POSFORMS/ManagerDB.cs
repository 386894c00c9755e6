/*
 * Wraps one static sqlite-net connection to the database file named by Preferences.DBFile and
 * routes every read and write of the app's tables through static methods. DB_Create is the
 * start-up step: it runs CreateTable for every mapped type and then seeds each table that is still
 * empty, so it can run on every launch without duplicating rows. Lookups, counts and filters run
 * parameterized SQL or sqlite-net LINQ on the shared connection. Add, update and delete methods
 * catch every exception, log it to the console and report a bool, while most getters turn a
 * failure into 0, null, an empty list or a new empty object. Login methods test passwords through
 * HashPassword and CheckPassword, and some of them store the matched user in Globals.Employer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using SQLite;
using System.Linq.Expressions;
using Xamarin.Essentials;
using System.Globalization;

namespace POS_FORMS
{
    public class ManagerDB
    {
        /// <summary>
        /// The one connection every method uses. It is created when the class is first touched,
        /// from the path Preferences.DBFile holds at that moment. After Close it stays closed until
        /// Open replaces it, and calls made in between fail; most methods turn that failure into
        /// false, 0, null or an empty result.
        /// </summary>
        static SQLiteConnection conn = new SQLiteConnection(Preferences.DBFile);
        
        /// <summary>
        /// Closes the shared connection without replacing it, so every other method fails until
        /// Open runs.
        /// </summary>
        public static void Close()
        {
            conn.Close();
        }

        /// <summary>
        /// Replaces the shared connection with a new one on the path Preferences.DBFile holds now,
        /// so a changed path takes effect from here on.
        /// </summary>
        public static void Open()
        {
            // The connection opened before (at start or by an earlier Open) is closed, not left open.
            conn.Close();
            conn = new SQLiteConnection(Preferences.DBFile);
        }

        /// <summary>
        /// Has no await, so all the work runs synchronously before the returned task completes.
        /// Each Insert is its own statement with no transaction around the seeding, so if something
        /// throws partway through, the rows written before the failure stay and the method returns
        /// false.
        /// </summary>
        public static async Task<bool> DB_Create()
        {
            try
            {
                // Reconnects first, so the schema and seeds go into whichever file
                // Preferences.DBFile names at this point.
                Open();

                // sqlite-net's CreateTable creates a missing table and adds columns for properties
                // the table lacks, leaving existing rows in place. That lets this whole list run
                // against a database that already exists. A mapped type left off the list has no
                // table, and every query on it throws.
                conn.CreateTable<dbVersion>();
                conn.CreateTable<Config>();
                conn.CreateTable<Users>();
                conn.CreateTable<Clients>();
                conn.CreateTable<Categorias>();
                conn.CreateTable<Inventario>();
                conn.CreateTable<Invoice>();
                conn.CreateTable<Historial>();
                conn.CreateTable<Business>();
                conn.CreateTable<Email>();
                conn.CreateTable<Movimiento>();
                conn.CreateTable<Perdidas>();
                conn.CreateTable<ReportsCategory>();
                conn.CreateTable<Logs>();
                conn.CreateTable<Abono>();
                conn.CreateTable<Promociones>();
                conn.CreateTable<Proveedor>();
                conn.CreateTable<ProveedorInventary>();
                conn.CreateTable<InvoiceProveedor>();
                conn.CreateTable<Divisa>();
                conn.CreateTable<Traspasos>();
                conn.CreateTable<TraspasoHistorial>();
                conn.CreateTable<PrinterDevice>();
                conn.CreateTable<UsersComisiones>();
                conn.CreateTable<ComisionsHistorial>();
                conn.CreateTable<InvoiceHistory>();
                conn.CreateTable<Cotizaciones>();
                conn.CreateTable<Tables>();
                conn.CreateTable<ItemsAsociados>();



                // Each seed block runs only when its table has no rows, so repeated runs insert
                // nothing twice. A table that has been emptied gets its defaults back on the next
                // run.
                if (conn.Table<dbVersion>().Count() == 0)
                {
                    dbVersion v = new dbVersion();

                    // The four version numbers come from Preferences. GetVersion later reads back
                    // the last dbVersion row.
                    v.Mayor = Preferences.dbMayor;
                    v.Minor = Preferences.dbMinor;
                    v.Build = Preferences.dbBuild;
                    v.Revision = Preferences.dbRevision;

                    conn.Insert(v);
                }

                if (conn.Table<Business>().Count() == 0)
                {
                    //Add default Business Provider
                    Business business = new Business();

                    // Placeholder business details that stay in place until SetBusinessConfig
                    // overwrites this row. GetBusinessConfig reads the last Business row.
                    business.Name = "TeltelinPOS";
                    business.Owner = "TeltelinPOS";
                    business.Rfc = "XEX010101000";
                    business.Direction = "Av. Desconocida, #1234";
                    business.Estado = "Ensenada, Baja California";
                    business.Phone = "5550000000";
                    business.Zip = "00000";
                    business.Footer = "Gracias por su preferencia, vuelva pronto.";
                    business.ShowRFC = true;
                    business.ShowOwner = true;
                    business.ShowRegimen = true;

                    //Insert defaultConf
                    conn.Insert(business);
                }

                if (conn.Table<Config>().Count() == 0)
                {
                    //Add default Configurations
                    Config config = new Config();

                    // Default configuration row that ConfigRead returns and ConfigSave updates by
                    // Id. Impuesto 8, typeCurrency 20 and CustomCount 50 are stored exactly as
                    // written here.
                    config.Currency = Preferences.Moneda;
                    config.PrinterName = "";
                    config.PrinterUUID = "";
                    config.UsePrinterThermical = false;
                    config.HideTutorial = false;
                    config.UseVoice = false;
                    config.Printer80mm = false;
                    config.Footer = "";
                    config.Impuesto = 8;
                    config.typeCurrency = 20;
                    config.CustomCount = 50;
                    config.UseBackup = true;
                    config.AutoPayExactly = true;
                    config.isAutoPrint = true;
                    // Eleven comma-separated 1 flags followed by a trailing comma, stored as a
                    // single text value.
                    config.ReportPreferences = "1,1,1,1,1,1,1,1,1,1,1,";

                    //Insert defaultConf
                    conn.Insert(config);

                }

                if (conn.Table<Email>().Count() == 0)
                {
                    //Add default Configurations
                    Email email = new Email();

                    // Seeds the single Email row with a server and port but empty account fields.
                    // SetEmailConfig later updates it by its id.
                    email.Server = "smtp.gmail.com";
                    email.Port = 587;
                    email.MailName = "";
                    email.Mail = "";
                    email.MailPassword = "";

                    //Insert defaultConf
                    conn.Insert(email);

                }

                 if (conn.Table<Clients>().Count() == 0)
                {
                    //Add default clients
                    Clients client = new Clients();

                    // A new database starts with this one general client, so client lists have at
                    // least one entry until it is deleted.
                    client.Name = "Publico en General";
                    client.Photo = "";
                    client.Phone = "";
                    client.RazonSocial = "";
                    client.Direcction = "";
                    client.Email = "";

                    //Insert default client
                    conn.Insert(client);
                }

                if (conn.Table<Users>().Count() == 0)
                {
                    //Add default users
                    Users user = new Users();

                    // Two users are seeded: the administrator with Preferences.AdminAcess and Code
                    // 0000, then an employee with Preferences.AccessUser and Code 0001.
                    // AccessWithCode and SellWithCode look users up by these Code values.
                    user.Name = "Administrador";
                    user.User = "Admin";
                    user.Photo = "";
                    user.AvatarBackground = "#00bf6f";
                    user.AvatarIndex = 0;
                    user.Access = Preferences.AdminAcess;
                    user.Code = "0000";
                    user.Email = "correo_de_recuperacion@gmail.com";
                    // The administrator's password is stored as a HashPassword string, not as
                    // typed. CheckPassword accepts that form and also plain text.
                    user.Password = HashPassword("admin");

                    //Insert default user
                    conn.Insert(user);

                    // The second user is built by overwriting the fields of the same Users
                    // instance before the next Insert.
                    user.Name = "Empleado";
                    user.User = "Empleado";
                    user.Photo = "";
                    user.AvatarBackground = "#c16801";
                    user.AvatarIndex = 0;
                    user.Access = Preferences.AccessUser;
                    user.Code = "0001";
                    user.Email = "correo_de_recuperacion@gmail.com";
                    user.Password = "";

                    conn.Insert(user);
                }

                if (conn.Table<ReportsCategory>().Count() == 0)
                {
                    //Add default report categories
                    ReportsCategory report = new ReportsCategory();

                    //Cancelados
                    report.CategoryID = 0;
                    // Six system categories get CategoryID 0 to 5. All have System true, so
                    // GetAllReportCategory lists every one of them. Only Gastos (CategoryID 2) has
                    // Show true, so it is the only seed returned by GetReportCategory() and
                    // GetActiveReportCategory. GetReportCategory(int) finds these rows by
                    // CategoryID, not by row Id.
                    report.Name = "Cancelados";
                    report.Active = true;
                    report.System = true;
                    report.Show = false;
                    report.Sumar = true;

                    conn.Insert(report);

                    report = new ReportsCategory();

                    //Ventas
                    report.CategoryID = 1;
                    report.Name = "Ventas";
                    report.Active = true;
                    report.System = true;
                    report.Show = false;
                    report.Sumar = true;

                    conn.Insert(report);

                    report = new ReportsCategory();

                    //Gastos
                    report.CategoryID = 2;
                    report.Name = "Gastos";
                    report.Active = true;
                    report.System = true;
                    report.Show = true;
                    report.Sumar = false;

                    conn.Insert(report);

                    report = new ReportsCategory();
                    //Pendientes
                    report.CategoryID = 3;
                    report.Name = "Pendientes";
                    report.Active = true;
                    report.System = true;
                    report.Show = false;
                    report.Sumar = true;

                    conn.Insert(report);

                    report = new ReportsCategory();
                    //Reembolsos
                    report.CategoryID = 4;
                    report.Name = "Reembolsos";
                    report.Active = true;
                    report.System = true;
                    report.Show = false;
                    report.Sumar = false;

                    conn.Insert(report);

                    report = new ReportsCategory();
                    //Promociones
                    report.CategoryID = 5;
                    report.Name = "Promociones";
                    report.Active = true;
                    report.System = true;
                    report.Show = false;
                    report.Sumar = false;

                    conn.Insert(report);
                }

                if (conn.Table<Divisa>().Count() == 0)
                {
                    //Peso mexicano
                    Divisa divisa = new Divisa();

                    // Twenty currencies are seeded, each pairing a three-letter Currency with a
                    // lowercase two-letter Flag and an Exchange of 0. Active is never set in this
                    // block, so these rows keep whatever default Divisa gives it, and
                    // GetActiveDivisas filters on that value.
                    divisa.Currency = "MXN";
                    divisa.Flag = "mx"; //MXN
                    divisa.Description = "MXN - Peso mexicano";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //Dollar Americano
                    divisa = new Divisa();

                    divisa.Currency = "USD";
                    divisa.Flag = "us"; //USD
                    divisa.Description = "US - Dollar";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //Euro
                    divisa = new Divisa();

                    divisa.Currency = "EUR";
                    divisa.Flag = "es"; //euro
                    divisa.Description = "EUR - Euro";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //Dollar Canada
                    divisa = new Divisa();

                    divisa.Currency = "CAD";
                    divisa.Flag = "ca"; //CAD
                    divisa.Description = "Dólar Canadience";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);
                    
                    //BRL - Real Brasileiro
                    divisa = new Divisa();

                    divisa.Currency = "BRL";
                    divisa.Flag = "br"; //BRL
                    divisa.Description = "BRL - Real Brasileiro";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //ARS - Argentina
                    divisa = new Divisa();

                    divisa.Currency = "ARS";
                    divisa.Flag = "ar"; //ARS
                    divisa.Description = "Peso Argentino";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //PEN - Perú
                    divisa = new Divisa();

                    divisa.Currency = "PEN";
                    divisa.Flag = "pe"; //PEN
                    divisa.Description = "PEN - Peru Sol";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //CLP - Chile
                    divisa = new Divisa();

                    divisa.Currency = "CLP";
                    divisa.Flag = "cl"; //CLP
                    divisa.Description = "CLP - Peso chileno";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //COP - Colombia
                    divisa = new Divisa();

                    divisa.Currency = "COP";
                    divisa.Flag = "co"; //COP
                    divisa.Description = "COP - Peso Colombiano";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //VEF - Venezuela
                    divisa = new Divisa();

                    divisa.Currency = "VEF";
                    divisa.Flag = "ve"; //VEF
                    divisa.Description = "VEF - Bolivar venezolana";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //BOB - Bolivia
                    divisa = new Divisa();

                    divisa.Currency = "BOB";
                    divisa.Flag = "bo"; //BOB
                    divisa.Description = "BOB - Boliviano";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //CRC - Costa Rica
                    divisa = new Divisa();

                    divisa.Currency = "CRC";
                    divisa.Flag = "cr"; //CRC
                    divisa.Description = "CRC - Colon";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //CUP - Cuba
                    divisa = new Divisa();

                    divisa.Currency = "CUP";
                    divisa.Flag = "cu"; //CUP
                    divisa.Description = "CUP - Peso cubano";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //GTQ - Guatemala
                    divisa = new Divisa();

                    divisa.Currency = "GTQ";
                    divisa.Flag = "gt"; //GTQ
                    divisa.Description = "GTQ - Quetzal";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //HNL - Honduras
                    divisa = new Divisa();

                    divisa.Currency = "HNL";
                    divisa.Flag = "hn"; //HNL
                    divisa.Description = "HNL - Lempira";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //NIO - Nicaragua
                    divisa = new Divisa();

                    divisa.Currency = "NIO";
                    divisa.Flag = "ni"; //NIO
                    divisa.Description = "NIO - Cordoba";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //PAB - Panama
                    divisa = new Divisa();

                    divisa.Currency = "PAB";
                    divisa.Flag = "pa"; //PAB
                    divisa.Description = "PAB - Balboa";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //PYG - Paraguay
                    divisa = new Divisa();

                    divisa.Currency = "PYG";
                    divisa.Flag = "py"; //PYG
                    divisa.Description = "PYG - Guarani";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //DOP - Republica Dominicana
                    divisa = new Divisa();

                    divisa.Currency = "DOP";
                    divisa.Flag = "do"; //DOP
                    divisa.Description = "DOP - Peso Dominicano";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                    //UYU - Uruguay
                    divisa = new Divisa();

                    divisa.Currency = "UYU";
                    divisa.Flag = "uy"; //UYU
                    divisa.Description = "UYU - Peso Uruguayo";
                    divisa.Exchange = 0;

                    conn.Insert(divisa);

                }

                if (conn.Table<Categorias>().Count() == 0)
                {
                    //Add default Categories
                    Categorias category = new Categorias();

                    // Two categories are seeded by refilling one instance. Their Count values, 3
                    // and 4, match the number of demo items that the next block puts in Category 1
                    // and Category 2.
                    category.Active = true;
                    category.Color = "#0D2D52";
                    category.Name = "Categoria #1";
                    category.Count = 3;

                    conn.Insert(category);

                    category.Active = true;
                    category.Color = "#4E0B0B";
                    category.Name = "Categoria #2";
                    category.Count = 4;

                    conn.Insert(category);
                }
                if (conn.Table<Inventario>().Count() == 0)
                {
                    //Add default Items
                    Inventario item = new Inventario();

                    // Seven demo items get ItemID 1 to 7 and a Codigo padded to eight digits.
                    // Every one has Units above MinUnits (for example 50 against 5, or 50 against
                    // 10 for the sixth), so none of them appears in GetFaltantes at first.
                    item.Category = 1;
                    item.ItemID = 1;
                    item.Codigo = "00000001";
                    item.Description = "Articulo demo1";
                    item.Units = 50;
                    item.MinUnits = 5;
                    item.PriceUnit = 15;
                    item.Price = 50;
                    item.Count = 0;
                    item.Iva = 16;
                    item.Inventariar = true;
                    item.TypeImpuesto = 0;
                    // TypeUnit stores the enum as its int value. FilterForSubArticulo compares
                    // this column with 0.
                    item.TypeUnit = (int)TypeUnits.Default;

                    conn.Insert(item);

                    item = new Inventario();
                    item.Category = 1;
                    item.ItemID = 2;
                    item.Codigo = "00000002";
                    item.Description = "Articulo demo2";
                    item.Units = 35;
                    item.MinUnits = 5;
                    item.PriceUnit = 50;
                    item.Price = 100;
                    item.Count = 0;
                    item.Iva = 16;
                    item.Inventariar = true;
                    item.TypeImpuesto = 0;
                    item.TypeUnit = (int)TypeUnits.Default;

                    conn.Insert(item);

                    item = new Inventario();
                    item.Category = 1;
                    item.ItemID = 3;
                    item.Codigo = "00000003";
                    item.Description = "Articulo demo3";
                    item.Units = 50;
                    item.MinUnits = 5;
                    item.PriceUnit = 15;
                    item.Price = 50;
                    item.Count = 0;
                    item.Iva = 16;
                    item.Inventariar = true;
                    item.TypeImpuesto = 0;
                    item.TypeUnit = (int)TypeUnits.Default;

                    conn.Insert(item);
                    
                    item = new Inventario();
                    item.Category = 2;
                    item.ItemID = 4;
                    item.Codigo = "00000004";
                    item.Description = "Articulo demo4";
                    item.Units = 50;
                    item.MinUnits = 5;
                    item.PriceUnit = 15;
                    item.Price = 50;
                    item.Count = 0;
                    item.Iva = 16;
                    item.Inventariar = true;
                    item.TypeImpuesto = 0;
                    item.TypeUnit = (int)TypeUnits.Default;

                    conn.Insert(item);

                    item = new Inventario();
                    item.Category = 2;
                    item.ItemID = 5;
                    item.Codigo = "00000005";
                    item.Description = "Articulo demo5";
                    item.Units = 50;
                    item.MinUnits = 5;
                    item.PriceUnit = 15;
                    item.Price = 50;
                    item.Count = 0;
                    item.Iva = 16;
                    item.Inventariar = true;
                    item.TypeImpuesto = 0;
                    item.TypeUnit = (int)TypeUnits.Default;

                    conn.Insert(item);

                    item = new Inventario();
                    item.Category = 2;
                    item.ItemID = 6;
                    item.Codigo = "00000006";
                    item.Description = "Articulo demo6";
                    item.Units = 50;
                    item.MinUnits = 10;
                    item.PriceUnit = 25;
                    item.Price = 75;
                    item.Count = 0;
                    item.Iva = 16;
                    item.Inventariar = true;
                    item.TypeImpuesto = 0;
                    item.TypeUnit = (int)TypeUnits.Default;

                    conn.Insert(item);

                    item = new Inventario();
                    item.Category = 2;
                    item.ItemID = 7;
                    item.Codigo = "00000007";
                    item.Description = "Articulo demo7";
                    item.Units = 50;
                    item.MinUnits = 5;
                    item.PriceUnit = 35;
                    item.Price = 100;
                    item.Count = 0;
                    item.Iva = 16;
                    item.Inventariar = true;
                    item.TypeImpuesto = 0;
                    item.TypeUnit = (int)TypeUnits.Default;

                    conn.Insert(item);
                }

                //Empty invoice printer device
                if (conn.Table<PrinterDevice>().Count() == 0)
                {
                    // One device row is seeded. DeviceUpdate reads and writes the row with key 1
                    // and fails when no such row exists.
                    PrinterDevice printer = new PrinterDevice();

                    printer.DeviceInfo = "";

                    conn.Insert(printer);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure in table creation or seeding reaches this point. It is logged and
                // reported as false, not rethrown.
                System.Console.WriteLine("[DB_Create] " + ex);
                return false;
            }

        }

        /// <summary>
        /// Finds the user by name with both sides lowered, so "ADMIN" matches "Admin". It checks
        /// the password with CheckPassword and stores the user in Globals.Employer only on a match.
        /// An unknown user, a wrong password or any exception, including a malformed stored hash,
        /// returns false and leaves Globals.Employer unchanged.
        /// </summary>
        public static bool DB_Login(String name, String pass)
        {
            try {
                // FirstOrDefault takes the first match, so among users whose names differ only in
                // letter case, only one can be reached here.
                var user = conn.Table<Users>().FirstOrDefault(x => x.User.ToLower() == name.ToLower());

                if (user != null)
                {

                    if (CheckPassword(pass, user.Password))
                    {
                        Globals.Employer = user;
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// PBKDF2 round count written into every new hash. CheckPassword reads the count back out
        /// of the stored string, so changing this value affects only hashes made afterwards.
        /// </summary>
        const int PasswordIterations = 100000;

        /// <summary>
        /// What is stored instead of a password: "PBKDF2$iterations$salt$hash", salt and hash in
        /// base64, so reading the database does not give the password.
        /// </summary>
        public static string HashPassword(string password)
        {
            // A new random 16-byte salt is drawn on every call, so two hashes of the same password
            // differ and only CheckPassword can test a password against one.
            var salt = new byte[16];
            using (var random = System.Security.Cryptography.RandomNumberGenerator.Create())
                random.GetBytes(salt);
            // This Rfc2898DeriveBytes constructor uses HMAC-SHA1, and 32 derived bytes make the
            // hash. The result reads PBKDF2$100000$, then 24 base64 characters of salt, a $, and
            // 44 of hash. Base64 never contains '$', which is what lets CheckPassword split on it.
            using (var pbkdf2 = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, PasswordIterations))
                return "PBKDF2$" + PasswordIterations + "$" + Convert.ToBase64String(salt) + "$" + Convert.ToBase64String(pbkdf2.GetBytes(32));
        }

        /// <summary>
        /// True when pass is the password of the stored value. A value not in HashPassword's form
        /// (a database or backup from before) is the password itself and is compared as it is.
        /// </summary>
        public static bool CheckPassword(string pass, string stored)
        {
            // A value made by HashPassword always splits into four parts that start with PBKDF2.
            // Anything else, including a null stored value, takes the plain comparison path.
            var parts = (stored ?? "").Split('$');
            if (parts.Length != 4 || parts[0] != "PBKDF2")
                return pass == stored;

            // Malformed base64 or an unreadable iteration count throws here, and this method does
            // not catch it. DB_Login and Remote_Login turn that exception into a failed login.
            var hash = Convert.FromBase64String(parts[3]);
            // The stored salt and iteration count are reused so that the right password reproduces
            // the stored bytes. The ?? "" keeps a null attempt from throwing in the constructor.
            using (var pbkdf2 = new System.Security.Cryptography.Rfc2898DeriveBytes(pass ?? "", Convert.FromBase64String(parts[2]), int.Parse(parts[1])))
            {
                // Derives as many bytes as the stored hash holds, so both arrays have the same
                // length for the loop below.
                var given = pbkdf2.GetBytes(hash.Length);
                int diff = 0;
                // Every byte pair is XORed and ORed into diff instead of returning at the first
                // mismatch, so the loop always runs the full length. diff stays 0 only when all 32
                // bytes match.
                for (int i = 0; i < hash.Length; i++)
                    diff |= hash[i] ^ given[i];
                return diff == 0;
            }
        }

        /// <summary>
        /// Reads no rows. It asks sqlite-net for the Categorias mapping and the column named id,
        /// then returns that column object's ToString(). If no column has that name, FindColumn
        /// gives null and the ToString call throws; nothing here catches it.
        /// </summary>
        public static string GetLastKey()
        {

            TableMapping tableMap = conn.GetMapping(typeof(Categorias));
            TableMapping.Column column = tableMap.FindColumn("id");

            return column.ToString();
        }

        /// <summary>
        /// Uses the same name lookup and password check as DB_Login, but also requires Remote to be
        /// true. It returns the user instead of setting Globals.Employer, and returns null for
        /// every failure, including exceptions.
        /// </summary>
        public static Users Remote_Login(String name, String pass)
        {
            try
            {
                var user = conn.Table<Users>().FirstOrDefault(x => x.User.ToLower() == name.ToLower());

                if (user != null)
                {

                    if (CheckPassword(pass, user.Password) && user.Remote == true)
                    {
                        return user;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Matches Code exactly, with SQLite's default case-sensitive comparison and no trimming,
        /// and returns the first such user. It returns null on no match or error and stores nothing
        /// globally.
        /// </summary>
        public static Users AccessWithCode(String code)
        {
            try
            {
                var user = conn.Table<Users>().FirstOrDefault(x => x.Code == code);

                if (user != null)
                {
                    return user;
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Uses the same Code lookup as AccessWithCode, but a match makes that user
        /// Globals.Employer, as DB_Login does, and logs the user's name. No password takes part.
        /// </summary>
        public static bool SellWithCode(String code)
        {
            try
            {
                var user = conn.Table<Users>().FirstOrDefault(x => x.Code == code);

                if (user != null)
                {
                    Globals.Employer = user;

                    System.Console.WriteLine("CODE ACESS: " + user.Name);

                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Uses the same lowered-name comparison as DB_Login, so it reports whether a name would
        /// collide with an existing login. An exception also gives false.
        /// </summary>
        public static Boolean UserExist(String name)
        {
            try {
                if (conn.Table<Users>().FirstOrDefault(x => x.User.ToLower() == name.ToLower()) != null)
                {
                    System.Console.WriteLine("User: Exist.");
                    return true;
                }

            } catch (Exception)
            {
                return false;

            }

            return false;
        }

        /// <summary>
        /// Returns true when some user's Email matches ignoring case. The console messages treat
        /// false as "available", and an exception also ends as false.
        /// </summary>
        public static Boolean UserEmailExist(String email)
        {
            try
            {
                if (conn.Table<Users>().FirstOrDefault(x => x.Email.ToLower() == email.ToLower()) != null)
                {
                    System.Console.WriteLine("User Email: No Diponible.");
                    return true;
                }

            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error: " + ex.Message);
                return false;

            }

            System.Console.WriteLine("User Email: Disponible.");
            return false;
        }

        public static Boolean ClientExist(String name)
        {
            try
            {
                // Compares client names ignoring case. Both a failed query and a missing name
                // return false.
                if (conn.Table<Clients>().FirstOrDefault(x => x.Name.ToLower() == name.ToLower()) != null)
                {
                    System.Console.WriteLine("Client: Exist.");
                    return true;
                }

            }
            catch (Exception)
            {
                return false;

            }

            return false;
        }

        public static int GetInvenaryCount()
        {
            try
            {
                // Returns the row count, or 0 when the query throws, so an empty table and a
                // failure look the same to callers.
                return conn.Table<Inventario>().Count();
            }
            catch(Exception)
            {
                return 0;
            }
        }

        public static int GetInvenaryLastID()
        {
            try
            {
                // Takes the ItemID of the last row the table query yields; no ORDER BY is given.
                // An empty table makes LastOrDefault null, reading ItemID then throws, and the
                // catch returns 0.
                return conn.Table<Inventario>().LastOrDefault().ItemID;
            }
            catch(Exception)
            {
                return 0;
            }
        }

        public static int GetFaltantesCount()
        {
            try
            {
                // Counts every Perdidas row; 0 on error.
                return conn.Table<Perdidas>().Count();
            }
            catch(Exception)
            {
                return 0;
            }
        }

        public static int GetClientsTotal()
        {
            try
            {
                return conn.Table<Clients>().Count();
            } 
            catch(Exception)
            {
                return 0;
            }
        }

        public static Clients GetClientLastID()
        {
            try
            {
                // Returns the whole last client row, not an id. It returns null both for an empty
                // table and on error.
                return conn.Table<Clients>().LastOrDefault();
            }
            catch(Exception) 
            {
                return null;
            }
        }

        public static int GetInvoiceCount ()
        {
            try
            {
                return conn.Table<Invoice>().Count();
            }
            catch (Exception)
            {
                return 0;

            }
        }

        public static int GetPendientesCount()
        {
            try
            {
                // Counts unpaid invoices (paid 0) by loading the matching rows and counting the
                // list. GetSlopesInvoices and GetInvoicePendientes use the same filter.
                return conn.Query<Invoice>("select * from Invoice WHERE paid='0'").Count();
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static int GetAbonoCount()
        {
            try
            {
                return conn.Table<Abono>().Count();
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static int GetHistorialCount()
        {
            try
            {
                return conn.Table<Historial>().Count();
 
            }
            catch(Exception)
            {
                return 0;
            }
        }

        public static int GetMovimientoCount()
        {
            try
            {
                return conn.Table<Movimiento>().Count();
            }
            catch(Exception)
            {
                return 0;
            }
        }

        public static int GetReportCategoryCount()
        {
            try
            {
                return conn.Table<ReportsCategory>().Count();
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static int GetMovimientoLast()
        {
            try
            {
                // Returns the MovimientoID of the last row, or 0 for an empty table or an error;
                // GetMovimientoNumber computes the same value.
                return conn.Table<Movimiento>().LastOrDefault().MovimientoID;
            }
            catch(Exception)
            {
                return 0;
            }
        }

        public static int GetUsersCount()
        {
            try
            {
                return conn.Table<Users>().Count();
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static int GetInvoiceNumber()
        {
            try
            {
                // Converts the last invoice's InvoiceCode text to an int: "42" gives 42 and a null
                // code gives 0 through Convert.ToInt32. Non-numeric text, an empty table or a
                // query error also ends as 0 through the catch.
                return Convert.ToInt32(conn.Table<Invoice>().LastOrDefault().InvoiceCode);

            }
            catch(Exception){

                return 0;
            }
        }

        public static int GetInvoiceLastID()
        {
            try
            {
                // Returns the ID of the last Invoice row the query yields, or 0 when there is
                // none.
                return conn.Table<Invoice>().LastOrDefault().ID;
            }
            catch (Exception)
            {
                return 0;
            }

        }

        public static int GetInvoiceCode()
        {
            try
            {
                // Computes the same value as GetInvoiceNumber, in the same way.
                return Convert.ToInt32(conn.Table<Invoice>().LastOrDefault().InvoiceCode);

            }
            catch (Exception)
            {

                return 0;
            }
        }

        public static int GetMovimientoNumber()
        {
            try
            {
                return conn.Table<Movimiento>().LastOrDefault().MovimientoID;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static dbVersion GetVersion()
        {
            // Returns the last dbVersion row, or null when the table is empty. There is no try, so
            // a missing table or a closed connection throws to the caller.
            return conn.Table<dbVersion>().LastOrDefault();
        }
        /*
         * READ:INVENTARIO
         * 
         * Read all articulos from BD
         * 
         */
        public static List<Inventario> DB_ReadInventario ()
        {
            // Select(i => i) is an identity projection, so the list holds every Inventario row as
            // stored. Errors are not caught here.
            var r = conn.Table<Inventario>()
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Inventario> GetFaltantes()
        {
            // Lists items whose stock is strictly below the minimum. Units 5 with MinUnits 5 is
            // left out, while 4 is listed.
            var r = conn.Query<Inventario>("SELECT * FROM inventario WHERE units < minunits")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Invoice> GetInvoiceByCode(int Code)
        {
            // Code is bound as text against InvoiceCode. Rows come highest ID first, so when
            // several invoices share a code the latest one leads the list.
            var r = conn.Query<Invoice>("select * from Invoice WHERE InvoiceCode=? ORDER BY ID DESC", Code.ToString())
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Invoice> GetInvoicesByID(int ID)
        {
            // Returns the rows whose ID equals the argument, as a list; an exception is not
            // caught.
            var r = conn.Query<Invoice>("select * from Invoice WHERE ID=? ORDER BY ID DESC", ID.ToString())
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Invoice> GetInvoicesByClientID(int clientID)
        {
            // The client id is matched against the UserID column, the same column GetInvoice
            // filters on.
            var r = conn.Query<Invoice>("select * from Invoice WHERE UserID=? ORDER BY ID DESC", clientID.ToString())
                .Select(i => i)
                .ToList();

            return r;
        }
        /**
         * GET SUB ARTICULOS
         * 
         */
        public static List<Inventario> GetSubitems(int id)
        {
            // Returns the items whose Child equals id, highest Id first. FilterArticulo and
            // FilterForSubArticulo keep only rows with Child 0.
            var r = conn.Query<Inventario>("SELECT * FROM Inventario WHERE Child=? ORDER BY ID DESC", id.ToString())
                .Select(i => i)
                .ToList();

            return r;
        }

        /*
         * WRITE:INVENTARIO
         * 
         * Write a new articulo to BD
         * 
         */
        public static bool DB_AddArticulo(Inventario item)
        {
            try
            {
                // Inserts the caller's object as it is. Any exception is logged and reported as
                // false.
                conn.Insert(item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }

        public static bool ArticuloADD(Inventario Item)
        {
            try
            {
                // The new Inventario is replaced by the argument straight away, so the caller's
                // own instance is what gets inserted. The same pattern recurs in the other ADD
                // methods below.
                Inventario item = new Inventario();
                item = Item;

                conn.Insert(item);


                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }

        public static List<Perdidas> GetPerdidas()
        {
            // Returns all losses, highest ID first.
            var r = conn.Query<Perdidas>("select * from Perdidas ORDER BY ID DESC")
                .Select(i => i)
                .ToList();

            return r;
        }

        /*
         * READ:CLIENTS
         * 
         * Read all clients from BD
         * 
         */
        public static List<Clients> GetClients()
        {
            // Returns every client, highest ID first; an exception is not caught.
            var r = conn.Query<Clients>("select * FROM Clients ORDER BY ID DESC")
                .Select(i => i)
                .ToList();

            return r;
        }

        /*
         * READ:INVOICE
         * 
         * Read all Invoice from BD
         * 
         */
        public static List<Invoice> GetInvoices()
        {
            // Returns every invoice, highest ID first.
            var r = conn.Query<Invoice>("select * from Invoice ORDER BY ID DESC")
                .Select(i => i)
                .ToList();

            return r;
        }

        /*
         * READ:SLOPE_INVOICE
         * 
         * Read slopes Invoice from BD
         * 
         */
        public static List<Invoice> GetSlopesInvoices()
        {
            // Returns unpaid invoices (paid 0), highest ID first. GetInvoicePendientes returns the
            // same rows sorted by Date.
            var r = conn.Query<Invoice>("SELECT * FROM Invoice WHERE paid='0' ORDER BY ID DESC")
                .Select(i => i)
                .ToList();

            return r;
        }

        /*
        * READ:USERS
        * 
        * Read all users from BD
        * 
        */
        public static List<Users> GetUsers()
        {
            var r = conn.Table<Users>()
                .Select(i => i)
                .ToList();

            return r;
        }

        public static Users GetUserByID(int ID)
        {
            // Returns null when no user has that ID. There is no try, so query errors reach the
            // caller.
            var users = conn.Table<Users>().FirstOrDefault(x => x.ID == ID);

            return users;
        }

        public static Clients GetClientLast()
        {
            try
            {
                // Returns the same row as GetLastClient and GetClientLastID: null when the table
                // is empty or on error.
                return conn.Table<Clients>().LastOrDefault();
            }
            catch(Exception)
            {
                return null;
            }
        }


        public static Clients GetClientByCode(string UserID)
        {
            try
            {
                // Matches the ClientID text, not the numeric ID. No match gives null, while an
                // exception gives a new empty Clients.
                var client = conn.Table<Clients>().FirstOrDefault(x => x.ClientID == UserID);

                return client;
            } 
            catch (Exception)
            {
                return new Clients();
            }
            
        }

        public static Clients GetClientByID(int UserID)
        {
            try
            {
                // Looks up by the numeric ID column. No match gives null; an exception gives a new
                // empty Clients.
                var client = conn.Table<Clients>().FirstOrDefault(x => x.ID == UserID);

                return client;
            }
            catch (Exception)
            {
                return new Clients();
            }

        }

        /**
         * CLIETNS
         * 
         */
        public static bool ClientADD(Clients client)
        {
            try
            {
                conn.Insert(client);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }

        public static bool ClientUpdate(Clients client)
        {
            try
            {
                // Get serves as an existence check: sqlite-net's Get throws when no row has that
                // primary key, and the catch reports false. The fetched copy is then replaced, so
                // Update writes every mapped column of the caller's object to the row with its ID.
                // Fields the caller left at their defaults therefore overwrite stored values. The
                // update methods below follow this same pattern.
                var item = conn.Get<Clients>(client.ID);

                 item = client;

                conn.Update(item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }

        public static Clients GetLastClient()
        {
            try
            {
                // Returns the last client row; null when the table is empty or on error.
                return conn.Table<Clients>().LastOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /**
         * USERS
         * 
         */
        public static bool UserUpdate(Users user)
        {
            try
            {
                // An ID that does not exist makes Get throw, so that case is logged through the
                // catch and returns false.
                var item = conn.Get<Users>(user.ID);

                if (item != null)
                {
                    item = user;

                    conn.Update(item);
                    return true;
                }
                else
                {
                    System.Console.WriteLine("No se puede actualizar, el usuario no existe.");
                    return false;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }

        /**
         * ARTICULO
         * 
         */
        public static bool ArticuloEdit(Inventario item)
        {
            try
            {
                // Keyed by Id, the primary key, not by ItemID. GetArticuloByItemID is the lookup
                // by ItemID.
                Inventario itm = conn.Get<Inventario>(item.Id);

                if (itm != null)
                {
                    itm = item;

                    conn.Update(itm);
                    return true;
                }
                else
                {
                    System.Console.WriteLine("No se puede actualizar el Articulo por que no existe.");
                    return false;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }


        public static bool UpdateArticulo(Inventario item)
        {
            try
            {
                // Performs the same primary-key update as ArticuloEdit, without its not-found
                // message.
                Inventario itm = conn.Get<Inventario>(item.Id);

                itm = item;

                conn.Update(itm);
                return true;

            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }

        public static Inventario GetArticulo(int id)
        {
            try
            {
                // Primary-key lookup. Get throws for a missing key, so a missing item returns null
                // through the catch.
                var item = conn.Get<Inventario>(id);

                return item;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static String GetArticuloDescription(int id)
        {
            try
            {
                // Returns an empty string when no item has that key or the query fails.
                return conn.Get<Inventario>(id).Description;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /*
         * DEL:ARTICULO
         * 
         * Del articulo from BD
         * 
         */
        public static bool DelArticulo(int id)
        {
            try
            {
                // sqlite-net's Delete by primary key returns the number of rows removed, and that
                // number is ignored here. So a key with no row still reports true, and false means
                // only that the call threw. Rows elsewhere that point at this item are not
                // touched.
                conn.Delete<Inventario>(id);
                return true;
            }
            catch (Exception)
            {
                return false;

            }
        }

        public static bool DelMovimiento(int id)
        {
            try
            {
                // Returns true even when no movement had that key; false only on an exception.
                conn.Delete<Movimiento>(id);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }


        public static bool DelCategory(int id)
        {
            try
            {
                // Items whose Category held this id keep that value. Afterwards GetCategoryName
                // returns an empty string for them, because the lookup finds nothing.
                conn.Delete<Categorias>(id);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        public static bool DelClient(int id)
        {
            try
            {
                // Invoices whose UserID referred to this client are left as they are.
                conn.Delete<Clients>(id);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }

        /*
         * DEL:USER
         * 
         * Del User from BD
         * 
         */
        public static bool DelUser(int id)
        {
            try
            {
                // Deletes by primary key; a missing ID still reports true.
                conn.Delete<Users>(id);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }


        /*
         * DEL:Historial
         * 
         * Del HistorialID from BD
         * 
         */
        public static bool DelHistorial(int id)
        {
            try
            {
                // Deletes by primary key; a missing ID still reports true.
                conn.Delete<Historial>(id);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }

        /*
         * DEL:Invoice
         * 
         * Del Invoice from BD
         * 
         */
        public static bool DelInvoice(int id)
        {
            try
            {
                // Only the Invoice row is removed. Historial, Abono and InvoiceHistory rows linked
                // by InvoiceID stay.
                conn.Delete<Invoice>(id);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }

        /*
         * DEL:Perdidas
         * 
         * Del Perdidas from BD
         * 
         */
        public static bool DelPerdidas(int id)
        {
            try
            {
                // Deletes by primary key; a missing ID still reports true.
                conn.Delete<Perdidas>(id);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }

        /*
         * WRITE:Users
         * 
         * Add a new user to BD
         * 
         */
        public static bool AddUser(Users user)
        {
            try
            {
                // The Password field is inserted as given. CheckPassword later accepts either a
                // HashPassword string or plain text.
                Users addUser = new Users();
                addUser = user;

                conn.Insert(addUser);

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }

        //Categorias

        public static Categorias GetCategory(int id)
        {
            try
            {
                // Returns null on no match and a new empty Categorias on error.
                var cat = conn.Table<Categorias>().FirstOrDefault(x => x.Id == id);

                return cat;
            }
            catch (Exception)
            {
                return new Categorias();
            }
        }

        public static string GetCategoryName(int catid)
        {

            try
            {
                // With no match, cat is null and reading Name throws, so a missing category
                // returns an empty string through the catch.
                var cat = conn.Table<Categorias>().FirstOrDefault(x => x.Id == catid);

                return cat.Name;
            }
            catch (Exception)
            {
                return "";
            }

        }

        public static List<Categorias> GetCategorias()
        {
            // Ordered by the Position column. The backticks only quote the identifiers.
            var r = conn.Query<Categorias>("SELECT * FROM `Categorias` ORDER BY `Position`")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Inventario> GetArticuloByCategory(int id, string order = "id", bool DESC = false)
        {
            try
            {

                // The direction comes only from the bool, so nothing the caller passes as text can
                // reach this part of the SQL.
                String OrderType = "DESC";

                if (DESC)
                {
                    OrderType = "DESC";
                }
                else
                {
                    OrderType = "ASC";
                }

                // A column name cannot be bound as a ? parameter, so it is pasted into the SQL
                // text. Only names made of letters, digits and underscores get through. Something
                // like "Price DESC", or an empty value, falls back to id.
                if (string.IsNullOrEmpty(order) || !order.All(c => char.IsLetterOrDigit(c) || c == '_'))
                {
                    order = "id";
                }

                // With order "Price" and DESC false, the text becomes ORDER BY Price ASC; the
                // category id is still bound through the ?.
                string orderScript = string.Format("SELECT * FROM Inventario WHERE Category=? ORDER BY {0} {1}", order, OrderType);

                // Query returns a List directly. A column that does not exist makes it throw, and
                // the catch then returns an empty list.
                var r = conn.Query<Inventario>(orderScript, id.ToString());

                return r;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("GetArticuloByCategory: " + e.Message);
                return new List<Inventario>();
            }
        }


        public static List<Inventario> GetAllArticulo()
        {
            try
            {
                // Returns the same rows as DB_ReadInventario, but errors give an empty list here
                // instead of throwing.
                var r = conn.Table<Inventario>()
                .Select(i => i)
                .ToList();

                return r;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("GetAllArticulo: " + e.Message);
                return new List<Inventario>();
            }

        }

        public static int GetArticuloByCount(int id)
        {
            // Loads the full rows of the category and counts them in memory.
            var r = conn.Query<Inventario>("SELECT * FROM Inventario WHERE Category = ?", id).Count();

            return r;
        }

        public static List<Invoice> GetInvoice(int ID)
        {
            try
            {
                // The ID is matched against UserID, and rows are sorted by InvoiceCode, highest
                // first.
                var r = conn.Query<Invoice>("SELECT * FROM Invoice WHERE UserID = ? ORDER BY InvoiceCode DESC", ID);

                return r;

            }
            catch (Exception) 
            {
                return new List<Invoice>() ;
            }

        }

        public static List<Invoice> GetInvoicePendientes()
        {
            try
            {
                // Returns unpaid invoices (paid 0) sorted by the Date column, newest first; an
                // empty list on error.
                var r = conn.Query<Invoice>("SELECT * FROM Invoice WHERE Paid='0' ORDER BY Date DESC");

                return r;

            }
            catch (Exception)
            {
                return new List<Invoice>();
            }

        }

        public static Boolean InvoiceUpdate(Invoice invoice)
        {
            try
            {
                // Uses the same Get-then-Update pattern: an unknown ID throws, is logged, and
                // returns false.
                var item = conn.Get<Invoice>(invoice.ID);

                item = invoice;

                conn.Update(item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("InvoiceUpdate: " + e.Message);
                return false;
            }
        }

        public static bool UpdateCategory(Categorias cat)
        {
            try
            {
                // Keyed by the category's Id. A missing Id throws in Get and returns false through
                // the catch.
                var item = conn.Get<Categorias>(cat.Id);

                if (item != null)
                {
                    item = cat;

                    conn.Update(item);
                    return true;
                }
                else
                {
                    System.Console.WriteLine("No se puede actualizar la categoria.");
                    return false;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("UpdateCategory: " + e.Message);
                return false;
            }
        }

        public static Invoice GetInvoiceByID(int ID)
        {
            try
            {
                // Returns null on no match and a new empty Invoice on error.
                var invoice = conn.Table<Invoice>().FirstOrDefault(x => x.ID == ID);

                return invoice;
            }
            catch (Exception)
            {
                return new Invoice();
            }
        }

        public static Invoice GetInvoiceByCode(string InvoiceID)
        {
            try
            {
                // Exact text match on InvoiceCode that returns only the first invoice. The int
                // overload instead returns every match as a list.
                var invoice = conn.Table<Invoice>().FirstOrDefault(x => x.InvoiceCode == InvoiceID);

                return invoice;
            }
            catch (Exception)
            {
                return new Invoice();
            }
        }

        public static List<Invoice> GetFilterInvoice(string text)
        {
            try
            {
                // Substring match on InvoiceCode; any % or _ in the text also act as LIKE
                // wildcards. It returns at most 20 rows, in no set order, and returns null, not an
                // empty list, when the query throws.
                var r = conn.Query<Invoice>("SELECT * FROM Invoice WHERE InvoiceCode LIKE ? LIMIT 20", "%" + text + "%")
                .Select(i => i)
                .ToList();

                return r;
            }
            catch(Exception)
            {
                return null;
            }
        }
        
        public static Invoice GetInvoiceLast()
        {
            try
            {
                // Returns the same row as GetLastInvoice: null when the table is empty, a new
                // empty Invoice on error.
                return conn.Table<Invoice>().LastOrDefault();
            }
            catch(Exception)
            {
                return new Invoice();
            }
        }


        public static Invoice GetLastInvoice()
        {
            try
            {
                return conn.Table<Invoice>().LastOrDefault();
            }
            catch (Exception)
            {
                return new Invoice();
            }
        }
        /**
         * INVOICE
         * 
         */
        public static bool InvoiceADD(Invoice invoice)
        {
            try
            {
                // Inserts the caller's object as it is; exceptions are logged and reported as
                // false.
                conn.Insert(invoice);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }


        public static List<Historial> GetItemsInvoice(int ID)
        {
            try
            {
                // Returns the Historial rows attached to one invoice through InvoiceID, or an
                // empty list on error.
                var r = conn.Query<Historial>("SELECT * FROM Historial WHERE InvoiceID = ?", ID);

                return r;

            }
            catch(Exception)
            {
                return new List<Historial>();
            }
        }

        public static Boolean InvoiceItemADD(Historial item)
        {
            try
            {
                Historial _item = new Historial();
                _item = item;

                conn.Insert(_item);

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }


        public static String GetItemInvoiceName(int ID)
        {
            try
            {
                // Queries by the ID column, then Find re-checks Id in memory. With no row, Find
                // returns null, reading Description throws, and the catch returns an empty string.
                var r = conn.Query<Inventario>("SELECT * FROM Inventario WHERE ID = ?", ID).Find(x => x.Id == ID);

                return r.Description;

            }
            catch (Exception) 
            {
                return "";
            }
            
        }


        /**
         * Business Configuration
         * 
         */
        public static Business GetBusiness()
        {
            try
            {
                // Uses the row count as the ID to fetch: with one Business row it asks for ID 1,
                // with three rows ID 3. If no row carries that ID, Find returns null and so does
                // the method. GetBusinessConfig instead takes whatever row comes last.
                int ID = conn.Table<Business>().Count();

                var r = conn.Query<Business>("SELECT * FROM Business WHERE ID = ?", ID).Find(x => x.ID == ID);

                return r;
            }
            catch(Exception)
            {
                return null;
            }
        }




        public static Boolean CategoryADD(Categorias item)
        {
            try
            {
                // Unlike most ADD methods, a failure here is not logged; it simply returns false.
                Categorias cat = new Categorias();
                cat = item;

                conn.Insert(cat);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        public static Boolean ExistCategory(int catID)
        {
            try
            {
                // Returns true when a row with that Id exists; false when none exists or the query
                // fails.
                if (conn.Table<Categorias>().FirstOrDefault(x => x.Id == catID) != null)
                {
 

                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch(Exception)
            {
                return false;
            }
        }

        /*
         * GET:CATEGORIA:COUNT
         * 
         * Count de Categorias from BD
         * 
         */
        public static int GetCategoryCount()
        {
            try
            {
                // Returns the Id of the last row, the same value as GetCategoryLastID, not a row
                // count. With categories of Id 1, 2 and 5 it gives 5. An empty table gives 0.
                return conn.Table<Categorias>().LastOrDefault().Id;
            }
            catch (Exception)
            {
                return 0;

            }
            
        }

        public static int GetCategoryLastID()
        {
            try
            {
                return conn.Table<Categorias>().LastOrDefault().Id;
            }
            catch (Exception)
            {
                return 0;

            }
        }

        public static Email GetEmailConfig()
        {
            // Returns the last Email row, or null when the table is empty. There is no try, so
            // errors reach the caller.
            return conn.Table<Email>().LastOrDefault();
        }

        public static Boolean SetEmailConfig(Email email)
        {
            try
            {
                // Keyed by the lowercase id property. A missing row makes Get throw, which is
                // logged, and the method returns false.
                var item = conn.Get<Email>(email.id);

                if (item != null)
                {
                    item = email;

                    conn.Update(item);
                    return true;
                }
                else
                {
                    System.Console.WriteLine("No se puede actualizar los datos de envio de correo.");
                    return false;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }

        public static Business GetBusinessConfig()
        {
            try
            {
                // Returns the last Business row, null when the table is empty, or a new empty
                // Business on error.
                return conn.Table<Business>().LastOrDefault();
            }
            catch(Exception)
            {
                return new Business();
            }
        }

        public static Boolean SetBusinessConfig(Business business)
        {
            try
            {
                // Keyed by ID. The whole caller object replaces the stored business row.
                var item = conn.Get<Business>(business.ID);

                if (item != null)
                {
                    item = business;

                    conn.Update(item);
                    return true;
                }
                else
                {
                    System.Console.WriteLine("No se puede actualizar los datos del negocio.");
                    return false;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }

        public static Config ConfigRead()
        {
            try
            {
                // Returns the last Config row. An empty table gives null, while an exception is
                // logged and gives a new default Config.
                return conn.Table<Config>().LastOrDefault();
            }
            catch(Exception e)
            {
                System.Console.WriteLine("ConfigRead: " + e);
                return new Config();
            }
        }

        public static Boolean ConfigSave(Config config)
        {
            try
            {
                // Keyed by Id. Every column of the passed Config is written, so fields the caller
                // did not fill overwrite the stored values.
                var item = conn.Get<Config>(config.Id);

                if (item != null)
                {
                    item = config;

                    conn.Update(item);
                    return true;
                }
                else
                {
                    System.Console.WriteLine("No se puede actualizar la configuracion.");
                    return false;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("ConfigSave: " + e.Message);
                return false;
            }
        }

        /*
         * Get Invoices by Day
         * 
         */
        public static List<Invoice> InvoiceForDate(string date)
        {
            try
            {
                // AND binds tighter than OR, so this reads as (that day AND paid 1) OR (that day
                // AND paid 3). The same date is bound twice because each branch has its own ?.
                var r = conn.Query<Invoice>("SELECT * FROM Invoice WHERE Fecha= date(?) AND paid='1' OR Fecha= date(?) AND paid='3'", date, date)
                .Select(i => i)
                .ToList();

                return r;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Error [InvoiceForDate]: " + e);

                return new List<Invoice>();
            }
        }

        /*
         * Get Invoices by Day With Operations
         * 
         */
        public static List<Invoice> InvoiceForHistoryDate(string date)
        {
            try
            {
                // Four OR branches, each for the given day with total above 0: paid 1 or paid 3,
                // each combined with isabono being NULL or false. The IS NULL branches are needed
                // because NOT NULL is itself NULL in SQL and would drop those rows. The date is
                // bound four times, once per ?.
                var r = conn.Query<Invoice>("SELECT * FROM Invoice WHERE Fecha=date(?) AND total>'0' AND paid='1' AND isabono is NULL OR Fecha=date(?) AND total>'0' AND paid='3' AND isabono is NULL OR Fecha = date(?) AND total>'0' AND paid='1' AND NOT isabono OR Fecha=date(?) AND total>'0' AND paid='3' AND NOT isabono", date, date, date, date)
                .Select(i => i)
                .ToList();

                return r;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Error [InvoiceForDate]: " + e);

                return new List<Invoice>();
            }
        }


        public static List<Invoice> InvoiceForDateRange(string sdate, string edate)
        {
            // BETWEEN includes both ends. The bounds are compared as given, not passed through
            // date() as in the other date queries. Only paid 1 rows are returned, and no try wraps
            // this call.
            var r = conn.Query<Invoice>("SELECT * FROM invoice WHERE fecha BETWEEN ? AND ? AND paid='1'", sdate, edate)
                .Select(i => i)
                .ToList();

            return r;

        }

        public static List<Movimiento> GetMovimientos()
        {
            // Returns every movement, highest MovimientoID first.
            var r = conn.Query<Movimiento>("select * from Movimiento ORDER BY MovimientoID DESC")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Movimiento> GetGastosMovimientos()
        {
            // Keeps movements whose consepto is neither 0 nor 1. strftime('%s', ...) turns Fecha
            // into Unix seconds for the sort; a Fecha SQLite cannot read as a date becomes NULL,
            // and those rows sort last in DESC order.
            var r = conn.Query<Movimiento>("select * from Movimiento WHERE consepto !='0' AND consepto !='1' ORDER BY strftime('%s', Fecha)  DESC")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Invoice> GetReembolsosByDate(string date1, string date2)
        {
            // Both ends of the range are inclusive and only paid 3 rows are returned. SQLite
            // accepts == as plain equality.
            var r = conn.Query<Invoice>("select * from Invoice WHERE Fecha >= date(?) AND Fecha <= date(?) AND Paid =='3' ORDER BY strftime('%s', Fecha)  DESC", date1, date2)
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Invoice> GetPromocionesByDate(string date1, string date2)
        {
            // Returns paid 1 invoices in the range that carry a Promocion above 0.
            var r = conn.Query<Invoice>("select * from Invoice WHERE Fecha >= date(?) AND Fecha <= date(?) AND Paid =='1' AND Promocion > '0' ORDER BY strftime('%s', Fecha)  DESC", date1, date2)
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Movimiento> GetGastosByDate(string date1, string date2)
        {

            // Same consepto filter as GetGastosMovimientos, limited to an inclusive date range.
            var r = conn.Query<Movimiento>("select * from Movimiento WHERE Fecha >= date(?) AND Fecha <= date(?) AND consepto !='0' AND consepto !='1' ORDER BY strftime('%s', Fecha)  DESC", date1, date2)
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Movimiento> GetALLGastosByDate(string date1, string date2)
        {

            // Runs the same query as GetGastosByDate and returns the same rows.
            var r = conn.Query<Movimiento>("select * from Movimiento WHERE Fecha >= date(?) AND Fecha <= date(?) AND consepto !='0' AND consepto !='1' ORDER BY strftime('%s', Fecha)  DESC", date1, date2)
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Movimiento> GetMovimientosByDate(string date1, string date2)
        {

            // Returns every movement in the inclusive range, whatever its consepto.
            // GetSaldosByDate runs the same query.
            var r = conn.Query<Movimiento>("select * from Movimiento WHERE Fecha >= date(?) AND Fecha <= date(?) ORDER BY strftime('%s', Fecha) DESC", date1, date2)
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Movimiento> GetIngresosByDate(string date1, string date2)
        {

            // The opposite of the gastos filter: only consepto 1 rows in the range.
            var r = conn.Query<Movimiento>("select * from Movimiento WHERE Fecha >= date(?) AND Fecha <= date(?) AND consepto = '1' ORDER BY strftime('%s', Fecha) DESC", date1, date2)
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Movimiento> GetSaldosByDate(string date1, string date2)
        {
            // Runs the same query and returns the same rows as GetMovimientosByDate.
            var r = conn.Query<Movimiento>("select * from Movimiento WHERE Fecha >= date(?) AND Fecha <= date(?) ORDER BY strftime('%s', Fecha) DESC", date1, date2)
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Invoice> GetGananciasByDate(string date1, string date2)
        {
            // Selects invoices in the range whose Ganancia is above 0, with no filter on paid
            // status.
            var r = conn.Query<Invoice>("select * FROM Invoice WHERE Fecha >= date(?) AND  Fecha <= date(?) AND Ganancia > '0' ORDER BY strftime('%s', Fecha) DESC", date1, date2)
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Invoice> GetInvoiceByDate(string date1, string date2)
        {
            // Returns every invoice in the inclusive range, whatever its paid status.
            var r = conn.Query<Invoice>("select * FROM Invoice WHERE Fecha >= date(?) AND  Fecha <= date(?) ORDER BY strftime('%s', Fecha)  DESC", date1, date2)
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Invoice> GetInvoicePayedByDate(string date1, string date2)
        {
            // Same range as GetInvoiceByDate, but only paid 1 rows.
            var r = conn.Query<Invoice>("select * FROM Invoice WHERE Fecha >= date(?) AND  Fecha <= date(?) AND paid='1' ORDER BY strftime('%s', Fecha) DESC", date1, date2)
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Invoice> GetImpuestosByDate(string date1, string date2)
        {

            // Returns paid 1 invoices in the range whose Impuesto is above 0.
            var r = conn.Query<Invoice>("select * FROM Invoice WHERE Fecha >= date(?) AND  Fecha <= date(?) AND paid='1' AND Impuesto>'0' ORDER BY strftime('%s', Fecha) DESC", date1, date2)
                .Select(i => i)
                .ToList();

            return r;
        }


        public static List<Clients> FilterClientByString(string text)
        {
            // The search text is bound twice, once per ?, so it can match either Name or Phone. At
            // most 20 rows are returned.
            var r = conn.Query<Clients>
                ("SELECT * FROM Clients WHERE Name LIKE ? OR Phone LIKE ? LIMIT 20", "%" + text + "%", "%" + text + "%")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Clients> FilterClientByName(string text)
        {
            // Substring search on Name only, capped at 20 rows.
            var r = conn.Query<Clients>
                ("SELECT * FROM Clients WHERE Name LIKE ? LIMIT 20", "%" + text + "%")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Inventario> FilterArticuloByName(string text)
        {
            // Searches Description with no Child filter, so sub-items are returned too.
            var r = conn.Query<Inventario>
                ("SELECT * FROM Inventario WHERE Description LIKE ? LIMIT 20", "%" + text + "%")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Inventario> FilterArticulo(string text)
        {
            // AND binds before OR, so both branches repeat Child='0' to keep it on the Codigo
            // match as well. LIMIT 20 applies to the combined result.
            var r = conn.Query<Inventario>
                ("SELECT * FROM Inventario WHERE Child='0' AND Description LIKE ? OR Child='0' AND Codigo LIKE ? LIMIT 20", "%" + text + "%", "%" + text + "%")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Inventario> FilterForSubArticulo(string text)
        {
            // Same shape as FilterArticulo with TypeUnit 0 added to both branches. As in
            // FilterArticulo, every condition is repeated per branch because AND binds before OR.
            var r = conn.Query<Inventario>
                ("SELECT * FROM Inventario WHERE TypeUnit='0' AND Child='0' AND Description LIKE ? OR TypeUnit='0' AND Child='0' AND Codigo LIKE ? LIMIT 20", "%" + text + "%", "%" + text + "%")
                .Select(i => i)
                .ToList();

            return r;
        }


        public static List<Movimiento> MovimientoForDays(int days)
        {
            try
            {
                // days becomes a date() modifier: -7 gives "-7 days", seven days before today. A
                // positive value points into the future, so only rows dated after today would
                // match. SQLite's 'now' is UTC. The comparison is between texts, which orders
                // correctly for Fecha values in the YYYY-MM-DD form that date() produces.
                var r = conn.Query<Movimiento>
                    ("SELECT * FROM Movimiento WHERE Fecha >= date('now', ?) ORDER BY strftime('%s', Fecha) DESC", days + " days")
                    .Select(i => i)
                    .ToList();

                return r;
            }catch(Exception)
            {
                return new List<Movimiento>();
            }
        }

        public static List<Movimiento> MovimientoForMoths(int months)
        {
            try
            {
                // Same construction with a month modifier, for example -3 giving "-3 month". These
                // results are ordered by MovimientoID, not by date.
                var r = conn.Query<Movimiento>
                    ("SELECT * FROM Movimiento WHERE Fecha >= date('now', ?) ORDER BY MovimientoID DESC", months + " month")
                    .Select(i => i)
                    .ToList();
                return r;
            } catch(Exception)
            {
                return new List<Movimiento>();
            }
        }

        public static List<Movimiento> MovimientoForYears(int years)
        {
            try
            {
                // Same construction with a years modifier, for example -1 giving "-1 years".
                var r = conn.Query<Movimiento>
                ("SELECT * FROM Movimiento WHERE Fecha >= date('now', ?) ORDER BY MovimientoID DESC", years + " years")
                .Select(i => i)
                .ToList();

                return r;
            } catch(Exception)
            {
                return new List<Movimiento>();
            }
        }



        public static bool MovimientoADD(Movimiento Item)
        {
            try
            {
                // The caller's instance is the one inserted; a failure is logged with the
                // exception message.
                Movimiento item = new Movimiento();
                item = Item;

                conn.Insert(item);

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("MovimientoADD" + e.Message);
                return false;
            }
        }

        public static bool MovimientoExist(String date, int consepto=1)
        {

            try
            {
                // SQL matches the day through date(?), but Find then requires Fecha to equal the
                // passed text exactly. If the stored form differs, or nothing matched, result is
                // null and reading Consepto throws; the catch turns that into false.
                var result = conn.Query<Movimiento>
                    ("SELECT * FROM Movimiento WHERE Fecha = date(?) AND Consepto=?", date, consepto.ToString())
                    .Find(x => x.Fecha == date);

                // Repeats the consepto filter already applied in SQL. The default of 1 looks for
                // the same kind of row that GetIngresosByDate returns.
                if (result.Consepto == consepto)
                {
                    System.Console.WriteLine("Exist: " + true);
                    return true;
                }
                    
            } catch (Exception)
            {
                System.Console.WriteLine("Exist: " + false);
                return false;
            }

            System.Console.WriteLine("Exist: " + false);
            return false;
        }

        public static bool MovimientoUpdate(Movimiento movimiento)
        {
            try
            {
                // Keyed by the row ID, not MovimientoID. A missing row throws in Get and returns
                // false.
                var item = conn.Get<Movimiento>(movimiento.ID);

                if (item != null)
                {
                    item = movimiento;
                    conn.Update(item);
                    return true;
                } return false;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("MovimientoUpdate: " + e.Message);
                return false;
            }
        }

        public static Movimiento GetMovimientoByID(int ID)
        {
            try
            {
                // Returns null when no row has that ID and a new empty Movimiento on error.
                var r = conn.Query<Movimiento>
                    ("SELECT * FROM Movimiento WHERE ID = ?", ID)
                    .FirstOrDefault();

                return r;
            }
            catch (Exception)
            {
                return new Movimiento();
            }
        }

        public static Movimiento GetMovimientoByDate(string Date)
        {
            try
            {
                // Returns the first movement of that day in no set order, or null when there is
                // none.
                var r = conn.Query<Movimiento>
                    ("SELECT * FROM Movimiento WHERE Fecha = date(?)", Date)
                    .FirstOrDefault();
                return r;
            }
            catch (Exception)
            {
                return new Movimiento();
            }

        }


        /*
        * PERDIDAS
        * 
        */

       /*
        * Add Items to Perdipas
        * 
        */
        public static bool PerdidasADD(Perdidas Item)
        {
            try
            {
                // The caller's instance is inserted; failures are logged and reported as false.
                Perdidas item = new Perdidas();
                item = Item;

                conn.Insert(item);

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("PerdidasADD" + e.Message);
                return false;
            }
        }

        public static bool PerdidasUpdate(Perdidas item)
        {
            try
            {
                // Keyed by ID; a missing row throws in Get and ends as false.
                var it = conn.Get<Perdidas>(item.ID);

                if (it != null)
                {
                    it = item;
                    conn.Update(it);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("PerdidasUpdate: " + e.Message);
                return false;
            }
        }


        /*
        * REPORTS
        * 
        */
        public static List<ReportsCategory> GetAllReportCategory()
        {
            // Includes every system category even when Show is off, so all six seeded rows appear
            // here.
            var r = conn.Query<ReportsCategory>("SELECT * FROM ReportsCategory WHERE Show='1' OR System='1' ORDER BY ID ASC")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<ReportsCategory> GetReportCategory()
        {
            // Returns only categories with Show on, lowest ID first.
            var r = conn.Query<ReportsCategory>("SELECT * FROM ReportsCategory WHERE Show='1' ORDER BY ID ASC")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<ReportsCategory> GetActiveReportCategory()
        {
            // Returns categories that are both shown and Active.
            var r = conn.Query<ReportsCategory>("SELECT * FROM ReportsCategory WHERE Show='1' AND Active='1' ORDER BY ID ASC")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static ReportsCategory GetReportCategory(int id)
        {
            // Finds the row by CategoryID. A missing category gives a new empty ReportsCategory
            // instead of null, and errors are not caught.
            var category = conn.Table<ReportsCategory>()
                .FirstOrDefault(x => x.CategoryID == id);

            if (category != null)
            {
                return category;
            }

            return new ReportsCategory();
        }


        public static bool ReportCategoryADD(ReportsCategory Item)
        {
            try
            {
                // The caller's instance is inserted; failures are logged and reported as false.
                ReportsCategory item = new ReportsCategory();
                item = Item;

                conn.Insert(item);

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("ReportsCategory: " + e.Message);
                return false;
            }
        }

        /**
         * GET
         * CATEGORIES
         * 
         * */

        public static int GetReportCategoryLast()
        {
            try
            {
                // Returns the CategoryID of the last row. With only the six seeded rows it is 5.
                // An empty table or an error gives 0.
                return conn.Table<ReportsCategory>().LastOrDefault().CategoryID;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static bool ReportCategoryUpdate(ReportsCategory item)
        {
            try
            {
                // Keyed by Id, the row key, not CategoryID.
                var it = conn.Get<ReportsCategory>(item.Id);

                if (it != null)
                {
                    it = item;
                    conn.Update(it);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("ReportCategoryUpdate: " + e.Message);
                return false;
            }
        }


        public static List<Inventario> GetTopSelling()
        {
            // Returns items sold at least once, highest Count first.
            var r = conn.Query<Inventario>("SELECT * FROM Inventario WHERE Count > '0' ORDER BY Count DESC")
                .Select(i => i)
                .ToList();

            return r;
        }

        /**
         * GETLOGS
         * 
         */
        public static List<Logs> LogsRead()
        {
            try
            {
                // Returns all log entries, newest id first, or an empty list on error.
                var r = conn.Query<Logs>("SELECT * FROM Logs ORDER BY id DESC")
                .Select(i => i)
                .ToList();

                return r;
            }
            catch (Exception)
            {
                return new List<Logs>();
            }
        }


        public static bool LOG(Logs Item)
        {
            try
            {
                    // The caller's instance is inserted; a failure is printed to the console and
                    // reported as false.
                    Logs item = new Logs();
                    item = Item;

                    conn.Insert(item);

                    return true;

            }
            catch (Exception e)
            {
                System.Console.WriteLine("LOG: " + e.Message);
                return false;
            }
        }

        public static bool ClearLogs()
        {
            try
            {
                // Removes every Logs row; false only when the call throws.
                conn.DeleteAll<Logs>();
                return true;
            }
            catch (Exception)
            {
                return false;

            }
        }

        /**
         * GET AbonosBy Invoice ID
         * 
         */
        public static List<Abono> GetAbonos(int InvoiceID)
        {
            // Returns the abonos of one invoice, newest id first. GetAbonosByOrder returns the
            // same rows oldest first.
            var r = conn.Query<Abono>("SELECT * FROM Abono WHERE InvoiceID= ? ORDER BY id DESC", InvoiceID.ToString())
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Abono> GetAbonosByDate(string date)
        {
            // Returns the rows whose Date equals date() of the argument, newest id first.
            var r = conn.Query<Abono>("SELECT * FROM Abono WHERE Date=date(?) ORDER BY id DESC", date)
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Abono> GetAbonosByOrder(int InvoiceID)
        {
            // Returns the same rows as GetAbonos, in ascending id order.
            var r = conn.Query<Abono>("SELECT * FROM Abono WHERE InvoiceID= ? ORDER BY id ASC", InvoiceID.ToString())
                .Select(i => i)
                .ToList();

            return r;
        }

        public static bool AbonoADD(Abono Item)
        {
            try
            {
                // The caller's instance is inserted; failures are logged and reported as false.
                Abono item = new Abono();
                item = Item;

                conn.Insert(item);

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("AbonoADD" + e.Message);
                return false;
            }
        }

        public static bool DelAbono(int id)
        {
            try
            {
                // Deletes by primary key; a missing id still reports true.
                conn.Delete<Abono>(id);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;

            }
        }

        public static Inventario GetArticuloByCode(string code)
        {
            try
            {
                // Exact text match on Codigo, so "1" does not find "00000001". Returns null on no
                // match or error.
                var r = conn.Query<Inventario>("SELECT * FROM Inventario WHERE Codigo=?", code)
                .FirstOrDefault();

                return r;
            }
            catch(Exception e)
            {
                System.Console.WriteLine("[GetArticuloByCode] " + e);
                return null;
            }

        }

        public static Inventario GetArticuloByItemID(int itemID)
        {
            try
            {
                // Looks up by ItemID, not the primary key Id. Returns null on no match or error.
                var r = conn.Table<Inventario>().FirstOrDefault(x => x.ItemID == itemID);

                return r;
            }
            catch (Exception)
            {
                return null;
            }

        }

        public static String GetArticuloNameByItemID(int itemID)
        {
            try
            {
                // With no match, reading Description throws and the catch returns null.
                var r = conn.Table<Inventario>().FirstOrDefault(x => x.ItemID == itemID).Description;

                return r;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /** Promociones */
        public static List<Promociones> GetPromotions()
        {
            // Returns every promotion; no try, so errors reach the caller.
            return conn.Table<Promociones>().ToList();
        }

        public static bool PromotionADD(Promociones Item)
        {
            try
            {
                // The caller's instance is inserted; a failure is logged with the exception
                // message.
                Promociones item = new Promociones();
                item = Item;

                conn.Insert(item);

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("PromoADD" + e.Message);
                return false;
            }
        }

        public static bool DelPromotion(int id)
        {
            try
            {
                // Deletes by primary key; a missing id still reports true.
                conn.Delete<Promociones>(id);

                return true;
            } catch(Exception)
            {
                return false;
            }

        }

        public static bool UpdatePromocion(Promociones item)
        {
            try
            {
                // Keyed by the lowercase id. A missing row throws in Get and returns false.
                var it = conn.Get<Promociones>(item.id);

                if (it != null)
                {
                    it = item;

                    conn.Update(it);
                    return true;
                }
                else
                {
                    System.Console.WriteLine("No se puede actualizarla promocion por que no existe.");
                    return false;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }

        public static bool isUsePromotion(String code)
        {
            try
            {
                // Returns true whenever a promotion with that PromoID exists, whatever its Use
                // flag or Date. isPromotionValid is the one that checks both.
                var r = conn.Query<Promociones>("SELECT * FROM Promociones WHERE PromoID=?", code)
                .Find(x => x.PromoID == code);

                if (r != null)
                {
                    return true;

                } 
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("[GetPromotionByCode] " + e);

                return false;
            }
        }

        /**
         * CUPONES
         */
        public static Boolean isPromotionValid(String code)
        {
            try
            {
                // Fetches the promotion by PromoID. Find re-checks the code in memory, so a
                // missing code leaves r null.
                var r = conn.Query<Promociones>("SELECT * FROM Promociones WHERE PromoID=?", code)
                .Find(x => x.PromoID == code);

                if(r != null)
                {
                    // Date must match Globals.FormatDate exactly. Any other form throws
                    // FormatException, which the catch turns into false.
                    DateTime dte = DateTime.ParseExact(r.Date, Globals.FormatDate, CultureInfo.InvariantCulture);
                    // Compares now with the promotion date plus one day. A Date holding only a day
                    // parses to midnight at its start, so the code stays valid until midnight at
                    // the end of that day.
                    int result = DateTime.Compare(DateTime.Now, dte.AddDays(1));

                    System.Console.WriteLine("Result: " + result);

                    // A result of 0 or less means not yet expired. An expired code skips this
                    // block and reaches the final return false.
                    if (result <= 0)
                    {
                        // An unexpired code that is already marked Use is refused.
                        if (r.Use)
                        {
                            return false;
                        } else
                        {
                            return true;
                        }
                    }
                } else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("[GetPromotionByCode] " + e);

                return false;
            }

            return false;
        }

        

        public static Promociones GetPromotionByCode(String code)
        {
            try
            {
                // Returns the matching promotion, or null when the code is unknown or the query
                // fails.
                var r = conn.Query<Promociones>("SELECT * FROM Promociones WHERE PromoID=?", code)
                .Find(x => x.PromoID == code);

                return r;
            } catch(Exception e)
            {
                System.Console.WriteLine("[GetPromotionByCode] " + e);

                return null;
            }

        }

        public static DateTime GetBackupTime()
        {
            try
            {
                // Parses BackupDate with the current culture, the same culture BackupTimeUpdate
                // used to write it with ToString(). A missing Config row, a null value or
                // unreadable text all give DateTime.Now.
                var item = conn.Table<Config>().LastOrDefault();
                return DateTime.Parse(item.BackupDate);

            } catch(Exception)
            {
                return DateTime.Now;
            }
            
        }

        public static Boolean BackupTimeUpdate(DateTime time)
        {
            try
            {
                // Unlike the other update methods, this one reads the stored row and changes only
                // BackupDate, so the rest of the configuration stays as stored. An empty Config
                // table throws here and returns false.
                var item = conn.Table<Config>().LastOrDefault();
                var conf = conn.Get<Config>(item.Id);

                if (conf != null)
                {
                    conf.BackupDate = time.ToString();

                    conn.Update(conf);

                    return true;
                }

            }
            catch (Exception e)
            {
                System.Console.WriteLine("[FreeTimeUpdate]: " + e.Message);
                return false;
            }
            return false;
        }


        /**
         * PROVEEDORES
         * 
         */
        public static List<Proveedor> GetProveedores()
        {
            // Returns every supplier; errors are not caught.
            var r = conn.Query<Proveedor>("select * from Proveedor")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static Proveedor GetProveedorByName(String name)
        {
            // Case-insensitive name lookup that returns the first match or null; there is no try.
            return conn.Table<Proveedor>().FirstOrDefault(x => x.Name.ToLower() == name.ToLower());

        }

        public static List<ProveedorInventary> GetInventaryFromProveedor(int ProveedorID)
        {
            // Returns the supplier's item rows, with ProveedorID bound as text.
            var r = conn.Query<ProveedorInventary>("select * from ProveedorInventary WHERE proveedorID=?", ProveedorID.ToString())
                .Select(i => i)
                .ToList();

            return r;
        }

        public static ProveedorInventary GetItemFromProveedor(int ProveedorID, int ItemID)
        {
            // Both proveedorID and itemID must match; returns the first such row or null.
            return conn.Table<ProveedorInventary>().FirstOrDefault(x => x.proveedorID == ProveedorID && x.itemID == ItemID);

        }

        public static void DropTableFromProveedor()
        {
            // Drops the whole table with its rows. Every ProveedorInventary method fails until
            // CreateTable runs again, as DB_Create does.
            conn.DropTable<ProveedorInventary>();
        }

        public static Boolean ItemProveedorADD (ProveedorInventary Item)
        {
            try
            {
                // Inserts the caller's object; failures are logged and reported as false.
                conn.Insert(Item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("ProveedorInventary: " + e.Message);
                return false;
            }
        }

        public static Boolean ItemProveedorUpdate(ProveedorInventary item)
        {
            try
            {
                // Get only checks that the row exists; the caller's item is then written as it is.
                // A missing ID throws and ends as false.
                var it = conn.Get<ProveedorInventary>(item.ID);

                if (it != null)
                {
                    conn.Update(item);

                    return true;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("[ItemProveedorUpdate]: " + e.Message);
                return false;
            }
            return false;
        }

        public static ProveedorInventary GetLastItem()
        {
            // Returns the last row, or null when the table is empty; errors are not caught.
            return conn.Table<ProveedorInventary>().LastOrDefault();
        }

        public static Boolean ProveedorADD(Proveedor item)
        {
            try
            {
                // Inserts the caller's object; failures are logged and reported as false.
                conn.Insert(item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("ProveedorADD: " + e.Message);
                return false;
            }
        }

        public static Proveedor GetLastProveedor()
        {
            // Returns the last supplier row, or null when the table is empty.
            return conn.Table<Proveedor>().LastOrDefault();
        }

        public static Proveedor GetProveedorByID(int ID)
        {
            // Returns the supplier with that ID, or null; there is no try.
            return conn.Table<Proveedor>().FirstOrDefault(x => x.ID == ID);
        }

        public static Boolean ProveedorUpdate(Proveedor item)
        {
            try
            {
                // Get confirms the row exists before the caller's object is written over it.
                var it = conn.Get<Proveedor>(item.ID);

                if (it != null)
                {
                    conn.Update(item);

                    return true;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("[ProveedorUpdate]: " + e.Message);
                return false;
            }
            return false;
        }


        public static bool InvoiceProveedorExist(int ProveddorID, String invoiceCode)
        {
            try
            {
                // A match needs the same supplier and the same invoice code ignoring case, so the
                // same code under another supplier does not count.
                if (conn.Table<InvoiceProveedor>().FirstOrDefault(x => x.ProveedorID == ProveddorID && x.InvoiceCode.ToLower() == invoiceCode.ToLower()) != null)
                {
                    System.Console.WriteLine("Invoice: Exist.");
                    return true;
                }

            }
            catch (Exception)
            {
                return false;

            }

            return false;
        }

        public static Boolean ProveedorInvoiceADD(InvoiceProveedor item)
        {
            try
            {
                // Inserts the supplier invoice; failures are logged and reported as false.
                conn.Insert(item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("ProveedorADD: " + e.Message);
                return false;
            }
        }


        /**
         * Divisas
         * 
         */
        public static List<Divisa> GetDivisas()
        {
            // Returns every currency row, active or not.
            var r = conn.Query<Divisa>("select * from Divisa")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static List<Divisa> GetActiveDivisas()
        {
            // Returns only currencies whose Active column is 1.
            var r = conn.Query<Divisa>("select * FROM Divisa WHERE Active=1")
                .Select(i => i)
                .ToList();

            return r;
        }

        public static Divisa GetDivisaByCurrency(String Currency)
        {
            // Both sides are upper-cased, so "usd" finds the USD row. Returns null on no match;
            // errors are not caught.
            return conn.Table<Divisa>().FirstOrDefault(x => x.Currency.ToUpper() == Currency.ToUpper());

        }

        public static Boolean DivisaADD(Divisa item)
        {
            try
            {
                // Inserts the caller's object; failures are logged and reported as false.
                conn.Insert(item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("DivisaADD: " + e.Message);
                return false;
            }
        }

        public static Boolean DivisaUpdate(Divisa item)
        {
            try
            {
                // Keyed by the lowercase id. A missing row throws in Get and ends as false.
                var it = conn.Get<Divisa>(item.id);

                if (it != null)
                {
                    conn.Update(item);

                    return true;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("[DivisaUpdate]: " + e.Message);
                return false;
            }
            return false;
        }

        public static Boolean TraspasoADD(Traspasos invoice)
        {
            try
            {
                // Inserts the caller's object; failures are logged and reported as false.
                conn.Insert(invoice);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }

        public static Boolean TraspasoUpdate(Traspasos invoice)
        {
            try
            {
                // Uses the same Get-then-Update pattern: an unknown ID throws, is logged, and
                // returns false.
                var item = conn.Get<Traspasos>(invoice.ID);

                item = invoice;

                conn.Update(item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("TraspasosUpdate: " + e.Message);
                return false;
            }
        }

        public static int GetTraspasoNumber()
        {
            try
            {
                // Converts the last TraspasoCode to an int the same way GetInvoiceNumber does,
                // with 0 for a null code, an empty table or unreadable text.
                return Convert.ToInt32(conn.Table<Traspasos>().LastOrDefault().TraspasoCode);

            }
            catch (Exception)
            {

                return 0;
            }
        }

        public static int GetTraspasoLastID()
        {
            try
            {
                // Returns the ID of the last transfer row, or 0 when there is none.
                return conn.Table<Traspasos>().LastOrDefault().ID;
            }
            catch (Exception)
            {
                return 0;
            }

        }

        public static Boolean TraspasoItemADD(TraspasoHistorial item)
        {
            try
            {
                // The caller's instance is inserted; failures are logged and reported as false.
                TraspasoHistorial _item = new TraspasoHistorial();
                _item = item;

                conn.Insert(_item);

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }


        /***
         * DEVICE
         * 
         */
        public static Boolean DeviceUpdate(String device)
        {
            try
            {
                // Changes only DeviceInfo on the row with key 1. Get throws when that row is
                // missing, and the catch returns false.
                var item = conn.Get<PrinterDevice>(1);

                item.DeviceInfo = device;

                conn.Update(item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }

        /*
         * Comisiones
         * 
         */
        public static List<UsersComisiones> GetComisionesByUserID (int UserID)
        {
            // Returns the commission settings of one user, with UserID bound as text.
            var r = conn.Query<UsersComisiones>("select * FROM UsersComisiones WHERE UserID=?", UserID.ToString())
                .Select(i => i)
                .ToList();

            return r;
        }

        public static Boolean ComisionSet(UsersComisiones item)
        {
            try
            {
                // Inserts without checking for an existing row with the same UserID and ItemID.
                // With duplicates, GetComisionByUserID returns only the first.
                UsersComisiones _item = new UsersComisiones();
                _item = item;

                conn.Insert(_item);

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }

        public static bool DelComisionItem(int id)
        {
            try
            {
                // Removes a UsersComisiones row by primary key; a missing id still reports true.
                conn.Delete<UsersComisiones>(id);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static UsersComisiones GetComisionByUserID(int UserID, int ItemID)
        {
            // Both UserID and ItemID must match; returns null when there is no such row.
            return conn.Table<UsersComisiones>().FirstOrDefault(x => x.UserID == UserID && x.ItemID == ItemID);

        }

        public static List<ComisionsHistorial> GetComisionesHistorialByUserID(int UserID, string date)
        {
            // Returns the commission entries of one user for a single day, with the date passed
            // through date().
            var r = conn.Query<ComisionsHistorial>("select * FROM ComisionsHistorial WHERE UserID=? AND Date=date(?)", UserID.ToString(), date)
                .Select(i => i)
                .ToList();

            return r;
        }

        public static Boolean ComisionToUser(ComisionsHistorial item)
        {
            try
            {
                // The caller's instance is inserted; failures are logged and reported as false.
                ComisionsHistorial _item = new ComisionsHistorial();
                _item = item;

                conn.Insert(_item);

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }

        public static bool DelComision(int id)
        {
            try
            {
                // Removes from ComisionsHistorial, not from UsersComisiones as DelComisionItem
                // does.
                conn.Delete<ComisionsHistorial>(id);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /**
         * Invoices Histories
         * 
         */
        public static List<InvoiceHistory> GetInvoiceHistorial(int InvoiceID)
        {
            // Returns the history entries of one invoice, with InvoiceID bound as text.
            var r = conn.Query<InvoiceHistory>("select * FROM InvoiceHistory WHERE InvoiceID=?", InvoiceID.ToString())
                .Select(i => i)
                .ToList();

            return r;
        }

        public static Boolean InvoiceHistoryAdd(InvoiceHistory item)
        {
            try
            {
                // The caller's instance is inserted; failures are logged and reported as false.
                InvoiceHistory _item = new InvoiceHistory();
                _item = item;

                conn.Insert(_item);

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }

        public static bool CotizacionAdd(Cotizaciones item)
        {
            try
            {
                // Inserts the caller's object; failures are logged and reported as false.
                conn.Insert(item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("ComboHistorialAdd: " + e.Message);
                return false;
            }
        }

        public static Boolean CotizacionDelete(int id)
        {
            try
            {
                // Deletes by primary key; a missing id still reports true.
                conn.Delete<Cotizaciones>(id);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static Cotizaciones GetCotizacionLast()
        {
            try
            {
                // Returns the last quotation row, or null when the table is empty or on error.
                return conn.Table<Cotizaciones>().LastOrDefault();
            }
            catch (Exception)
            {
                return null;

            }
        }

        public static List<Cotizaciones> GetCotizaciones()
        {
            try
            {
                // Returns every quotation, or an empty list on error.
                var r = conn.Query<Cotizaciones>("SELECT * FROM Cotizaciones");
                
                return r;
            }
            catch (Exception)
            {
                return new List<Cotizaciones>();
            }
        }

        public static List<Cotizaciones> GetCotizacionesByID(int userID)
        {
            try
            {
                // Filters on UserID, not on the quotation's own id.
                var r = conn.Query<Cotizaciones>("SELECT * FROM Cotizaciones WHERE UserID=?", userID.ToString());

                return r;
            }
            catch (Exception)
            {
                return new List<Cotizaciones>();
            }
        }

        public static Cotizaciones GetCotizacionByID(int id)
        {
            try
            {
                // Returns null when no row has that id and a new empty Cotizaciones on error.
                return conn.Query<Cotizaciones>("SELECT * FROM Cotizaciones WHERE id=?", id.ToString()).FirstOrDefault();
            } catch(Exception e)
            {
                System.Console.WriteLine ("Error [UsersCheckIn]: " + e);

                return new Cotizaciones();
            }
        }

        public static Cotizaciones GetCotizacionByCode(String code)
        {
            try
            {
                // Exact match on Code; same null and empty-object results as GetCotizacionByID.
                return conn.Query<Cotizaciones>("SELECT * FROM Cotizaciones WHERE Code=?", code).FirstOrDefault();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Error [UsersCheckIn]: " + e);

                return new Cotizaciones();
            }
        }

        public static int GetCotizacionNextID()
        {
            try
            {
                // Returns the last row's id plus one, so a last id of 12 gives 13. An empty table
                // makes LastOrDefault null, reading id throws, and the catch returns 1.
                return conn.Table<Cotizaciones>().LastOrDefault().id + 1;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /**
         * Salones / Mesas
         * 
         */
        public static List<Tables> GetTables()
        {
            // Returns every table row; errors are not caught.
            var r = conn.Query<Tables>("SELECT * FROM Tables");

            return r;
        }

        public static Boolean TebleAdd(Tables item)
        {
            try
            {
                // Inserts the caller's object; failures are logged and reported as false.
                conn.Insert(item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("TebleAdd: " + e.Message);
                return false;
            }
        }

        public static Boolean TableUpdate(Tables table)
        {
            try
            {
                // Keyed by the lowercase id. A missing row throws in Get, is logged, and returns
                // false.
                var item = conn.Get<Tables>(table.id);

                item = table;

                conn.Update(item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }

        public static Boolean TableDelete(int id)
        {
            try
            {
                // Deletes by primary key; a missing id still reports true.
                conn.Delete<Tables>(id);

                return true;
            }
            catch (Exception)
            {
                return false;

            }
        }

        /*
        * AsociarItems
        * 
        */

        /*
         * Add Items to AsociarItems
         * 
         */
        public static bool AsociarItemADD(ItemsAsociados Item)
        {
            try
            {
                // The caller's instance is inserted; failures are logged and reported as false.
                ItemsAsociados item = new ItemsAsociados();
                item = Item;

                conn.Insert(item);

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("AsociarItemADD" + e.Message);
                return false;
            }
        }

        public static ItemsAsociados GetAsociadoItemLast()
        {
            try
            {
                // Returns the last row, or null when the table is empty or on error.
                return conn.Table<ItemsAsociados>().LastOrDefault();
            } catch(Exception)
            {
                return null;
            }
        }

        public static List<ItemsAsociados> GetAsociadoItems(int owner_id)
        {

            // Returns the rows whose owner_id matches, bound as text. SQLite table names ignore
            // case, so itemsasociados names the ItemsAsociados table.
            var r = conn.Query<ItemsAsociados>("SELECT * FROM itemsasociados WHERE owner_id=?", owner_id.ToString());

            return r;
        }

        public static Boolean AsociadoDelete(int id)
        {
            try
            {
                // Deletes by primary key; a missing id still reports true.
                conn.Delete<ItemsAsociados>(id);

                return true;
            }
            catch (Exception)
            {
                return false;

            }
        }

        public static Boolean AsociadoUpdate(ItemsAsociados item)
        {
            try
            {
                // Keyed by the lowercase id. A missing row throws in Get, is logged, and returns
                // false.
                var _item = conn.Get<ItemsAsociados>(item.id);

                _item = item;

                conn.Update(_item);
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }

    }
}
