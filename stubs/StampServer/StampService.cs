// Stand-in for the CFDI stamping service (not reachable here): checks what a stamp needs, stamps the invoice, keeps it and returns it as XML or PDF.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Pdf;

namespace StampServer
{
    public class Party
    {
        public string Rfc { get; set; }
        public string Name { get; set; }
        public string FiscalRegime { get; set; }
        public string CfdiUse { get; set; }
        public string TaxZipCode { get; set; }
    }

    public class Tax
    {
        public string Name { get; set; }
        public string Base { get; set; }
        public string Rate { get; set; }
        public string Total { get; set; }
        public bool IsRetention { get; set; }
    }

    public class Item
    {
        public string ProductCode { get; set; }
        public string IdentificationNumber { get; set; }
        public string Description { get; set; }
        public string UnitCode { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Quantity { get; set; }
        public decimal Subtotal { get; set; }
        public decimal Discount { get; set; }
        public string TaxObject { get; set; }
        public string Total { get; set; }
        public List<Tax> Taxes { get; set; }
    }

    /// <summary>The invoice as the app posts it.</summary>
    public class CfdiRequest
    {
        public string Folio { get; set; }
        public string CfdiType { get; set; }
        public string PaymentForm { get; set; }
        public string PaymentMethod { get; set; }
        public string Currency { get; set; }
        public string ExpeditionPlace { get; set; }
        public Party Issuer { get; set; }
        public Party Receiver { get; set; }
        public List<Item> Items { get; set; }
    }

    public class TaxStamp
    {
        public string Uuid { get; set; }
        public DateTime Date { get; set; }
        public string CfdiSign { get; set; }
        public string SatCertNumber { get; set; }
        public string SatSign { get; set; }
        public string RfcProvCertif { get; set; }
    }

    public class Complement
    {
        public TaxStamp TaxStamp { get; set; }
    }

    /// <summary>The stamped invoice the service keeps and answers with.</summary>
    public class Cfdi
    {
        public string Id { get; set; }
        public string CfdiType { get; set; }
        public string Folio { get; set; }
        public DateTime Date { get; set; }
        public string PaymentTerms { get; set; }
        public string PaymentMethod { get; set; }
        public string ExpeditionPlace { get; set; }
        public string Currency { get; set; }
        public decimal Subtotal { get; set; }
        public decimal Total { get; set; }
        public Party Issuer { get; set; }
        public Party Receiver { get; set; }
        public List<Item> Items { get; set; }
        public Complement Complement { get; set; }
        public string Status { get; set; }
        public string OriginalString { get; set; }
    }

    public static class StampService
    {
        /// <summary>This service's own certificate number and RFC, as a stamping provider signs with them.</summary>
        const string CertNumber = "00001000000000000001";
        const string ProviderRfc = "AAA010101AAA";

        static readonly Regex RfcPattern = new Regex("^[A-ZÑ&]{3,4}[0-9]{6}[A-Z0-9]{3}$");

        /// <summary>
        /// Starts the service on url (port 0: a free port); its address is app.Urls.First().
        /// POST /cfdis stamps, GET /cfdi/{xml|pdf}/{id} returns {"Content": base64}.
        /// </summary>
        public static async Task<WebApplication> Start(string url = "http://127.0.0.1:0")
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();

            var documents = new ConcurrentDictionary<string, Cfdi>();
            app.MapPost("/cfdis", (CfdiRequest request) =>
            {
                var refusal = Check(request);
                if (refusal != null)
                    return Results.BadRequest(new { Message = refusal });
                var cfdi = Stamp(request);
                documents[cfdi.Id] = cfdi;
                return Results.Ok(cfdi);
            });
            app.MapGet("/cfdi/{format}/{id}", (string format, string id) =>
            {
                if (!documents.TryGetValue(id, out var cfdi))
                    return Results.NotFound(new { Message = "No existe el CFDI " + id });
                byte[] content;
                if (format == "xml")
                    content = Encoding.UTF8.GetBytes(Xml(cfdi).ToString());
                else if (format == "pdf")
                    content = Pdf(cfdi);
                else
                    return Results.NotFound(new { Message = "Formato desconocido: " + format });
                return Results.Ok(new { Content = Convert.ToBase64String(content) });
            });

            await app.StartAsync();
            return app;
        }

        /// <summary>Why the invoice can't be stamped, or null.</summary>
        static string Check(CfdiRequest request)
        {
            // This stub checks only the shape of both RFCs and that there is at least one item; a
            // stamping provider also validates the issuer's seal and certificate, the SAT catalogs
            // and the totals before it stamps.
            if (request.Issuer == null || !RfcPattern.IsMatch(request.Issuer.Rfc ?? ""))
                return "El RFC del emisor no es válido.";
            if (request.Receiver == null || !RfcPattern.IsMatch(request.Receiver.Rfc ?? ""))
                return "El RFC del receptor no es válido.";
            if (request.Items == null || request.Items.Count == 0)
                return "El comprobante no tiene conceptos.";
            return null;
        }

        static Cfdi Stamp(CfdiRequest request)
        {
            var date = DateTime.Now;
            date = date.AddTicks(-(date.Ticks % TimeSpan.TicksPerSecond));
            var cfdi = new Cfdi
            {
                Id = Guid.NewGuid().ToString("N"),
                CfdiType = request.CfdiType,
                Folio = request.Folio,
                Date = date,
                PaymentTerms = request.PaymentForm,
                PaymentMethod = request.PaymentMethod,
                ExpeditionPlace = request.ExpeditionPlace,
                Currency = request.Currency,
                Subtotal = request.Items.Sum(i => i.Subtotal),
                Total = request.Items.Sum(i => decimal.Parse(i.Total ?? "0", CultureInfo.InvariantCulture)),
                Issuer = request.Issuer,
                Receiver = request.Receiver,
                Items = request.Items,
                Status = "active"
            };
            var stamp = new TaxStamp { Uuid = Guid.NewGuid().ToString().ToUpperInvariant(), Date = date, SatCertNumber = CertNumber, RfcProvCertif = ProviderRfc };
            // Both seals here are Base64 SHA-256 digests that the service computes itself; real
            // CFDI seals are RSA signatures, with the Sello made by the issuer's key and the
            // SelloSAT by SAT's, so these verify against no certificate.
            stamp.CfdiSign = Sign(string.Join("|", cfdi.Folio, cfdi.Date.ToString("s"), cfdi.Issuer.Rfc, cfdi.Receiver.Rfc,
                cfdi.Total.ToString("0.00", CultureInfo.InvariantCulture)));
            cfdi.OriginalString = "||1.1|" + stamp.Uuid + "|" + stamp.Date.ToString("s") + "|" + stamp.RfcProvCertif + "|" + stamp.CfdiSign + "|" + stamp.SatCertNumber + "||";
            stamp.SatSign = Sign(cfdi.OriginalString);
            cfdi.Complement = new Complement { TaxStamp = stamp };
            return cfdi;
        }

        static string Sign(string text)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
        }

        static string Amount(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>
        /// The document carries only the attributes built below; it lacks the issuer's
        /// NoCertificado and Certificado and the Exportacion attribute, all of which CFDI 4.0
        /// requires.
        /// </summary>
        static XDocument Xml(Cfdi cfdi)
        {
            XNamespace c = "http://www.sat.gob.mx/cfd/4";
            XNamespace tfd = "http://www.sat.gob.mx/TimbreFiscalDigital";
            var stamp = cfdi.Complement.TaxStamp;
            return new XDocument(new XElement(c + "Comprobante",
                new XAttribute(XNamespace.Xmlns + "cfdi", c), new XAttribute(XNamespace.Xmlns + "tfd", tfd),
                new XAttribute("Version", "4.0"), new XAttribute("Folio", cfdi.Folio ?? ""), new XAttribute("Fecha", cfdi.Date.ToString("s")),
                new XAttribute("FormaPago", cfdi.PaymentTerms ?? ""), new XAttribute("MetodoPago", cfdi.PaymentMethod ?? ""),
                new XAttribute("SubTotal", Amount(cfdi.Subtotal)), new XAttribute("Total", Amount(cfdi.Total)),
                new XAttribute("Moneda", cfdi.Currency ?? ""), new XAttribute("TipoDeComprobante", cfdi.CfdiType ?? ""),
                new XAttribute("LugarExpedicion", cfdi.ExpeditionPlace ?? ""), new XAttribute("Sello", stamp.CfdiSign),
                new XElement(c + "Emisor", new XAttribute("Rfc", cfdi.Issuer.Rfc), new XAttribute("Nombre", cfdi.Issuer.Name ?? ""),
                    new XAttribute("RegimenFiscal", cfdi.Issuer.FiscalRegime ?? "")),
                new XElement(c + "Receptor", new XAttribute("Rfc", cfdi.Receiver.Rfc), new XAttribute("Nombre", cfdi.Receiver.Name ?? ""),
                    new XAttribute("DomicilioFiscalReceptor", cfdi.Receiver.TaxZipCode ?? ""),
                    new XAttribute("RegimenFiscalReceptor", cfdi.Receiver.FiscalRegime ?? ""), new XAttribute("UsoCFDI", cfdi.Receiver.CfdiUse ?? "")),
                new XElement(c + "Conceptos", cfdi.Items.Select(i => new XElement(c + "Concepto",
                    new XAttribute("ClaveProdServ", i.ProductCode ?? ""), new XAttribute("NoIdentificacion", i.IdentificationNumber ?? ""),
                    new XAttribute("Cantidad", i.Quantity.ToString(CultureInfo.InvariantCulture)), new XAttribute("ClaveUnidad", i.UnitCode ?? ""),
                    new XAttribute("Descripcion", i.Description ?? ""), new XAttribute("ValorUnitario", i.UnitPrice.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("Importe", Amount(i.Subtotal)), new XAttribute("ObjetoImp", i.TaxObject ?? "")))),
                new XElement(c + "Complemento", new XElement(tfd + "TimbreFiscalDigital",
                    new XAttribute("Version", "1.1"), new XAttribute("UUID", stamp.Uuid), new XAttribute("FechaTimbrado", stamp.Date.ToString("s")),
                    new XAttribute("RfcProvCertif", stamp.RfcProvCertif), new XAttribute("SelloCFD", stamp.CfdiSign),
                    new XAttribute("NoCertificadoSAT", stamp.SatCertNumber), new XAttribute("SelloSAT", stamp.SatSign)))));
        }

        /// <summary>The printed representation: one line of text per fact.</summary>
        static byte[] Pdf(Cfdi cfdi)
        {
            var stamp = cfdi.Complement.TaxStamp;
            var lines = new List<string>
            {
                "Factura (CFDI 4.0)  Folio " + cfdi.Folio,
                "Emisor: " + cfdi.Issuer.Name + "  RFC " + cfdi.Issuer.Rfc + "  Régimen " + cfdi.Issuer.FiscalRegime,
                "Receptor: " + cfdi.Receiver.Name + "  RFC " + cfdi.Receiver.Rfc + "  Régimen " + cfdi.Receiver.FiscalRegime + "  CP " + cfdi.Receiver.TaxZipCode,
                "Uso CFDI " + cfdi.Receiver.CfdiUse + "  Forma de pago " + cfdi.PaymentTerms + "  Método de pago " + cfdi.PaymentMethod,
                ""
            };
            lines.AddRange(cfdi.Items.Select(i => i.Quantity.ToString(CultureInfo.InvariantCulture) + " x " + i.Description + "  " + i.Total));
            lines.Add("");
            lines.Add("Subtotal " + Amount(cfdi.Subtotal) + "  Total " + Amount(cfdi.Total) + " " + cfdi.Currency);
            lines.Add("UUID " + stamp.Uuid);
            lines.Add("Fecha de timbrado " + stamp.Date.ToString("s") + "  Certificado SAT " + stamp.SatCertNumber);

            var document = new PdfDocument();
            var page = document.AddPage();
            using (var graphics = XGraphics.FromPdfPage(page))
            {
                var font = new XFont(GlobalFontSettings.FontResolver.DefaultFontName, 10);
                for (int i = 0; i < lines.Count; i++)
                    graphics.DrawString(lines[i], font, XBrushes.Black, new XPoint(40, 50 + i * 14));
            }
            var stream = new MemoryStream();
            document.Save(stream, false);
            return stream.ToArray();
        }
    }
}
