/*
 * Prints a sales ticket for one invoice to a Bluetooth receipt printer. The constructor loads the
 * client, the business record and the invoice's item lines from ManagerDB. Print then checks that
 * a printer and the business data are set. It sends, in order, the header, client block, items,
 * totals, payments, tax-invoice data, footer and a scannable code through Bluetooth.Printer.
 * PrintItem, PrintTotal and the discount loop pad with spaces to a width chosen by
 * Globals.Config.Printer80mm, and Separador gives the matching dash line. A footer print that
 * reports success increments CopyNumber and saves the invoice, so the next print is marked as a
 * copy.
 */
using POS_FORMS.Models;
using POS_FORMS.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace POS_FORMS.Print
{
    /// <summary>
    /// The client, business and item lines are loaded once in the constructor, and every Print call
    /// on this instance reads those same objects.
    /// </summary>
    public  class PrintInvoice
    {
        Invoice invoice;
        Business business;
        Clients client;
        List<Historial> historial;

        public PrintInvoice(Invoice invoice)
        {
            this.invoice = invoice;
            // The client is looked up by invoice.UserID. If the result has ID 0, its Name is
            // replaced by a generic greeting, which the Nombre line then prints.
            client = ManagerDB.GetClientByID(invoice.UserID);

            if (client.ID == 0)
            {
                client.Name = "Apreciado Cliente";         
            }

            business = ManagerDB.GetBusiness();

            // historial holds the item lines that Print walks through, in the order ManagerDB
            // returns them.
            historial = ManagerDB.GetItemsInvoice(invoice.ID);
        }

        /// <summary>
        /// isAbono selects the partial-payment layout. While the invoice is not yet covered, the
        /// totals, payment, status and tax-invoice blocks are skipped, and only the header, client,
        /// items, footer and code print.
        /// </summary>
        public async Task Print(bool isAbono = false)
        {
            decimal descuento = 0;
            string Direccion = "";

            string telefono = "";
            string cRFC = "";
            string NoteType = "";

            // Each early return below shows an alert and sends nothing to the printer. Which
            // device field is checked depends on the platform.
            if (Globals.Platform == PLATFORM.IOS)
            {
                if (DependencyService.Get<Bluetooth.BT>().IOS_device == null)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Punto de Venta", "No se ha establecido una impresora.", "Aceptar");
                    return;
                }
            }
            else
            {            
                if (DependencyService.Get<Bluetooth.BT>().DROID_device == null)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Punto de Venta", "No se ha establecido una impresora.", "Aceptar");
                    return;
                }
            }

            // The footer is required because its print result later decides whether the copy
            // counter advances.
            if (business.Footer == "")
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Punto de Venta", "Debes colocar primero una nota de pie en la configuración de negocio.", "Aceptar");
                return;
            }

            // Name, Owner and Direction must be non-null here; empty strings pass this check.
            if ((business.Name == null) || (business.Owner == null) || (business.Direction == null))
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Punto de Venta", "Para imprimir notas debes tener los datos del negocio completos.", "Aceptar");
                return;
            }

            await Bluetooth.Printer.Alignment(Bluetooth.TEXTALIGNMENT.Left);

            // The logo comes from Globals.Business, while the text title uses the business loaded
            // in the constructor. When a logo is set, the name is not printed as text.
            if (!string.IsNullOrEmpty(Globals.Business.Logo))
            {
               await  Bluetooth.Printer.PrintImage(ImageBase64.Decode(Globals.Business.Logo));
            }
            else
            {
                var title = business.Name + "\n";
                await Bluetooth.Printer.Bold(true);
                await Bluetooth.Printer.PrintText(title);
                await Bluetooth.Printer.Bold(false);
            }

            // CopyNumber 0 marks the first print as the original; later prints show the count, so
            // CopyNumber 2 gives " COPIA: [2]".
            if(invoice.CopyNumber == 0)
            {
                NoteType = " [ORIGINAL]\n";
            }
            else
            {
                NoteType = " COPIA: [" + invoice.CopyNumber + "]\n";
            }

            var regimen = string.Empty;

            // The regime, owner and RFC parts are each optional. An omitted part is an empty
            // string carrying no newline, so it leaves no blank line in the address block.
            if (!string.IsNullOrEmpty(business.Fiscal) && Globals.Business.ShowRegimen )
            {
                regimen = "\n" + business.Fiscal;
            }

            var Owner = "";

            if (Globals.Business.ShowOwner)
            {
                Owner = business.Owner + "\n";
            }


            string rfc = "";
            if (Globals.Business.ShowRFC)
            {
                rfc = "RFC: " + business.Rfc + "\n";
            }

            await Bluetooth.Printer.PrintText(Owner + rfc + business.Direction
            + "\n" + business.Estado + "\nZip: " + business.Zip + " , Tel: " + business.Phone + regimen + "\n");

            //Date
            string Status = string.Empty;
            // When Paid equals 4, the date line prints without the note code and without the
            // original/copy marker.
            if (invoice.Paid != 4)
            {
                Status = "\nNota: " + invoice.InvoiceCode + NoteType;
            }

            string employee = "";

            if(invoice.Employee != "")
            {
                employee = "Empleado: " + invoice.Employee;
            }

            await Bluetooth.Printer.PrintText(invoice.Date + ", " + invoice.Time + Status + employee + "\n" + Separador());

            // Each optional client field starts with its own newline, so missing fields are simply
            // left out of the Nombre block.
            if (!string.IsNullOrEmpty(client.RFC))
            {
                cRFC = "\nRFC:  " + client.RFC;
            }

            if (!string.IsNullOrEmpty(client.Direcction))
            {
                Direccion = "\n" + client.Direcction;
            }

            if (!string.IsNullOrEmpty(client.Phone))
            {
                telefono = "\nTel:  " + client.Phone;
            }

            string info = string.Empty;

            // The table line prints only for invoices that have a Table value.
            if (!string.IsNullOrEmpty(invoice.Table))
            {
                await Bluetooth.Printer.PrintText("Mesa: " + invoice.Table + "\n" + Separador());
            }
                //Client Data
            await Bluetooth.Printer.PrintText("Nombre: " + client.Name + cRFC + Direccion
            + telefono + "\n" + Separador());


            //Print Items

            foreach (var item in historial)
            {
                // Default, Kilos and Litros print the same way. An item of any other type prints no
                // line of its own, but its discount still prints.
                if(item.TypeUnit == (int)TypeUnits.Default)
                {
                    await PrintItem(item);                 
                }

                if (item.TypeUnit == (int)TypeUnits.Kilos)
                {
                    await PrintItem(item);
                }

                if (item.TypeUnit == (int)TypeUnits.Litros)
                {
                    await PrintItem(item);
                }

                // Each item with Descuento above zero gets its own line with the negative amount
                // right-aligned. On the narrow setting Spaces is 30, so "Descuento" (9) plus
                // "-$5.00" (6) leaves 15 spaces, for a 30-character line.
                if(item.Descuento > 0)
                {
                    string vTitle = "Descuento";
                    string vSpace = "";
                    int Spaces = 38;

                    var Desc = string.Format("-{0:C}", item.Descuento);

                    if (Globals.Config.Printer80mm)
                    {
                        Spaces = 40;
                    }
                    else
                    {
                        Spaces = 30;
                    }

                    for(int i =vTitle.Length+ Desc.Length; i<Spaces; i++)
                    {
                        vSpace += " ";
                    }

                    await Bluetooth.Printer.PrintText(vTitle + vSpace + Desc);
                }               
            }

            await Bluetooth.Printer.PrintText(Separador());

            //Insert Footer Data
            string iSubTotal = "";
            string iTax = "";
            string Descuento = "";
            string iTotal = "";
            string _Status = "";
            string Promocion = "";

            // Amounts use the current culture's currency format; the discount and promotion
            // strings get a leading minus.
            iSubTotal = string.Format("{0:C}", invoice.SubTotal);
            iTax = string.Format("{0:C}", invoice.Impuesto);
            Descuento = string.Format("-{0:C}", invoice.Descuento);
            iTotal = string.Format("{0:C}", invoice.Total);
            Promocion = string.Format("-{0:C}", invoice.Promocion);


            // Sums every recorded abono for this invoice. If either Payed or that sum reaches
            // Total, the layout falls back to the full ticket and Paid is set to 1 in memory. That
            // changes the status text, and the new Paid goes to InvoiceUpdate with the rest of the
            // invoice when the print succeeds.
            if (isAbono)
            {
                decimal TotalAbono = 0;

                foreach (var item in ManagerDB.GetAbonosByOrder(invoice.ID))
                {
                    TotalAbono += item.abono;
                }

                if (invoice.Payed >= invoice.Total || TotalAbono >= invoice.Total)
                {
                    isAbono = false;
                    invoice.Paid = 1;
                }

                await Bluetooth.Printer.PrintText(info);

            }

            // Paid is used as an index into Strings.InvoiceStatus, so it must stay within that
            // array's range.
            _Status = Strings.InvoiceStatus[invoice.Paid];

            if (!isAbono)
            {
                await PrintTotal("SubTotal", iSubTotal, false);
                await PrintTotal("I.V.A", iTax, false);
                if (invoice.Descuento > 0 || descuento >0)
                {
                    await PrintTotal("Descuento", Descuento, true);
                }
                if (invoice.Promocion > 0)
                {
                    await PrintTotal("Promocion", Promocion, true);
                }
                await PrintTotal("Total", iTotal, true);

                // Prints one line per payment kind found in the invoice's Moneys string.
                await GetPayeds(invoice.Moneys);

                // A Paid of 0 with a partial payment shows the amount received and the amount
                // remaining. For example, Total 100 and Payed 60 print Recibido $60.00 and
                // Faltante $40.00.
                if (invoice.Paid == 0 && invoice.Total >0 && invoice.Payed < invoice.Total)
                {
                    var faltante = invoice.Total - invoice.Payed;
                    await PrintTotal("Recibido",string.Format("{0:C}", invoice.Payed),false);
                    await PrintTotal("Faltante", string.Format("{0:C}", faltante), false);
                }

                // A Paid of 1 shows the change when it is not negative. It also shows card details
                // when Card_Info holds JSON that deserializes to a non-null object.
                if (invoice.Paid == 1)
                {
                    if (invoice.Change >= 0)
                    {
                        await PrintTotal("Cambio", string.Format("{0:C}", invoice.Change), false);
                    }

                    if (!string.IsNullOrEmpty(invoice.Card_Info))
                    {
                        iZettleModel infoPay = Newtonsoft.Json.JsonConvert.DeserializeObject<iZettleModel>(invoice.Card_Info);

                        if (infoPay != null)
                        {
                             await Bluetooth.Printer.PrintText(Separador());
                            await Bluetooth.Printer.PrintText(infoPay.applicationName);
                            await Bluetooth.Printer.PrintText(infoPay.obfuscatedPan);
                            await Bluetooth.Printer.PrintText(infoPay.cardBrand);
                            await Bluetooth.Printer.PrintText("AUTH: " + infoPay.authorizationCode);
                            await Bluetooth.Printer.PrintText(infoPay.AID);
                            await Bluetooth.Printer.PrintText("AUTORIZADO MEDIANTE FIRMA ELECTRONICA");
                        }
                    }

                }

                await Bluetooth.Printer.PrintText(Separador() + "\nEstado: " + _Status + "\n" + Separador());

                if(invoice.Description != "")
                {
                    await Bluetooth.Printer.PrintText(" " + invoice.Description + "\n" + Separador());
                }


                // Tax-invoice data prints only when Facturado is non-zero and Uuid is present.
                if(invoice.Facturado != 0 && !string.IsNullOrEmpty(invoice.Uuid))
                {
                    await Bluetooth.Printer.PrintText("\nFACTURA " + invoice.FacturaCode + "\n" + Separador());

                    await Bluetooth.Printer.PrintText("UUID: " + invoice.Uuid);
                    await Bluetooth.Printer.PrintText("Fecha CFDI: " + invoice.CdfiDate);
                    await Bluetooth.Printer.PrintText("Cert. SAT: " + invoice.SatCertNumber);


                    if (!string.IsNullOrEmpty(invoice.RfcProvCertif)){
                        await Bluetooth.Printer.PrintText("RFC PAC: " + invoice.RfcProvCertif);
                    }                 

                    // A client without an RFC uses a fixed placeholder RFC in the QR data.
                    string _rfc = client.RFC;

                    if (string.IsNullOrEmpty(_rfc))
                    {
                        _rfc = "XAXX010101000";
                    }
                    string SatSing = "";

                    // The fe field is the last 8 characters of the signature. A null or shorter
                    // signature falls back to zeros.
                    try
                    {
                        SatSing = invoice.SatSign.Substring(invoice.SatSign.Length - 8);
                    }
                    catch(Exception)
                    {
                        SatSing = "00000000";
                    }
                    

                    // The QR text is a verification link. It carries the UUID, the business RFC,
                    // the client RFC, the total with two decimals and the eight signature
                    // characters.
                    var url = "https://verificacfdi.facturaelectronica.sat.gob.mx/default.aspx?id="+ invoice.Uuid+"&re="+ business.Rfc +"&rr="+_rfc+"&tt="+ invoice.Total.ToString("0.00") + "&fe="+SatSing;

                    // The QR code is centered, then alignment returns to left for the text that
                    // follows.
                    await Bluetooth.Printer.Alignment(Bluetooth.TEXTALIGNMENT.Center);

                    await Bluetooth.Printer.CodeQR(url, Bluetooth.QRCODE.Size_10);
                    await Bluetooth.Printer.Alignment(Bluetooth.TEXTALIGNMENT.Left);
                    await Bluetooth.Printer.NewLine();

                }

            }


            // The footer's print result is kept; only a true result advances CopyNumber below.
            bool PrintStatus = await Bluetooth.Printer.PrintText(business.Footer + "\n");


            await Bluetooth.Printer.NewLine();

            await Bluetooth.Printer.Alignment(Bluetooth.TEXTALIGNMENT.Center);

            // The closing code encodes "N" plus InvoiceCode. It prints as a QR code when UseiQR is
            // set and as a CODE128 barcode otherwise.
            if(Globals.Config.UseiQR)
            {
                await Bluetooth.Printer.CodeQR("N"+ invoice.InvoiceCode, Bluetooth.QRCODE.Size_10);

            }else
            {
                await Bluetooth.Printer.CodeBar("N"+ invoice.InvoiceCode, 80, 3, Bluetooth.BARCODE.CODE128);

            }
            
            await Bluetooth.Printer.Alignment(Bluetooth.TEXTALIGNMENT.Left);
            await Bluetooth.Printer.NewLine();

            await Bluetooth.Printer.NewLine();
            await Bluetooth.Printer.NewLine();
            await Bluetooth.Printer.NewLine();
            await Bluetooth.Printer.NewLine();

            // Incrementing and saving here means a reprint of the same invoice is labelled as a
            // copy. A failed footer print leaves the count unchanged.
            if (PrintStatus)
            {
                invoice.CopyNumber++;
                ManagerDB.InvoiceUpdate(invoice);
            }

            // Waits one second after everything has been sent before the task completes.
            await Task.Delay(1000);
        }

        /// <summary>
        /// Parses Moneys as entries split by "|", each split by ";". Field 1 is the pay type as an
        /// integer and field 2 is the amount; field 0 is not read. Amounts are summed per kind, and
        /// each kind with a sum above zero prints one line.
        /// </summary>
        async Task GetPayeds(string Moneys)
        {
            try
            {
                if (string.IsNullOrEmpty(Moneys))
                {
                    System.Console.WriteLine("Money: null");
                    return;
                }


                var entries = Moneys.Split('|');

                System.Console.WriteLine("Money: " + entries.Length.ToString());

                decimal Efectivo = 0;
                decimal Tarjeta = 0;
                decimal Transfer = 0;

                // A malformed entry, such as one with missing fields or non-numeric values, is
                // skipped by the inner catch, and the other entries still count. For example, a
                // cash entry of 50 and a card entry of 30 print Efectivo $50.00 and Tarjeta
                // $30.00.
                for (int j = 0; j < entries.Length; j++)
                {
                    try
                    {
                        System.Console.WriteLine("Money: " + entries[j]);

                        var fields = entries[j].Split(';');

                        var money = new MoneyItem();

                        money.Currency = null;
                        money.Type = (PayType)Convert.ToInt32(fields[1]);
                        money.Exchange = 0;
                        money.Total = Convert.ToDecimal(fields[2]);

                        // Voucher payments are summed under the Transfer label, and any unlisted
                        // type counts as cash.
                        switch (money.Type)
                        {
                            case PayType.Money:
                                Efectivo += money.Total;
                                break;
                            case PayType.CreditCard:
                                money.Flag = "cc";
                                Tarjeta += money.Total;
                                break;
                            case PayType.Voucher:
                                money.Flag = "vh";
                                Transfer += money.Total;
                                break;
                            default:
                                Efectivo += money.Total;
                                break;
                        }

                        System.Console.WriteLine("Money: Type: " + money.Type + ",  total: " + string.Format("{0:C}", money.Total));
                    }
                    catch (Exception)
                    {

                    }

                }

                if(Efectivo > 0)
                {
                    await PrintTotal("Efectivo", string.Format("{0:C}", Efectivo), false);
                }

                if (Tarjeta > 0)
                {
                    await PrintTotal("Tarjeta", string.Format("{0:C}", Tarjeta), false);
                }

                if(Transfer > 0)
                {
                    await PrintTotal("Transfer", string.Format("{0:C}", Transfer), false);
                }
            }
            catch (Exception ex)
            {

                // An error outside the per-entry catch only logs, so no payment lines print.
                System.Console.WriteLine("ERROR: " + ex);
            }
        }


        /// <summary>
        /// Right-aligns price by padding to 45 characters with the 80mm setting and 32 otherwise.
        /// Title "Total" (5) and price "$120.00" (7) on the narrow setting give 20 spaces and a
        /// 32-character line. When title and price are longer than the width, no spaces are added.
        /// </summary>
        async Task PrintTotal(string title,string price, bool isTotal = false)
        {
            var total = string.Empty;
            var space = string.Empty;

            int chars = 45 - title.Length - price.Length;

            if (Globals.Config.Printer80mm)
            {
                chars = 45 - title.Length - price.Length;
            }
            else
            {
                chars = 32 - title.Length - price.Length;
            }

            for (int i=0; i< chars; i++)
            {
                space += " ";
            }

            total = title + space + price;

            if (!isTotal)
            {
                await Bluetooth.Printer.PrintText(total);
            }
            else
            {
                await Bluetooth.Printer.PrintText(total);
            }


        }

        /// <summary>
        /// Prints the item name on one line, then a row with units, unit price and line total, then
        /// the note if there is one. Column positions come from Len, which is 40 with the 80mm
        /// setting and 30 otherwise.
        /// </summary>
        async Task PrintItem(Historial item)
        {

            string line = string.Empty;
            string vSpace = string.Empty;
            string vSpace2 = string.Empty;
            string vSpace3 = string.Empty;

            var Precio = string.Format("{0:C}", item.Price);
            var Total = string.Format("{0:C}", item.Total);

            string badd = "     ";
            int Len = 38;

            if (Globals.Config.Printer80mm)
            {
                Len = 40;
            }
            else
            {
                Len = 30;
            }

            string Units = string.Format("{0}", item.Units);
           

            // badd is used only for its length, so the price column starts at Len/2 minus 5. With
            // Len 30 and Units "2", vSpace gets 9 spaces.
            for (int i = badd.Length + Units.Length; i < Len / 2; i++)
            {
                vSpace += " ";
            }

            // vSpace2 fills the gap so that Total ends at column Len. Continuing the example with
            // Precio and Total both "$10.00", i runs from 1+9+6 = 16 to 30-6 = 24, giving 8 spaces
            // and a 30-character line.
            for (int i = Units.Length + vSpace.Length + Precio.Length; i < Len - Total.Length; i++) {
                vSpace2 += " ";
            }


            // vSpace3 is exactly as wide as Precio and stands in for it when the price is hidden.
            for (int i = 0; i < Precio.Length; i++)
            {
                vSpace3 += " ";
            }

            // Only Default shows a unit price. Other types fill that space with blanks so the total
            // stays in its column.
            if(item.TypeUnit == (int)TypeUnits.Default)
            {
                line = Units + vSpace + Precio + vSpace2 + Total;
            }else
            {
                line = Units + vSpace + vSpace2 + vSpace3 + Total;
            }

            await Bluetooth.Printer.PrintText(item.Item);
           
            await Bluetooth.Printer.PrintText(line);

            if (!string.IsNullOrEmpty(item.Nota))
            {
                await Bluetooth.Printer.PrintText(" [" + item.Nota + "]\n");            
            }

        }


        /// <summary>
        /// Returns a dash line matching the width setting; the line for 80mm paper is longer.
        /// </summary>
        string Separador()
        {
            if (Globals.Config.Printer80mm)
            {
                return "------------------------------------------------";
            }

            return "--------------------------------";
        }

    }
}
