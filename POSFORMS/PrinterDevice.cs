using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Printer device row; the first one has key 1.
    /// </summary>
    public class PrinterDevice
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string DeviceInfo { get; set; }
    }
}
