/*
 * sqlite-net row with the shop's identity and ticket options; the library assigns ID on insert.
 * Facturar.Start makes the next folio one more than the larger of StartFacturas and the last
 * numeric stamped folio, so StartFacturas 100 with nothing stamped yields 101.
 */
using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// The shop's data, printed on tickets and used as the CFDI issuer.
    /// </summary>
    public class Business
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Name { get; set; }
        public string Owner { get; set; }
        public string Rfc { get; set; }
        public string Direction { get; set; }
        public string Estado { get; set; }
        public string Phone { get; set; }
        public string Zip { get; set; }
        public string Footer { get; set; }
        public bool ShowRFC { get; set; }
        public bool ShowOwner { get; set; }
        public bool ShowRegimen { get; set; }
        public string Fiscal { get; set; }
        public string Logo { get; set; }
        public int StartNotes { get; set; }
        public int StartFacturas { get; set; }
    }
}
