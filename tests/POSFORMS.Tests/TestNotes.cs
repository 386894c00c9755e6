using System;
using System.Linq;
using POS_FORMS;

namespace POSFORMS.Tests
{
    /// <summary>
    /// Clients and notes written straight through ManagerDB, as a finished sale leaves them.
    /// </summary>
    public static class TestNotes
    {
        public static Clients NewClient(string email, string rfc = null, string regime = null, string zip = null)
        {
            var client = new Clients { Name = "Cliente " + Globals.RandomCode(5), ClientID = Globals.RandomString(6), Email = email, RFC = rfc, RazonSocial = "Cliente Prueba SA", FiscalRegime = regime, CodeZip = zip, Direcction = "Calle 1" };
            ManagerDB.ClientADD(client);
            return client;
        }

        public static Invoice NewNote(int clientId, int paid, params (string item, decimal units, decimal price)[] items)
        {
            var total = items.Sum(i => i.units * i.price);
            var invoice = new Invoice
            {
                UserID = clientId,
                InvoiceCode = (ManagerDB.GetInvoiceNumber() + 1).ToString(Globals.FormatNotes),
                Date = DateTime.Now.ToString(Globals.FormatValidDate),
                Time = DateTime.Now.ToString(Globals.FormatTime),
                SubTotal = total,
                Total = total,
                Paid = paid,
                Payed = paid == 1 ? total : 0,
                Moneys = paid == 1 ? "MXN;0;" + total + "|" : "",
                Employee = "Admin",
                Latitude = 19.4326,
                Longitude = -99.1332
            };
            ManagerDB.InvoiceADD(invoice);
            foreach (var (item, units, price) in items)
                ManagerDB.InvoiceItemADD(new Historial { InvoiceID = invoice.ID, Item = item, Units = units, Price = price, Total = units * price });
            return invoice;
        }
    }
}
