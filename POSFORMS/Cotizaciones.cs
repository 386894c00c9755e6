/*
 * sqlite-net row pairing a quote code with a user's ID; id is assigned on insert.
 */
using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Quote.
    /// </summary>
    public class Cotizaciones
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string Code { get; set; }
        public int UserID { get; set; }
    }
}
