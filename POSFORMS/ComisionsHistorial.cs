using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Commission paid to a user on a date (yyyy-MM-dd).
    /// </summary>
    public class ComisionsHistorial
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int UserID { get; set; }
        public string Date { get; set; }
    }
}
