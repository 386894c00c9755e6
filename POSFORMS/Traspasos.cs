/*
 * SQLite table row for a stock transfer: a database-assigned ID plus a code string.
 */
using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Stock transfer.
    /// </summary>
    public class Traspasos
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string TraspasoCode { get; set; }
    }
}
