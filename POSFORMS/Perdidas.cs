using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Loss row.
    /// </summary>
    public class Perdidas
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
    }
}
