/*
 * Builds the CFDI invoice request from a stored sale. Generate loads the sale's line history and
 * client through ManagerDB, picks the SAT payment form and method from the recorded payments and
 * the paid amount, resolves the CFDI use, and fills issuer data from Globals.Business. Each line's
 * VAT-inclusive total and discount are backed out to a pre-tax base, with an ISR withholding added
 * when the client's regime in CatalogoRegimen allows it. Per-line taxes and totals are then
 * recomputed so they add back up to the charged amount. The remaining classes are plain data
 * shapes: the request model Generate fills and a JSON-mapped response model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace POS_FORMS.Factura
{
    public static class CFDIFormat
    {
        /// <summary>
        /// Returns a CFDIModel with one Item per history row, so an invoice with no rows yields an
        /// empty Items list. cliente may be null, in which case the receiver fields stay null and
        /// no ISR is applied.
        /// </summary>
        public static CFDIModel Generate(Invoice invoice)
        {
            var histories = ManagerDB.GetItemsInvoice(invoice.ID);
            var cliente = ManagerDB.GetClientByID(invoice.UserID);

            decimal cash = 0, transfer = 0, deposit = 0, creditCard = 0, voucher = 0;

            // These defaults stand when invoice.Moneys is empty.
            string formaPago = "99";
            string metodoPago = "PUE";

            // Sat (01: Efectivo - 03: Transferencia - 28: tarjeta de débito - 04 tarjeta de crédito - 05 Vales de despensa - 99 Otros)
            if (!string.IsNullOrEmpty(invoice.Moneys))
            {
                IEnumerable<POS_FORMS.Models.MoneyItem> monies = Functions.GetMoneys(invoice.Moneys);

                foreach (POS_FORMS.Models.MoneyItem money in monies)
                {
                    // Payment types other than these three are not added to any bucket.
                    switch (money.Type)
                    {
                        case POS_FORMS.Models.PayType.Money:
                            cash += money.Total;
                            break;
                        case POS_FORMS.Models.PayType.CreditCard:
                            creditCard += money.Total;
                            break;
                        case POS_FORMS.Models.PayType.Voucher:
                            voucher += money.Total;
                            break;
                    }
                }


                // The first bucket that alone covers the whole invoice total wins, checked in this
                // order, so a split payment never gets a specific code. Example: a total of 100
                // paid as 60 cash and 40 card leaves no bucket at 100, which gives 99.
                formaPago = cash >= invoice.Total ? "01"
                            : transfer >= invoice.Total ? "03"
                            : deposit >= invoice.Total ? "28"
                            : creditCard >= invoice.Total ? "04"
                            : voucher >= invoice.Total ? "05"
                            : "99";
            }

            // This runs after the payment-form choice, so an unpaid invoice always ends as 99/PPD
            // whatever Moneys records.
            if (invoice.Paid == 0)
            {
                formaPago = "99"; // Si está pendiente, siempre Por definir
                metodoPago = "PPD"; // Pago en parcialidades o diferido
            }

            // UsoCFDI dinámico (prioriza el de la factura y si no, el del cliente)
            string usoCfdi = invoice.UsoCFDI;
            if (string.IsNullOrEmpty(usoCfdi) && cliente != null)
            {
                usoCfdi = cliente.UsoCFDI;
            } 
            if (string.IsNullOrEmpty(usoCfdi))
            {
                usoCfdi = "G03"; //Gastos en General
            }

            // Encabezado
            var result = new CFDIModel
            {
                Folio = invoice.FacturaCode,
                CfdiType = "I",
                PaymentForm = formaPago,
                PaymentMethod = metodoPago,
                Currency = "MXN",
                ExpeditionPlace = Globals.Business?.Zip,
                Items = new List<Item>(),
                Issuer = new Issuer
                {
                    FiscalRegime = Globals.Business?.Fiscal,
                    Name = Globals.Business?.Owner,
                    Rfc = Globals.Business?.Rfc?.ToUpper()
                },
                Receiver = new Receiver
                {
                    CfdiUse = usoCfdi?.ToUpper(),
                    Name = cliente?.RazonSocial?.ToUpper(),
                    Rfc = cliente?.RFC?.ToUpper(),
                    FiscalRegime = cliente?.FiscalRegime?.ToUpper(),
                    TaxZipCode = cliente?.CodeZip?.ToUpper()
                }
            };

            // Publico en general
            if (cliente != null && cliente.ID == 1)
            {
                // Client ID 1 is treated as the general-public customer. The whole receiver is
                // replaced, including the CFDI use resolved above, and its postal code is the
                // issuer's own.
                result.Receiver = new Receiver
                {
                    Rfc = "XAXX010101000",
                    Name = "PÚBLICO EN GENERAL",
                    CfdiUse = "S01",
                    FiscalRegime = "616",
                    TaxZipCode = Globals.Business?.Zip?.ToUpper()
                };
            }

            // === DEFINIR LÓGICA FISCAL (RESICO - HONORARIOS) ===
            int _fiscalClave = 0;
            try
            {
                // A null regime falls back to "0", and a non-numeric one is caught and set to 0.
                _fiscalClave = int.Parse(cliente?.FiscalRegime ?? "0");
            } catch { _fiscalClave = 0;  }
            

            // FirstOrDefault gives null when no catalog entry has this clave, and the
            // null-conditional checks below then treat the client as having no ISR.
            var _fiscalSelected = CatalogoRegimen.Catalogo().FirstOrDefault(x => x.Clave == _fiscalClave);

            // Productos
            foreach (var history in histories)
            {

                Inventario art = null;
                // A failed lookup is treated like a missing article, so the fallback codes below
                // are used.
                try { art = ManagerDB.GetArticuloByItemID(history.itemID); }
                catch { art = null; }


                // Builds the rate from the whole-number percentage as text: Iva 16 gives 0.16, and
                // Iva 8 is padded to 08 and gives 0.08.
                var ivaRate = history.Iva > 0 ? Convert.ToDecimal("0." + history.Iva.ToString().PadLeft(2, '0')) : 0;
                // The discount, like Total, includes VAT and is backed out the same way, so the
                // line still comes to what was charged: 100.00 at 16% less 10.00 gives Importe
                // 86.21, Descuento 8.62, a VAT base of 77.59, VAT 12.41 and 90.00.
                var discount = Math.Round(history.Descuento / (1 + ivaRate), 2);

                //Valor base (sin IVA)
                var totalValue = history.Total > 0 ? Math.Round(history.Total / (1 + ivaRate), 2) : 0;


                // Tasa de retención ISR (1.25%)
                decimal isrRate = 0.0125m;

                if (_fiscalSelected?.PuedeTenerISR == true)
                {
                    decimal _coutaISR = 0.0125m; // Base considerando la retención ISR (1.25%)
                    // With withholding, the ISR rate is subtracted from the divisor so that base
                    // plus VAT minus ISR still equals the charged total. Example: 116.00 at 16%
                    // gives 116 / 1.1475 = 101.09, VAT 16.17, ISR 1.26 and a line total of 116.00.
                    totalValue = history.Total > 0 ? Math.Round(history.Total / (1 + ivaRate - _coutaISR), 2) : 0;
                    discount = Math.Round(history.Descuento / (1 + ivaRate - _coutaISR), 2);
                }

                // Missing or blank SAT codes fall back to 01010101 and ACT, and
                // IdentificationNumber falls back to the item ID. UnitPrice keeps six decimals and
                // is 0 for zero units instead of dividing by zero.
                var item = new Item
                {
                    ProductCode = !string.IsNullOrEmpty(art?.ClaveProdServ) ? art.ClaveProdServ : "01010101",
                    UnitCode = !string.IsNullOrEmpty(art?.ClaveUnidad) ? art.ClaveUnidad : "ACT",
                    Description = history.Item,
                    IdentificationNumber = art?.Codigo ?? history.itemID.ToString(),
                    Quantity = Math.Round(history.Units, 2),
                    Discount = discount,
                    UnitPrice = history.Units > 0 ? Math.Round(totalValue / history.Units, 6) : 0,
                    Subtotal = Math.Round(totalValue, 2),
                    TaxObject = "02",
                    Taxes = new List<Tax>()
                };

                // Impuestos
                // 🔹 ISR solo si el régimen fiscal del cliente admite retención
                if (_fiscalSelected?.PuedeTenerISR == true)
                {
                    // ISR is withheld on the same base as VAT (Importe − Descuento). isrRate must
                    // match _coutaISR above, or the line total drifts from the stored sale total.
                    var isrAmount = Math.Round((totalValue - discount) * isrRate, 2);
                    // This is added before IVA, so a withholding comes first in Taxes.
                    item.Taxes.Add(new Tax
                    {
                        Name = "ISR",
                        IsRetention = true,
                        Rate = isrRate.ToString("0.000000"),
                        Base = (totalValue - discount).ToString("0.00"),
                        Total = isrAmount.ToString("0.00")
                    });
                }

                // 🔹 IVA si aplica
                if (ivaRate > 0)
                {
                    
                    // VAT is charged on the discounted base, the same Base written for ISR.
                    var ivaAmount = Math.Round((totalValue - discount) * ivaRate, 2);
                    item.Taxes.Add(new Tax
                    {
                        Name = "IVA",
                        IsRetention = false,
                        Rate = ivaRate.ToString("0.000000"),
                        Base = (totalValue - discount).ToString("0.00"),
                        Total = ivaAmount.ToString("0.00")
                    });

                }

                // 🔹 Total final del concepto (Subtotal - Descuento - ISR + IVA)
                var totalRetenciones = item.Taxes.Where(t => t.IsRetention).Sum(t => Convert.ToDecimal(t.Total));
                // Both sums read back the rounded string totals, so the line total matches exactly
                // the amounts written into each Tax.
                var totalTraslados = item.Taxes.Where(t => !t.IsRetention).Sum(t => Convert.ToDecimal(t.Total));
                

                decimal totalConceptoCalc = item.Subtotal - item.Discount + totalTraslados - totalRetenciones;
                
                // Only this rounding uses AwayFromZero; the other Math.Round calls use the default
                // to-even midpoint rule.
                item.Total = Math.Round(totalConceptoCalc, 2, MidpointRounding.AwayFromZero).ToString("0.00");

                result.Items.Add(item);
            }

            return result;
        }       
    }


    #region Complementary
    /// <summary>
    /// This is the request shape that Generate fills. Serie, PaymentConditions and
    /// globalInformation are never set there and stay null.
    /// </summary>
    public class CFDIModel
    {
        public string Serie { get; set; }
        public string Currency { get; set; }
        public string ExpeditionPlace { get; set; }
        public string PaymentConditions { get; set; }
        public string Folio { get; set; }
        public string CfdiType { get; set; }
        public string PaymentForm { get; set; }
        public string PaymentMethod { get; set; }
        public Issuer Issuer { get; set; }
        public Receiver Receiver { get; set; }
        public GlobalInformation globalInformation { get; set; }
        public List<Item> Items { get; set; }
    }

    public class GlobalInformation
    {
        public string Periodicity { get; set; }
        public string Months { get; set; }
        public string Year { get; set; }

    }


    public class Issuer
    {

        public string FiscalRegime { get; set; }
        public string Rfc { get; set; }
        public string Name { get; set; }
    }

    public class Receiver
    {
        public string Rfc { get; set; }
        public string Name { get; set; }
        public string CfdiUse { get; set; }
        public string FiscalRegime { get; set; }
        public string TaxZipCode { get; set; }
    }

    /// <summary>
    /// Subtotal is the pre-tax amount before the discount. Total is a formatted string that already
    /// nets the discount, the transferred taxes and the withheld taxes. Generate never sets Unit.
    /// </summary>
    public class Item
    {

        public string ProductCode { get; set; }
        public string IdentificationNumber { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public string UnitCode { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Quantity { get; set; }
        public decimal Subtotal { get; set; }
        public string TaxObject { get; set; }
        public List<Tax> Taxes { get; set; }
        public string Total { get; set; }
        public decimal Discount { get; set; }
    }

    /// <summary>
    /// Rate, Base and Total are preformatted strings. IsRetention separates withheld taxes, which
    /// are subtracted from the line total, from transferred ones, which are added.
    /// </summary>
    public class Tax
    {
        public string Total { get; set; }
        public string Name { get; set; }
        public string Base { get; set; }
        public string Rate { get; set; }
        public bool IsRetention { get; set; }
    }

    #endregion

    #region RESPUESTA CFDI
    /// <summary>
    /// Each JsonProperty name equals its property name, which pins the JSON keys so that renaming a
    /// property does not change what is read.
    /// </summary>
    public class CFDIResponse
    {
        [JsonProperty("Id")]
        public string Id { get; set; }
        [JsonProperty("CfdiType")]
        public string CfdiType { get; set; }
        [JsonProperty("Type")]
        public string Type { get; set; }
        [JsonProperty("Serie")]
        public string Serie { get; set; }
        [JsonProperty("Folio")]
        public string Folio { get; set; }
        [JsonProperty("Date")]
        public DateTime Date { get; set; }
        [JsonProperty("CertNumber")]
        public string CertNumber { get; set; }
        [JsonProperty("PaymentTerms")]
        public string PaymentTerms { get; set; }
        [JsonProperty("PaymentMethod")]
        public string PaymentMethod { get; set; }
        [JsonProperty("ExpeditionPlace")]
        public string ExpeditionPlace { get; set; }
        [JsonProperty("ExchangeRate")]
        public decimal ExchangeRate { get; set; }
        [JsonProperty("Currency")]
        public string Currency { get; set; }
        [JsonProperty("Subtotal")]
        public decimal Subtotal { get; set; }
        [JsonProperty("Discount")]
        public decimal Discount { get; set; }
        [JsonProperty("Total")]
        public decimal Total { get; set; }
        [JsonProperty("Observations")]
        public string Observations { get; set; }
        [JsonProperty("Issuer")]
        public Issuer Issuer { get; set; }
        [JsonProperty("Receiver")]
        public Receiver Receiver { get; set; }
        [JsonProperty("Items")]
        public Item[] Items { get; set; }
        [JsonProperty("Taxes")]
        public Tax[] Taxes { get; set; }
        [JsonProperty("Complement")]
        public Complement Complement { get; set; }
        [JsonProperty("Status")]
        public string Status { get; set; }
        [JsonProperty("OriginalString")]
        public string OriginalString { get; set; }
    }

    /// <summary>
    /// Holds the stamp block nested under Complement in the response JSON.
    /// </summary>
    public class Complement
    {
        [JsonProperty("TaxStamp")]
        public Taxstamp TaxStamp { get; set; }
    }

    public class Taxstamp
    {
        [JsonProperty("Uuid")]
        public string Uuid { get; set; }
        [JsonProperty("Date")]
        public DateTime Date { get; set; }
        [JsonProperty("CfdiSign")]
        public string CfdiSign { get; set; }
        [JsonProperty("SatCertNumber")]
        public string SatCertNumber { get; set; }
        [JsonProperty("SatSign")]
        public string SatSign { get; set; }
        [JsonProperty("RfcProvCertif")]
        public string RfcProvCertif { get; set; }
        [JsonProperty("AutNumProvCertif")]
        public string AutNumProvCertif { get; set; }
    }


    #endregion

}
