/*
 * Builds and sends a one-day report to the Bluetooth printer: it checks that a printer is set for
 * the current platform, then prints the business header, one line per invoice and a block of
 * totals. The totals come from a single pass over the invoices. Sales-side sums live in locals of
 * Print, while cash, card and transfer amounts go through GetPayeds into instance fields. Each
 * Printer call is awaited before the next, so the ticket follows the order of the code.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using POS_FORMS.Bluetooth;
using POS_FORMS.Models;
using Xamarin.Forms;

namespace POS_FORMS.Print
{
    /// <summary>
    /// Prints one day's report: a line per invoice, then totals selected by the Globals.Reports
    /// flags. The payment totals are fields that GetPayeds adds to; each Print starts them at zero.
    /// </summary>
    public class PrintReport
    {
        /// <summary>
        /// Read from the database in the constructor and used for the header text; the logo and the
        /// Show flags are read from Globals.Business instead.
        /// </summary>
        Business business;
        List<Invoice> items;
        DateTime date;
        /// <summary>
        /// Payment sums taken from each paid sale's Moneys string; GetPayeds adds to them and the
        /// totals block reads them for the Efectivo, Tarjeta, Transfer and cash-in-box lines.
        /// </summary>
        decimal Totalmoney = 0;
        decimal Totalcard = 0;
        decimal Totalvales = 0;

        /// <summary>
        /// The business record is loaded once, here, so every header this instance prints uses the
        /// values read at construction.
        /// </summary>
        public PrintReport(DateTime date, List<Invoice> invoices)
        {
            this.date = date;
            items = invoices;
            business = ManagerDB.GetBusiness();
        }

        public async Task Print()
        {
            // Per-call sums, zero on every call and filled in the invoice loop.
            decimal ventas = 0, Total = 0, Ganancia = 0, Impuesto = 0, Gastos = 0, Reembolso = 0, Punit = 0, Promocion = 0, Descuento = 0, Pendiente = 0;
            decimal efectivo = 0, tarjeta = 0, vales = 0, cambio = 0;
            // These are fields, so they are zeroed here; without this, calling Print twice on one
            // instance would add the first run's payment sums to the second's.
            Totalmoney = 0; Totalcard = 0; Totalvales = 0;

            // Shows an alert and returns before anything is sent when no device is set for the
            // running platform; every platform other than iOS is checked through the Android
            // device.
            if (Globals.Platform == PLATFORM.IOS)
            {
                if (DependencyService.Get<BT>().IOS_device == null)
                {
                    await Application.Current.MainPage.DisplayAlert("Punto de Venta", "No se ha establecido una impresora.", "Aceptar");
                    return;
                }
            }
            else
            {
                if (DependencyService.Get<BT>().DROID_device == null)
                {
                    await Application.Current.MainPage.DisplayAlert("Punto de Venta", "No se ha establecido una impresora.", "Aceptar");
                    return;
                }
            }

            await Printer.Alignment(TEXTALIGNMENT.Left);

            // A stored logo takes the place of the bold business name; the name prints only when
            // Logo is null or empty.
            if (!string.IsNullOrEmpty(Globals.Business.Logo))
            {
                await Printer.PrintImage(ImageBase64.Decode(Globals.Business.Logo));
            }
            else
            {
                string title = business.Name + "\n";
                await Printer.Bold(true);
                await Printer.PrintText(title);
                await Printer.Bold(false);
            }

            // The optional parts are built as strings so the whole header goes out in one
            // PrintText call; the fiscal regime is added only when it has text and ShowRegimen is
            // set, and it follows the phone on its own line.
            string regimen = string.Empty;
            if (!string.IsNullOrEmpty(business.Fiscal) && Globals.Business.ShowRegimen)
            {
                regimen = "\n" + business.Fiscal;
            }

            string owner = "";
            if (Globals.Business.ShowOwner)
            {
                owner = business.Owner + "\n";
            }

            string rfc = "";
            if (Globals.Business.ShowRFC)
            {
                rfc = "RFC: " + business.Rfc + "\n";
            }

            await Printer.PrintText(owner + rfc + business.Direction + "\n" + business.Estado + "\nZip: " + business.Zip + " , Tel: " + business.Phone + regimen + "\n");
            await Printer.Alignment(TEXTALIGNMENT.Center);
            await Printer.PrintText("[REPORTE]");
            // The dddd and MMMM patterns give full weekday and month names in the current culture.
            await Printer.PrintText(date.ToString("dddd, dd MMMM yyyy"));
            await Printer.NewLine();
            await Printer.NewLine();
            await Printer.Alignment(TEXTALIGNMENT.Left);

            // Every invoice gets a printed line, hidden ones included. The label comes from the
            // first case that matches, so a Venta with Paid 3 and a discount prints as [Reembolso]
            // without its code, and a discounted Abono prints as [DES].
            foreach (var item in items)
            {
                if (item.Paid == 3 && item.InvoiceType == (int)InvoiceType.Venta)
                {
                    await Printer.PrintTotal("[Reembolso]", item.Total.ToString(), true);
                }
                else if (item.Descuento > 0)
                {
                    await Printer.PrintTotal("[DES] " + item.InvoiceCode, item.Total.ToString(), true);
                }
                else if (item.InvoiceType == (int)InvoiceType.Abono && item.Paid== 1)
                {
                    await Printer.PrintTotal("[ABO] " + item.InvoiceCode, item.Total.ToString(), true);
                }
                else
                {
                    await Printer.PrintTotal("[ • ] " + item.InvoiceCode, item.Total.ToString(), true);
                }

                // Hidden invoices stay in the list printed above but add nothing to any total.
                if (!item.Hide)
                {
                    if (item.InvoiceType == (int)InvoiceType.Venta)
                    {
                        // Only paid sales (Paid 1) feed ventas and the per-item sums; Paid 0 sales
                        // go to Pendiente and Paid 3 sales go to Reembolso.
                        if (item.Paid == 1)
                        {
                            ventas = ventas + item.Total;
                            cambio = cambio + item.Change;
                            Punit = Punit + item.PriceUnit;
                            Impuesto = Impuesto + item.Impuesto;
                            Ganancia = Ganancia + item.Ganancia;
                            Promocion = Promocion + item.Promocion;
                            Descuento = Descuento + item.Descuento;
                            // Splits the payment string into the cash, card and transfer fields.
                            // Card and voucher amounts are also summed here from Credit and
                            // Voucher, which nothing writes; the cash-in-box line takes the card
                            // sum from the payments, as the printed Tarjeta line does.
                            GetPayeds(item);
                            tarjeta = tarjeta + item.Credit;
                            vales = vales + item.Voucher;
                            List<Historial> hs = ManagerDB.GetItemsInvoice(item.ID);
                            decimal deschist = 0;
                            if (hs != null)
                            {
                                foreach (var itemh in hs)
                                {
                                    deschist = deschist + itemh.Descuento;
                                }
                            }
                            // Total keeps each sale net of its own discount: Total 250 with
                            // Descuento 25 adds 225 here, while ventas took the full 250.
                            Total = Total + (item.Total - item.Descuento);
                        }
                        if (item.Paid == 0)
                        {
                            Pendiente = Pendiente + item.Total;
                        }
                        if (item.Paid == 3)
                        {
                            Reembolso = Reembolso + item.Total;
                        }

                    }

                    // Expense invoices (Compra and Gasto) count only with Paid 3.
                    if (item.InvoiceType == (int)InvoiceType.Compra && item.Paid == 3)
                    {
                        Gastos = Gastos + item.Total;
                    }
                    if (item.InvoiceType == (int)InvoiceType.Gasto && item.Paid == 3)
                    {
                        Gastos = Gastos + item.Total;
                    }
                    // A payment (Abono) adds its full amount to both ventas and Total with no
                    // discount taken off. Cash is capped at the invoice total, so change is not
                    // counted: with MoneyMN 80, 10 USD at 20 and Total 200, 80 + 200 = 280 exceeds
                    // 200, so 200 is added. efectivo is only summed here and is not printed.
                    if (item.InvoiceType == (int)InvoiceType.Abono && item.Paid == 1) // ABONOS
                    {
                        Total = Total + item.Total;
                        ventas = ventas + item.Total;
                        decimal deMoneyUSD = item.MoneyUSD * item.ChangeType;
                        if ((item.MoneyMN + deMoneyUSD) > item.Total)
                        {
                            efectivo = efectivo + item.Total;
                        }
                        else
                        {
                            efectivo = efectivo + item.MoneyMN;
                            if (item.MoneyUSD > 0)
                            {
                                efectivo = efectivo + deMoneyUSD;
                            }
                        }
                        tarjeta = tarjeta + item.Credit;
                        vales = vales + item.Voucher;
                        Punit = Punit + item.PriceUnit;
                        Impuesto = Impuesto + item.Impuesto;
                        Ganancia = Ganancia + item.Ganancia;
                    }
                }
            }

            //totales
            await Printer.NewLine();
            await Printer.NewLine();

            // Each total line prints only when its Globals.Reports flag is set; index 0 prints
            // both the gross sales and the after-discount total.
            if (Globals.Reports[0])
            {
                await Printer.PrintTotal("T. ventas: ", ventas.ToString(), true);
                await Printer.PrintTotal("T. desp Desc: ", Total.ToString(), true);
                await Printer.NewLine();
            }

            if (Globals.Reports[11])
            {
                await Printer.PrintTotal("Pendiente", Pendiente.ToString(), true);
            }
            if (Globals.Reports[1])
            {
                // Cash and unknown-type payments minus each paid sale's change, so it drops below
                // zero when the change given exceeds the cash taken.
                await Printer.PrintTotal("Efectivo", Totalmoney.ToString(), true);
            }
            if (Globals.Reports[2])
            {
                await Printer.PrintTotal("Tarjeta", Totalcard.ToString(), true);
            }
            if (Globals.Reports[3])
            {
                await Printer.PrintTotal("Transfer", Totalvales.ToString(), true);
            }

            await Printer.NewLine();
            if (Globals.Reports[4])
            {
                await Printer.PrintTotal("Gastos", Gastos.ToString(), true);
            }
            if (Globals.Reports[5])
            {
                await Printer.PrintTotal("Reembolso", Reembolso.ToString(), true);
            }
            if (Globals.Reports[6])
            {
                await Printer.PrintTotal("Descuentos", Descuento.ToString(), true);
            }
            if (Globals.Reports[7])
            {
                // Cash in box removes card, transfer, discounts, expenses and refunds from gross
                // sales: 500 sales, 100 card, 0 transfer, 20 discount, 30 expenses and 0 refunds give 350.
                await Printer.PrintTotal("En caja: ", (ventas - Totalcard - Totalvales - Descuento - Gastos - Reembolso).ToString(), true);
            }

            await Printer.NewLine();
            if (Globals.Reports[8])
            {
                await Printer.PrintTotal("Impuestos", Impuesto.ToString(), true);
            }
            if (Globals.Reports[9])
            {
                await Printer.PrintTotal("P. unit:", Punit.ToString(), true);
            }

            if (Globals.Reports[10])
            {
                // Profit takes discounts, expenses, refunds and tax off the summed Ganancia: 300
                // profit, 20 discount, 30 expenses, 0 refunds and 40 tax print 210.
                await Printer.PrintTotal("Ganancias", (Ganancia - (Descuento + Gastos + Reembolso + Impuesto)).ToString(), true);
            }

            // Four trailing blank lines end the ticket.
            await Printer.NewLine();
            await Printer.NewLine();
            await Printer.NewLine();
            await Printer.NewLine();
        }

        /// <summary>
        /// Reads Moneys as payments separated by '|', each split on ';' with field 1 as the PayType
        /// number and field 2 as the amount; field 0 is not read. A payment with fewer than three
        /// fields or a non-numeric value throws inside the inner try, is logged and skipped, and
        /// the other payments still count. If Moneys is null, Split throws before the change is
        /// taken off, so that invoice changes none of the sums.
        /// </summary>
        private void GetPayeds(Invoice invoice)
        {
            try
            {
                Console.WriteLine("Money: " + invoice.Moneys);
                string[] paids = invoice.Moneys.Split('|');
                // The change is given back in cash, once per invoice.
                Totalmoney -= invoice.Change;
                for (int i = 0; i < paids.Length; i++)
                {
                    try
                    {
                        string[] fields = paids[i].Split(';');
                        MoneyItem money = new MoneyItem();
                        money.Type = (PayType)Convert.ToInt32(fields[1]);
                        // Convert.ToDecimal parses with the current culture's decimal separator.
                        money.Total = Convert.ToDecimal(fields[2]);

                        switch (money.Type)
                        {
                            case PayType.Money:
                                Totalmoney += money.Total;
                                break;
                            case PayType.CreditCard:
                                Totalcard += money.Total;
                                break;
                            case PayType.Voucher:
                                Totalvales += money.Total;
                                break;
                            // Payment types other than the three named ones are counted as cash.
                            default:
                                Totalmoney += money.Total;
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("ERROR: " + e);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ERROR: " + e);
            }
        }
    }
}
