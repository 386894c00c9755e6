using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Promo code; Items and Tickets are '|'-separated ids, Total a whole percent.
    /// </summary>
    public class Promociones
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string PromoID { get; set; }
        public string Date { get; set; }
        public bool Use { get; set; }
        public int Count { get; set; }
        public string Tickets { get; set; }
        public string Items { get; set; }
        public int Total { get; set; }
        public int PromoType { get; set; }
    }
}
