/*
 * Describes one invoice row for the sqlite-net table, keyed by an ID that the database assigns on
 * insert because of AutoIncrement. It keeps sale totals, the payment breakdown, CFDI stamping data
 * and card payment fields together in one flat record. Only Paid raises PropertyChanged, so views
 * bound to any other property are not refreshed when code changes it.
 */
using System.ComponentModel;
using SQLite;

namespace POS_FORMS  
{
    public class Invoice: INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Paid; assigning _paid directly bypasses the change notification.
        /// </summary>
        private int _paid;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is read into a local first, so an unsubscribe on another thread between the
        /// check and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(name));
            }
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int UserID { get; set; }
        public string Table { get; set; }
        public string InvoiceCode { get; set; }
        public string EventIdentifier { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Fecha, Date and Time are stored as strings, so their format is whatever the writer used,
        /// and SQLite sorts and compares them as text rather than as dates.
        /// </summary>
        public string Fecha { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public bool IsReembolsoToday { get; set; }
        public decimal SubTotal { get; set; }
        public decimal Total { get; set; }
        public decimal PriceUnit { get; set; }
        public decimal Impuesto { get; set; }
        public decimal Ganancia { get; set; }
        public string Employee { get; set; }
        public bool Hide { get; set; }
        /// <summary>
        /// This is the only notifying property in the class; the setter does not compare values, so
        /// assigning the same value still raises the event.
        /// </summary>
        public int Paid {
            get { return _paid; }
            set {
                _paid = value;
                OnPropertyChanged("Paid");
            }
        }
        public decimal Descuento { get; set; }
        public decimal Promocion { get; set; }
        public int CopyNumber { get; set; }
        public int Facturado { get; set; }
        public string FacturaCode { get; set; }
        public string UsoCFDI { get; set; }
        public string Uuid { get; set; }
        public string CdfiDate { get; set; }
        public string PaymentTerms { get; set; }
        public string PaymentMethod { get; set; }
        public string CfdiSign { get; set; }
        public string SatCertNumber { get; set; }
        public string SatSign { get; set; }
        public string RfcProvCertif { get; set; }
        public string SatOriginal { get; set; }
        public string Factura_id { get; set; }
        public bool Ready { get; set; }
        public string Revision { get; set; }
        public int InvoiceType { get; set; }
        public int PayType { get; set; }
        /// <summary>
        /// Payed, Change and the Money fields are decimals, while the card Amount below is a
        /// string, so Amount must be parsed before any arithmetic with them.
        /// </summary>
        public decimal Payed { get; set; }
        public decimal Change { get; set; }
        public string Moneys { get; set; }
        public decimal MoneyMN { get; set; }
        public decimal MoneyUSD { get; set; }
        public decimal Credit { get; set; }
        public decimal Voucher { get; set; }
        public decimal Money { get; set; }
        public decimal ChangeType { get; set; }
        public string UsePromocionCode { get; set; }
        /*
         * Detalles de la factura
         */
        public bool isAbono { get; set; }
        public bool AsAbono { get; set; }
        public bool Status { get; set; }
        public string ReferenceNumber { get; set; }
        public string CardMode { get; set; }
        public string ObfuscatedPan { get; set; }
        public string Amount { get; set; }
        public string CardBrand { get; set; }
        public string AuthorizationCode { get; set; }
        public string CardAID { get; set; }
        public string CardTSI { get; set; }
        public string CardTVR { get; set; }
        public string ApplicationName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Card_Info { get; set; }

        public Invoice()
        {
        }
    }
}
