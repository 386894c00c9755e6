using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Item supplied by a supplier.
    /// </summary>
    public class ProveedorInventary
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int proveedorID { get; set; }
        public int itemID { get; set; }
    }
}
