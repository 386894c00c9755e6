namespace POS_FORMS.Models
{
    /// <summary>
    /// Invoice.Paid values beyond those of Strings.InvoiceStatus (0..5).
    /// </summary>
    public enum PayStatus
    {
        NotRegistredYet = 6
    }
}
