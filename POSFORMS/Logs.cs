using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// One logged action, shown on the history page.
    /// </summary>
    public class Logs
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string Description { get; set; }
        public string Date { get; set; }
        public string User { get; set; }
    }
}
