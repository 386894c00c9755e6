/*
 * SQLite table row for a report category, with four boolean flag columns; the database assigns Id
 * on insert.
 */
using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Report category row.
    /// </summary>
    public class ReportsCategory
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// CategoryID is a plain column, separate from the auto-increment Id key.
        /// </summary>
        public int CategoryID { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public bool System { get; set; }
        public bool Show { get; set; }
        public bool Sumar { get; set; }
    }
}
