namespace POS_FORMS
{
    /// <summary>
    /// History entry of an invoice.
    /// </summary>
    public class InvoiceHistory
    {
        public int InvoiceID { get; set; }
    }
}
