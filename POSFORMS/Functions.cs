using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using POS_FORMS.Models;

namespace POS_FORMS
{
    /// <summary>
    /// Sale helpers shared by the sale screens, the payment page and the tickets.
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// Stock of an article still free: its stock (from the database, or as listed) less the
        /// units of it already in the cart.
        /// </summary>
        public static decimal GetRealCurrentCount(IEnumerable<Inventario> sellItems, Inventario item, Inventario current, bool fromDatabase)
        {
            decimal stock = fromDatabase ? (ManagerDB.GetArticulo(current.Id)?.Units ?? 0) : current.Units;
            return stock - sellItems.Where(x => x.Id == item.Id).Sum(x => x.Units);
        }

        /// <summary>
        /// Payments as the tickets read them: "currency;type;amount" entries joined by '|'.
        /// </summary>
        public static string MoneytoString(List<MoneyItem> moneys)
        {
            return string.Join("|", moneys.Select(m => m.Currency + ";" + (int)m.Type + ";" + m.Total.ToString(CultureInfo.CurrentCulture)));
        }

        public static List<MoneyItem> GetMoneys(string moneys)
        {
            var list = new List<MoneyItem>();
            if (string.IsNullOrEmpty(moneys))
                return list;

            foreach (var entry in moneys.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var fields = entry.Split(';');
                list.Add(new MoneyItem
                {
                    Currency = fields[0],
                    Type = (PayType)Convert.ToInt32(fields[1]),
                    Total = Convert.ToDecimal(fields[2], CultureInfo.CurrentCulture)
                });
            }
            return list;
        }

        /// <summary>
        /// Records a payment made today on a pending invoice.
        /// </summary>
        public static bool AddAbono(int invoiceID, decimal amount)
        {
            return ManagerDB.AbonoADD(new Abono { InvoiceID = invoiceID, abono = amount, Date = DateTime.Now.ToString(Globals.FormatValidDate) });
        }

        /// <summary>
        /// Writes the invoice's lines, one per cart line (Price there is the line total), and
        /// takes the sold units out of the stock of articles whose stock is counted. The invoice
        /// keeps what the lines cost (PriceUnit is a line's unit cost) and what they earned over it.
        /// </summary>
        public static void CreateHistorial(Invoice invoice, List<Inventario> items, bool isCredit, bool isReturn, string note)
        {
            foreach (var item in items)
            {
                ManagerDB.InvoiceItemADD(new Historial
                {
                    InvoiceID = invoice.ID,
                    itemID = item.ItemID,
                    Item = item.Description,
                    Units = item.Units,
                    Price = item.Units != 0 ? Math.Round(item.Price / item.Units, 2) : item.Price,
                    Total = item.Price,
                    Iva = item.Iva,
                    Descuento = item.Descuento,
                    Nota = item.Nota,
                    TypeUnit = item.TypeUnit
                });

                var article = ManagerDB.GetArticulo(item.Id);
                if (article != null && article.Inventariar)
                {
                    article.Units -= item.Units;
                    ManagerDB.UpdateArticulo(article);
                }
            }
            invoice.PriceUnit = items.Sum(x => x.PriceUnit * x.Units);
            invoice.Ganancia = items.Sum(x => x.Price - x.PriceUnit * x.Units);
            ManagerDB.InvoiceUpdate(invoice);
        }
    }
}
