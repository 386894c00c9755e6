/*
 * Stamps a note through the service's "cfdis" endpoint and reports the outcome as a
 * FacturaResultado instead of throwing. The next folio comes from the stored notes and is written
 * into the invoice first, because the request CFDIFormat builds reads from the invoice. A
 * successful response is deserialized, its stamp fields are copied onto the note, and the note is
 * saved with ManagerDB.InvoiceUpdate. Nothing is saved when the service rejects the request or an
 * exception occurs, though the in-memory invoice keeps its new folio.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace POS_FORMS.Factura
{
    /// <summary>
    /// Outcome of a stamp: on success the folio and UUID, otherwise why it failed.
    /// </summary>
    public class FacturaResultado
    {
        public bool Success { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string Folio { get; set; }
        public string Uuid { get; set; }
    }

    /// <summary>
    /// Stamps a note as a CFDI through the stamping service (Helpers.Settings.StampAddress).
    /// </summary>
    public static class Facturar
    {
        /// <summary>
        /// Gives the note the next invoice folio (never below Business.StartFacturas), posts the
        /// request CFDIFormat builds and, once stamped, saves the stamp into the note.
        /// </summary>
        public static async Task<FacturaResultado> Start(Invoice invoice, Clients client)
        {
            try
            {
                // Only stamped notes whose FacturaCode is numeric count; no such note gives 0.
                int last = ManagerDB.GetInvoices().Where(x => x.Facturado != 0 && int.TryParse(x.FacturaCode, out _)).Select(x => int.Parse(x.FacturaCode)).DefaultIfEmpty(0).Max();
                // Last 150 with StartFacturas 100 gives 151; last 41 gives 101.
                invoice.FacturaCode = (Math.Max(last, Globals.Business.StartFacturas) + 1).ToString(Globals.FormatNotes);

                string request = JsonConvert.SerializeObject(CFDIFormat.Generate(invoice));
                string body;
                using (var http = new HttpClient())
                {
                    var response = await http.PostAsync(FacturAPI.Url("cfdis"), new StringContent(request, Encoding.UTF8, "application/json"));
                    body = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        // A rejection body must be JSON with a "Message" field; other text makes
                        // JObject.Parse throw, and the catch returns the generic error.
                        return new FacturaResultado { Success = false, Title = "Factura rechazada", Message = JObject.Parse(body).Value<string>("Message") };
                    }
                }

                var cfdi = JsonConvert.DeserializeObject<CFDIResponse>(body);
                var stamp = cfdi.Complement.TaxStamp;
                invoice.Facturado = 1;
                invoice.Factura_id = cfdi.Id;
                invoice.Uuid = stamp.Uuid;
                // The stamp date is kept without a time zone, to the second.
                invoice.CdfiDate = stamp.Date.ToString("yyyy-MM-ddTHH:mm:ss");
                invoice.CfdiSign = stamp.CfdiSign;
                invoice.SatCertNumber = stamp.SatCertNumber;
                invoice.SatSign = stamp.SatSign;
                invoice.RfcProvCertif = stamp.RfcProvCertif;
                invoice.SatOriginal = cfdi.OriginalString;
                invoice.PaymentMethod = cfdi.PaymentMethod;
                invoice.PaymentTerms = cfdi.PaymentTerms;
                ManagerDB.InvoiceUpdate(invoice);

                return new FacturaResultado { Success = true, Title = "Factura exitosa", Folio = invoice.FacturaCode, Uuid = invoice.Uuid };
            }
            catch (Exception ex)
            {
                // Network, parsing and database errors all end here with the exception's message
                // appended.
                return new FacturaResultado { Success = false, Title = "Error", Message = "No fue posible timbrar la factura.\n" + ex.Message };
            }
        }
    }
}
