/*
 * SQLite table row for a supplier; the database assigns ID on insert.
 */
using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Supplier.
    /// </summary>
    public class Proveedor
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
