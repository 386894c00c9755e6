/*
 * sqlite-net table of application settings meant to hold one row; each property is stored in a
 * column of the same name, and the library assigns Id on insert.
 */
using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// The single settings row (Globals.Config).
    /// </summary>
    public class Config
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// A Config built in code starts with every flag false, every number zero and every string
        /// null until its values are set and saved.
        /// </summary>
        public string Currency { get; set; }
        public string PrinterName { get; set; }
        public string PrinterUUID { get; set; }
        public bool UsePrinterThermical { get; set; }
        public bool HideTutorial { get; set; }
        public bool UseVoice { get; set; }
        public bool Printer80mm { get; set; }
        public string Footer { get; set; }
        public int Impuesto { get; set; }
        public int typeCurrency { get; set; }
        public decimal TypeChange { get; set; }
        public int CustomCount { get; set; }
        public bool UseBackup { get; set; }
        /// <summary>
        /// BackupDate is kept as plain text, and nothing here fixes its format.
        /// </summary>
        public string BackupDate { get; set; }
        public bool AutoPayExactly { get; set; }
        public bool isAutoPrint { get; set; }
        public string ReportPreferences { get; set; }
        public bool UseiZettle { get; set; }
        public string iZettleAccount { get; set; }
        public bool isCodeRequired { get; set; }
        public bool AutoPrintStatus { get; set; }
        public bool UseiQR { get; set; }
        public bool UseScanClients { get; set; }
        public bool UsePendiente { get; set; }
        public bool UserRestaurant { get; set; }
        public bool AutoAbonos { get; set; }
        public bool UseAccess { get; set; }
        public bool UseFactura { get; set; }
        public bool HideIntro { get; set; }
    }
}
