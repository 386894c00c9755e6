namespace POS_FORMS.Models
{
    /// <summary>
    /// How a payment line was paid; stored as its number in Invoice.Moneys.
    /// </summary>
    public enum PayType
    {
        Money = 0,
        CreditCard = 1,
        Voucher = 2
    }
}
