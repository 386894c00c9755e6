using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Commission of a user on an item.
    /// </summary>
    public class UsersComisiones
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int UserID { get; set; }
        public int ItemID { get; set; }
    }
}
