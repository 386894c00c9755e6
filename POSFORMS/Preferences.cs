/*
 * Holds the app's static settings: where the database, its new and backup copies, a temporary zip
 * and the licence file live, plus the currency, culture and access-level name tables. Paths start
 * in the user's Documents folder and the Library folder beside it. Path_Init then moves them to
 * Documents on Android or to Library on iOS, so it must run after Globals.Platform is set and
 * before any path is read. Seguridad turns text into Base64 AES output and back, deriving the same
 * key both ways from a fixed string.
 */
using System;
using System.IO;
using System.Text;

namespace POS_FORMS
{
    public class Preferences
    {
        static string AppPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);


        /// <summary>
        /// Together these give the version 1.0.0.33.
        /// </summary>
        public static int dbMayor = 1;
        public static int dbMinor = 0;
        public static int dbBuild = 0;
        public static int dbRevision = 33;

        /// <summary>
        /// Static initializers run from top to bottom, so libPath can use AppPath above it. The
        /// file paths further down likewise read file names declared before them. libPath is the
        /// Library folder that sits beside Documents.
        /// </summary>
        public static string libPath = Path.Combine(AppPath, "..", "Library");
        public static string Apptmp = Path.Combine(AppPath, "..", "tmp");

        static string DataBase = "";


        static string DataBaseFile = "teltelin_manager.db3";
        static string NewDataBaseFile = "teltelin_manager_new.db3";
        static string BackupDataBaseFile = "teltelin_manager_backup.db3";
        static string ZipTempFile = "temp.zip";
        static string Perfil = "";
        static string Licence = "licence.pos";

        /// <summary>
        /// AppFolder takes libPath's value at startup, and Path_Init never reassigns it.
        /// </summary>
        public static string AppFolder = libPath;
        public static string AppDocuments = AppPath;
        static string UserPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);


        public static string DBPath = Path.Combine(libPath, DataBase);

        public static string RootPath = Path.Combine(AppDocuments);

        public static string DBFile = Path.Combine(AppDocuments, Preferences.DataBaseFile);

        public static string NewDBFile = Path.Combine(AppDocuments, Preferences.NewDataBaseFile);
        public static string BackupDBFile = Path.Combine(AppDocuments, Preferences.BackupDataBaseFile);

        public static string TempZipFile = Path.Combine(AppDocuments, Preferences.ZipTempFile);
        public static string LicenceFile = Path.Combine(AppDocuments, Preferences.Licence);

        public static string ExternalStorage = "";
        public static string PerfilPath = Path.Combine(libPath,Perfil);

        /// <summary>
        /// Currency and CultureInfo are read by the same position, so index 2 pairs Euro with
        /// es-ES. CurrencyIndex starts at 0, which pairs Dollar with en-US.
        /// </summary>
        public static string[] Currency = { "Dollar", "Peso", "Euro",};
        public static string[] CultureInfo = { "en-US", "en-US", "es-ES" };

        public static string[] UserAccess = { "Ventas", "Usuario", "Supervisor", "Administrador" };

        public static int  CurrencyIndex = 0;
        public static string Moneda = "en-US";
        public static string Idioma = "es_MX";
        /// <summary>
        /// Nivel de acceso de Administrador
        /// </summary>
        public static int AdminAcess = (int)POS_FORMS.UserAccess.Administrador;
        public static int AccessUser = (int)POS_FORMS.UserAccess.Usuario;

        /// <summary>
        /// Sets every file path from the platform. Android uses Documents, which matches the
        /// initial values. iOS uses Library. On any other platform the initial Documents paths stay
        /// as they are.
        /// </summary>
        public static void Path_Init()
        {
            if (Globals.Platform == PLATFORM.ANDROID)
            {
                RootPath = Path.Combine(AppDocuments);

                DBFile = Path.Combine(AppDocuments, Preferences.DataBaseFile);

                NewDBFile = Path.Combine(AppDocuments, Preferences.NewDataBaseFile);
                BackupDBFile = Path.Combine(AppDocuments, Preferences.BackupDataBaseFile);

                TempZipFile = Path.Combine(AppDocuments, Preferences.ZipTempFile);
                LicenceFile = Path.Combine(AppDocuments, Preferences.Licence);

            }

            if (Globals.Platform == PLATFORM.IOS)
            {
                RootPath = Path.Combine(libPath);

                DBFile = Path.Combine(libPath, Preferences.DataBaseFile);

                NewDBFile = Path.Combine(libPath, Preferences.NewDataBaseFile);
                BackupDBFile = Path.Combine(libPath, Preferences.BackupDataBaseFile);

                TempZipFile = Path.Combine(libPath, Preferences.ZipTempFile);
                LicenceFile = Path.Combine(libPath, Preferences.Licence);
            }
        }
    }

    public static class Seguridad
    {
        static string strKey = "YOUR_ENCRYPTION_KEY_HERE";

        /// <summary>
        /// Hashes strKey with SHA-256 to get a 32-byte AES-256 key and uses CBC mode with a fixed
        /// 16-byte IV. The ASCII bytes of the text go through a CryptoStream into memory, and the
        /// result comes back as Base64. Characters outside ASCII become '?' before encryption, so
        /// they cannot be restored by Desencriptar.
        /// </summary>
        public static string Encriptar(string plainText)
        {

            byte[] hash = System.Security.Cryptography.SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(strKey));


            byte[] IV_1 = new byte[16];

            {
                System.Security.Cryptography.Aes oAES
                    = System.Security.Cryptography.Aes.Create();

                oAES.Mode = System.Security.Cryptography.CipherMode.CBC;

                byte[] chave = new byte[32];
                Array.Copy(hash, 0, chave, 0, 32);

                oAES.Key = chave;
                oAES.IV = IV_1;

                MemoryStream oMemoryStream =
                    new MemoryStream();
                System.Security.Cryptography.ICryptoTransform oAESEncryptor =
                    oAES.CreateEncryptor();
                System.Security.Cryptography.CryptoStream oCryptoStream =
                    new System.Security.Cryptography.CryptoStream(oMemoryStream,
                    oAESEncryptor, System.Security.Cryptography.CryptoStreamMode.Write);

                byte[] plain = Encoding.ASCII.GetBytes(plainText);
                oCryptoStream.Write(plain, 0, plain.Length);
                // FlushFinalBlock must come before ToArray, or the padded last block would be
                // missing from the buffer.
                oCryptoStream.FlushFinalBlock();

                byte[] encrypted = oMemoryStream.ToArray();
                oMemoryStream.Close();
                oCryptoStream.Close();

                return Convert.ToBase64String(
                    encrypted, 0, encrypted.Length);
            }
        }

        /// <summary>
        /// Mirrors Encriptar with the same key and IV, so only text made by Encriptar decrypts
        /// correctly. If anything fails, the input comes back unchanged. This covers text that is
        /// not Base64 and ciphertext with bad padding. For a null input, FromBase64String throws
        /// and the method returns null.
        /// </summary>
        public static string Desencriptar(string cipherText)
        {
            try
            {
                byte[] hash = System.Security.Cryptography.SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(strKey));


                byte[] IV_1 = new byte[16];

                {
                    System.Security.Cryptography.Aes oAES
                        = System.Security.Cryptography.Aes.Create();

                    oAES.Mode = System.Security.Cryptography.CipherMode.CBC;

                    byte[] chave = new byte[32];
                    Array.Copy(hash, 0, chave, 0, 32);

                    oAES.Key = chave;
                    oAES.IV = IV_1;

                    MemoryStream oMemoryStream =
                        new MemoryStream();
                    System.Security.Cryptography.ICryptoTransform oAESDecryptor =
                        oAES.CreateDecryptor();
                    System.Security.Cryptography.CryptoStream oCryptoStream =
                        new System.Security.Cryptography.CryptoStream(
                        oMemoryStream, oAESDecryptor,
                        System.Security.Cryptography.CryptoStreamMode.Write);

                    string plaintext = string.Empty;
                    try
                    {
                        byte[] encrypted = Convert.FromBase64String(cipherText);
                        oCryptoStream.Write(encrypted, 0, encrypted.Length);
                        // With a decryptor, FlushFinalBlock checks and removes the padding, which
                        // is where a wrong key or corrupted data usually throws.
                        oCryptoStream.FlushFinalBlock();

                        byte[] plain = oMemoryStream.ToArray();
                        plaintext = Encoding.ASCII.GetString(plain,
                            0, plain.Length);
                    }
                    finally
                    {
                        // Both streams are closed even when decoding throws, before the outer
                        // catch returns the input.
                        oMemoryStream.Close();
                        oCryptoStream.Close();
                    }
                    return plaintext;
                }
            }
            catch
            {
                return cipherText;
            }
        }

    }

    public static class Strings
    {
      /// <summary>
      /// Statuses are looked up by position, so an index from 0 to 5 gives the label, for example 2
      /// gives Cancelado.
      /// </summary>
      public static string[] InvoiceStatus = {"Pendiente","Pagado", "Cancelado", "Reembolso", "Cotizacion", "Traspaso" };
        /// <summary>
        /// Lookup is by position as well, so indexes 0 and 2 both show Gasto.
        /// </summary>
        public static string[] ConseptoName = { "Gasto", "Salario", "Gasto", "Por cobrar", "Reembolso" };

    }

}
