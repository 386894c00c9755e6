using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Cash movement (expense, salary ...); Consepto indexes Strings.ConseptoName, Fecha is yyyy-MM-dd.
    /// </summary>
    public class Movimiento
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int MovimientoID { get; set; }
        public string Fecha { get; set; }
        public int Consepto { get; set; }
        public decimal Cantidad { get; set; }
        public string Descripcion { get; set; }
    }
}
