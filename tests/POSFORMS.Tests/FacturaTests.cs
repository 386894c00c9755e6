using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using POS_FORMS;
using POS_FORMS.Factura;
using POS_FORMS.Helpers;
using StampServer;
using Xunit;

namespace POSFORMS.Tests
{
    public class FacturaTests
    {
        public static async Task<WebApplication> StartStampServer()
        {
            var server = await StampService.Start();
            Settings.StampAddress = server.Urls.First();
            return server;
        }

        // As InvoiceInfoPage and SellOkPage call it: the note's client read by its ID.
        static Task<FacturaResultado> Stamp(Invoice invoice)
        {
            return Facturar.Start(invoice, ManagerDB.GetClientByID(invoice.UserID));
        }

        [Fact]
        public async Task APaidNoteIsStampedWithTheNextFolioAndItsXmlNamesTheClient()
        {
            await TestApp.Start();
            await using var server = await StartStampServer();
            Globals.Business.StartFacturas = 7000;
            var client = TestNotes.NewClient("", "GOMA800101AB1", "612", "22800");
            var invoice = TestNotes.NewNote(client.ID, 1, ("Cafe americano", 2, 30));

            var result = await Stamp(invoice);

            Assert.True(result.Success, result.Message);
            var saved = ManagerDB.GetInvoiceByID(invoice.ID);
            Assert.Equal(1, saved.Facturado);
            Assert.Equal("007001", saved.FacturaCode);
            Assert.Equal(result.Folio, saved.FacturaCode);
            Assert.Equal(result.Uuid, saved.Uuid);
            Assert.All(new[] { saved.Factura_id, saved.CdfiDate, saved.CfdiSign, saved.SatCertNumber, saved.SatSign, saved.RfcProvCertif, saved.SatOriginal }, v => Assert.False(string.IsNullOrEmpty(v)));
            Assert.Equal(("PUE", "01"), (saved.PaymentMethod, saved.PaymentTerms));

            var xml = Encoding.UTF8.GetString(Convert.FromBase64String((await new FacturAPI().Factura_Download(saved.Factura_id, "XML")).Content));
            Assert.Contains("Rfc=\"GOMA800101AB1\"", xml);
            Assert.Contains("UUID=\"" + saved.Uuid + "\"", xml);
            Assert.Equal("007002", (await Stamp(TestNotes.NewNote(client.ID, 1, ("Pan dulce", 1, 15)))).Folio);
        }

        [Fact]
        public async Task TheServiceRefusesAClientWithoutRfcAndTheNoteStaysUnstamped()
        {
            await TestApp.Start();
            await using var server = await StartStampServer();
            var invoice = TestNotes.NewNote(TestNotes.NewClient("").ID, 1, ("Cafe americano", 1, 30));

            var result = await Stamp(invoice);

            Assert.False(result.Success);
            Assert.Equal("El RFC del receptor no es válido.", result.Message);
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
            Assert.Contains("<cfdi:Receptor Rfc=\"XAXX010101000\" Nombre=\"PÚBLICO EN GENERAL\" DomicilioFiscalReceptor=\"" + Globals.Business.Zip + "\" RegimenFiscalReceptor=\"616\" UsoCFDI=\"S01\" />", xml);
        }
    }
}
