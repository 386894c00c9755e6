/*
 * Checks electronic invoice stamping against a stamp service that each test starts in-process. It
 * covers stamping after a paid sale, stamping from a note's page, and the receiver data sent for
 * different clients. StartStampServer points Settings.StampAddress at the running service and
 * returns it for await using, so the service stops when the test ends. Notes and clients come from
 * the TestNotes helpers or from Shop sales. Results are read from the database, the downloaded XML
 * and PDF, and the alerts recorded by Dialogs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using POS_FORMS;
using POS_FORMS.Factura;
using POS_FORMS.Helpers;
using POS_FORMS.Views.Note;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using StampServer;
using Xunit;

namespace POSFORMS.Tests
{
    public class FacturaTests
    {
        public static async Task<WebApplication> StartStampServer()
        {
            var server = await StampService.Start();
            // The first URL the service listens on becomes the address that every stamping call
            // uses.
            Settings.StampAddress = server.Urls.First();
            return server;
        }

        // As InvoiceInfoPage and SellOkPage call it: the note's client read by its ID.
        static Task<FacturaResultado> Stamp(Invoice invoice)
        {
            // Facturar.Start receives the client found by the note's UserID; for a note of client
            // 1, that is the general public client.
            return Facturar.Start(invoice, ManagerDB.GetClientByID(invoice.UserID));
        }

        [Fact]
        public async Task AfterAPaidSaleSellOkPageStampsItForAnAdministradorAndRefusesAUser()
        {
            await TestApp.Start(freshDatabase: true);
            await using var server = await StartStampServer();
            Globals.Config.UseFactura = true;
            // Printing is switched off so the sale goes straight from payment to the stamping
            // question.
            Globals.Config.isAutoPrint = false;
            Dialogs.Alerts.Clear();

            // The first sale is answered with 0001 and refused as Permiso denegado; the second is
            // answered with 0000 and stamped. Each pass queues a yes for the ¿Deseas facturar esta
            // venta? question, which is why that message is counted twice below.
            foreach (var code in new[] { "0001", "0000" })
            {
                Dialogs.Answers.Enqueue(true);
                var sale = await Shop.OpenSale();
                await Shop.AddArticle(sale, Shop.Demo(1));
                Shop.Pay(await Shop.Charge(sale), "100");
                await Shop.Done();
                // For both codes the access popup is asked for at Supervisor level.
                Assert.Equal(UserAccess.Supervisor, await TestNotes.EnterCode(code));
            }

            await TestApp.Until(() => Dialogs.Alerts.Any(a => a.Title == "Factura exitosa"));
            Assert.Contains(Dialogs.Alerts, a => a.Title == "Permiso denegado");
            // Ordered by ID, so index 0 is the refused sale and index 1 is the stamped one.
            var notes = ManagerDB.GetInvoicesByClientID(1).OrderBy(i => i.ID).ToList();
            Assert.Equal(0, notes[0].Facturado);
            Assert.Equal(1, notes[1].Facturado);
            Assert.Contains(Dialogs.Alerts, a => a.Message.Contains("UUID: " + notes[1].Uuid));
            Assert.Equal(2, Dialogs.Alerts.Count(a => a.Message == "¿Deseas facturar esta venta?"));
        }

        [Fact]
        public async Task ADiscountedSaleIsStampedForWhatWasCharged()
        {
            await TestApp.Start(freshDatabase: true);
            await using var server = await StartStampServer();
            Globals.Config.UseFactura = true;
            Globals.Config.isAutoPrint = false;
            Dialogs.Alerts.Clear();
            Dialogs.Answers.Enqueue(true);
            var sale = await Shop.OpenSale();
            await Shop.AddArticle(sale, Shop.Demo(1));

            // Two units at 50.00 (VAT included) and 10.00 off the line: 90.00 charged.
            TestApp.Tap(Shop.Carrito(sale), POS_FORMS.Views.Phone.SellPagePhone.SellItems[0]);
            var units = Assert.IsType<POS_FORMS.Popups.ItemUnitsPage>(PopupNavigation.Instance.PopupStack.Last());
            // One press of + raises the line from one unit to two.
            TestApp.Press(units, "+");
            Shop.EnterDiscount(units, "10");
            TestApp.Press(units, "Guardar y Cerrar");
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Shop.Pay(await Shop.Charge(sale), "90");
            var note = (await Shop.Done()).invoice;
            await TestNotes.EnterCode("0000");
            await TestApp.Until(() => Dialogs.Alerts.Any(a => a.Title == "Factura exitosa"));

            Assert.Equal(90m, note.Total);
            // The download returns the XML as base64 text, which is decoded here as UTF-8.
            var xml = Encoding.UTF8.GetString(Convert.FromBase64String((await new FacturAPI().Factura_Download(ManagerDB.GetInvoiceByID(note.ID).Factura_id, "XML")).Content));
            // 86.21 is the 100.00 of the two units divided by 1.16, while Total is the 90.00
            // charged after the 10.00 discount.
            Assert.Contains(" SubTotal=\"86.21\" Total=\"90.00\"", xml);
        }

        [Fact]
        public async Task APaidNoteIsStampedFromItsPageAndItsXmlAndPdfAreDownloaded()
        {
            await TestApp.Start();
            await using var server = await StartStampServer();
            Globals.Config.UseFactura = true;
            // Folios continue after this value, so the first stamped note gets 7001, written six
            // digits wide as 007001 in the code and in the file names.
            Globals.Business.StartFacturas = 7000;
            var client = TestNotes.NewClient("", "GOMA800101AB1", "612", "22800");
            var invoice = TestNotes.NewNote(client.ID, 1, ("Cafe americano", 2, 30));
            await Application.Current.MainPage.Navigation.PushAsync(new InvoiceInfoPage(invoice));
            var page = await TestNotes.InFront<InvoiceInfoPage>();
            Dialogs.Alerts.Clear();

            TestNotes.Toolbar(page, "Facturar");
            // 0001 is refused at this level, so the note is not stamped yet.
            Assert.Equal(UserAccess.Supervisor, await TestNotes.EnterCode("0001"));
            await TestApp.Until(() => Dialogs.Alerts.Any(a => a.Title == "Permiso denegado"));
            // Queued answers are taken in the order the dialogs appear: a yes, then the Descargar
            // XML choice, then another yes.
            Dialogs.Answers.Enqueue(true);
            Dialogs.Answers.Enqueue("Descargar XML");
            Dialogs.Answers.Enqueue(true);
            TestNotes.Toolbar(page, "Facturar");
            await TestNotes.EnterCode("0000");
            // Downloaded files go to a Facturas folder under the app's documents, named by folio.
            var folder = Path.Combine(Preferences.AppDocuments, "Facturas");
            await TestApp.Until(() => File.Exists(Path.Combine(folder, "Factura_007001.xml")));

            var saved = ManagerDB.GetInvoiceByID(invoice.ID);
            Assert.Equal(1, saved.Facturado);
            Assert.Equal("007001", saved.FacturaCode);
            // Every stamp field must be stored, not only the Facturado flag.
            Assert.All(new[] { saved.Factura_id, saved.Uuid, saved.CdfiDate, saved.CfdiSign, saved.SatCertNumber, saved.SatSign, saved.RfcProvCertif, saved.SatOriginal }, v => Assert.False(string.IsNullOrEmpty(v)));
            Assert.Equal(("PUE", "01"), (saved.PaymentMethod, saved.PaymentTerms));
            Assert.Contains(Dialogs.Alerts, a => a.Title == "Factura exitosa" && a.Message.Contains("Folio: 007001\nUUID: " + saved.Uuid));
            var xml = File.ReadAllText(Path.Combine(folder, "Factura_007001.xml"));
            Assert.Contains("Rfc=\"GOMA800101AB1\"", xml);
            Assert.Contains("UUID=\"" + saved.Uuid + "\"", xml);

            // Stamped already: straight to its options.
            Dialogs.Answers.Enqueue("Descargar PDF");
            Dialogs.Answers.Enqueue(true);
            TestNotes.Toolbar(page, "Facturar");
            await TestApp.Until(() => File.Exists(Path.Combine(folder, "Factura_007001.pdf")));
            // A PDF file begins with the %PDF marker.
            Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(folder, "Factura_007001.pdf")));
        }

        [Fact]
        public async Task APendingNoteIsNotStamped()
        {
            await TestApp.Start();
            Globals.Config.UseFactura = true;
            // The second argument 0 makes a pending note, whereas the paid notes above pass 1.
            var invoice = TestNotes.NewNote(TestNotes.NewClient("", "GOMA800101AB1", "612", "22800").ID, 0, ("Cafe americano", 1, 30));
            await Application.Current.MainPage.Navigation.PushAsync(new InvoiceInfoPage(invoice));
            var page = await TestNotes.InFront<InvoiceInfoPage>();
            Dialogs.Alerts.Clear();

            TestNotes.Toolbar(page, "Facturar");

            // The refusal comes before any code popup, so the popup stack stays empty.
            await TestApp.Until(() => Dialogs.Alerts.Contains(("Requerido", "Solo se pueden facturar notas de venta pagadas.")));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Equal(0, ManagerDB.GetInvoiceByID(invoice.ID).Facturado);
        }

        [Fact]
        public async Task TheServiceRefusesAClientWithoutRfcAndTheNoteStaysUnstamped()
        {
            await TestApp.Start();
            await using var server = await StartStampServer();
            // Only the first argument is given, so this client has no RFC, unlike the clients
            // above built with GOMA800101AB1.
            var invoice = TestNotes.NewNote(TestNotes.NewClient("").ID, 1, ("Cafe americano", 1, 30));

            var result = await Stamp(invoice);

            Assert.False(result.Success);
            Assert.Equal("El RFC del receptor no es válido.", result.Message);
            // The refusal leaves the stored note unstamped.
            Assert.Equal(0, ManagerDB.GetInvoiceByID(invoice.ID).Facturado);
        }

        [Fact]
        public async Task ANoteForClientOneGoesToTheGenericPublicReceiver()
        {
            await TestApp.Start();
            await using var server = await StartStampServer();
            var invoice = TestNotes.NewNote(1, 1, ("Cafe americano", 1, 30));

            var result = await Stamp(invoice);

            Assert.True(result.Success, result.Message);
            var xml = Encoding.UTF8.GetString(Convert.FromBase64String((await new FacturAPI().Factura_Download(invoice.Factura_id, "XML")).Content));
            // The receiver's postal code is the business's own Zip, not one taken from a client.
            Assert.Contains("<cfdi:Receptor Rfc=\"XAXX010101000\" Nombre=\"PÚBLICO EN GENERAL\" DomicilioFiscalReceptor=\"" + Globals.Business.Zip + "\" RegimenFiscalReceptor=\"616\" UsoCFDI=\"S01\" />", xml);
        }
    }
}
