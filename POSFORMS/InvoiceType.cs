namespace POS_FORMS
{
    /// <summary>
    /// What a report row stands for (Invoice.InvoiceType): a sale, a purchase or an expense from
    /// Movimiento, or a payment on a pending note. PrintReport counts 3 and 4 as expenses.
    /// </summary>
    public enum InvoiceType
    {
        Venta = 0,
        Compra = 3,
        Gasto = 4,
        Abono = 5
    }
}
