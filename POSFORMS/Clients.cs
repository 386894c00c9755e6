using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Customer; ID 1 is "Publico en General". ClientID is the scannable client code.
    /// </summary>
    public class Clients
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string ClientID { get; set; }
        public string Name { get; set; }
        public string RazonSocial { get; set; }
        public string RFC { get; set; }
        public string Direcction { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string UsoCFDI { get; set; }
        public string FiscalRegime { get; set; }
        public string CodeZip { get; set; }
        public string Photo { get; set; }
    }
}
