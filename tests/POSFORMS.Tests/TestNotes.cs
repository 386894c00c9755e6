/*
 * Writes clients and notes straight into ManagerDB, with note items attached, and gives small
 * helpers that drive the note pages: waiting for a page or popup to reach the front, activating a
 * toolbar item by its text, sending a tap, and typing an access code digit by digit. The waits go
 * through TestApp.Until, so each helper returns only once the interface has reached the expected
 * state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using POS_FORMS;
using POS_FORMS.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace POSFORMS.Tests
{
    /// <summary>
    /// Clients and notes written straight through ManagerDB, as a finished sale leaves them, and
    /// the moves the note pages need: toolbar items, taps, access codes.
    /// </summary>
    public static class TestNotes
    {
        public static Clients NewClient(string email, string rfc = null, string regime = null, string zip = null)
        {
            // Name and ClientID get random parts so several clients in one database stay apart;
            // fiscal fields not given stay null.
            var client = new Clients { Name = "Cliente " + Globals.RandomCode(5), ClientID = Globals.RandomString(6), Email = email, RFC = rfc, RazonSocial = "Cliente Prueba SA", FiscalRegime = regime, CodeZip = zip, Direcction = "Calle 1" };
            ManagerDB.ClientADD(client);
            return client;
        }

        public static Invoice NewNote(int clientId, int paid, params (string item, decimal units, decimal price)[] items)
        {
            // Total is the sum of units times price, e.g. (2, 10) and (1, 5) give 25; SubTotal is
            // set to the same value.
            var total = items.Sum(i => i.units * i.price);
            // Paid 1 marks the note paid: Payed equals the total and Moneys holds one MXN entry,
            // e.g. "MXN;0;25|"; any other value leaves Payed 0 and Moneys empty.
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
                Latitude = 31.8667,
                Longitude = -116.5964
            };
            // The invoice is added before its items, which take invoice.ID as their InvoiceID.
            ManagerDB.InvoiceADD(invoice);
            foreach (var (item, units, price) in items)
                ManagerDB.InvoiceItemADD(new Historial { InvoiceID = invoice.ID, Item = item, Units = units, Price = price, Total = units * price });
            return invoice;
        }

        public static async Task<T> InFront<T>() where T : Page
        {
            await TestApp.Until(() => TestApp.Front is T);
            return (T)TestApp.Front;
        }

        /// <summary>
        /// Single throws unless exactly one toolbar item has the text; Activate runs it as a tap
        /// would.
        /// </summary>
        public static void Toolbar(Page page, string text)
        {
            ((IMenuItemController)page.ToolbarItems.Single(t => t.Text == text)).Activate();
        }

        public static void Tap(View view)
        {
            // The view must carry exactly one TapGestureRecognizer.
            view.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(view);
        }

        public static async Task<T> Popup<T>() where T : Page
        {
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is T);
            // The last popup on the stack is cast through Page to the requested type.
            return (T)(Page)PopupNavigation.Instance.PopupStack.Last();
        }

        /// <summary>
        /// Types the code on the access popup in front and waits until it is taken or refused;
        /// returns the level the popup asked.
        /// </summary>
        public static async Task<UserAccess> EnterCode(string code)
        {
            var access = await Popup<AccessPage>();
            foreach (var digit in code)
                TestApp.Press(access, digit.ToString());
            // The wait ends when the popup closes or its Numbers is cleared, so both an accepted
            // and a refused code return here.
            await TestApp.Until(() => !PopupNavigation.Instance.PopupStack.Contains(access) || access.Numbers == "");
            return access.Access;
        }
    }
}
