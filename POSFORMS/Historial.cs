/*
 * sqlite-net row for one sold line; the lines of a note share its InvoiceID, and Item stores the
 * article's name in its own text column.
 */
using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// One line of an invoice (InvoiceID); itemID holds Inventario.ItemID.
    /// </summary>
    public class Historial
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int InvoiceID { get; set; }
        public int itemID { get; set; }
        public string Item { get; set; }
        public decimal Units { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public decimal Iva { get; set; }
        public decimal Descuento { get; set; }
        public string Nota { get; set; }
        public int TypeUnit { get; set; }
    }
}
