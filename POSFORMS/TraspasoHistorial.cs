using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Line of a stock transfer.
    /// </summary>
    public class TraspasoHistorial
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
    }
}
