using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Invoice of a supplier.
    /// </summary>
    public class InvoiceProveedor
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int ProveedorID { get; set; }
        public string InvoiceCode { get; set; }
    }
}
