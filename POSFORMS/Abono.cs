using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// A payment on a pending invoice; Date is yyyy-MM-dd.
    /// </summary>
    public class Abono
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int InvoiceID { get; set; }
        public string Date { get; set; }
        public decimal abono { get; set; }
    }
}
