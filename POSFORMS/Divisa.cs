using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Currency with its flag code and exchange rate.
    /// </summary>
    public class Divisa
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string Currency { get; set; }
        public string Flag { get; set; }
        public string Description { get; set; }
        public decimal Exchange { get; set; }
        public bool Active { get; set; }
    }
}
