/*
 * Prints a payment receipt for one invoice on the Bluetooth printer through the static Printer
 * calls. The constructor loads what the receipt needs: the client for invoice.UserID, the business
 * row, and the invoice's money entries parsed by Functions.GetMoneys. Print first runs a series of
 * checks and returns after an alert if any of them fails. It then prints a header, the date and
 * note line, the client block and one padded line per money entry, with separators between them.
 * PrintTotal and Separador size their output to the paper width from Globals.Config.Printer80mm.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using POS_FORMS.Bluetooth;
using POS_FORMS.Models;

using Xamarin.Forms;

namespace POS_FORMS.Print
{
    public class PrintAbono
    {
        private Invoice invoice;
        private Business business;
        private Clients client;
        private List<MoneyItem> moneys;

        public PrintAbono(Invoice invoice)
        {
            this.invoice = invoice;
            client = ManagerDB.GetClientByID(invoice.UserID);
            // A client ID of 0 is treated as no client, and the generic name is printed in its
            // place.
            if (client.ID == 0)
            {
                client.Name = "Apreciado Cliente";
            }
            business = ManagerDB.GetBusiness();
            moneys = Functions.GetMoneys(invoice.Moneys);
        }

        public async Task Print()
        {           
            string NoteType = "";
            string Direccion = "";
            string telefono = "";
            string cRFC = "";


            // Both platform branches only check that the BT service has a selected device for that
            // platform; with none, an alert is shown and nothing is sent to the printer.
            if (Globals.Platform == PLATFORM.IOS)
            {
                var device = DependencyService.Get<BT>();
                if (device.IOS_device == null)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Punto de Venta", "No se ha establecido una impresora.", "Aceptar");
                    return;
                }
            }
            else
            {
                var device = DependencyService.Get<BT>();
                if (device.DROID_device == null)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Punto de Venta", "No se ha establecido una impresora.", "Aceptar");
                    return;
                }
            }

            // Footer must not equal the empty string before anything prints; a null Footer passes
            // this comparison.
            if(business.Footer == "")
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Punto de Venta", "Debes colocar primero una nota de pie en la configuración de negocio.", "Aceptar");
                return;
            }

            // Only null values stop printing here, so empty strings still pass.
            if(business.Name == null || business.Owner == null || business.Direction == null)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Punto de Venta", "Para imprimir notas debes tener los datos del negocio completos.", "Aceptar");
                return;
            }

            await Printer.Alignment(TEXTALIGNMENT.Left);


            // The logo and the Show* flags below are read from Globals.Business, while the printed
            // text fields come from the business row loaded in the constructor.
            if (!string.IsNullOrEmpty(Globals.Business.Logo))
            {
                await Printer.PrintImage( ImageBase64.Decode(Globals.Business.Logo));
            }
            else
            {
                var title = business.Name + "\n";
                await Printer.Bold(true);
                await Printer.PrintText(title);
                await Printer.Bold(false);
            }

            NoteType = " [ABONO]\n";

            var fiscal = string.Empty;
            // The regime text is added only when it is non-empty and ShowRegimen is set, and it
            // lands on its own line after the phone.
            if (!String.IsNullOrEmpty(business.Fiscal) && Globals.Business.ShowRegimen)
            {
                fiscal = "\n" + business.Fiscal;
            }

          

            var owner = "";
            if (Globals.Business.ShowOwner)
            {
                owner = business.Owner + "\n";
            }

            var rFC = "";
            if(Globals.Business.ShowRFC)
            {

                rFC = "RFC: " + business.Rfc + "\n";
            }

            await Printer.PrintText(
                owner +
                rFC +
                business.Direction + "\n" +
                business.Estado + "\n" +
                "Zip: " + business.Zip + " , " +
                "Tel: " + business.Phone +
             

                fiscal + "\n"
                );

            var numberOrder = string.Empty;
            // The note code and the [ABONO] tag appear only when Paid differs from
            // PayStatus.NotRegistredYet; otherwise the line holds only the date and time.
            if (invoice.Paid != (int)PayStatus.NotRegistredYet)
            {
                numberOrder = "\nNota: " + invoice.InvoiceCode + NoteType;
            }

            await Printer.PrintText(
                invoice.Date + ", " + invoice.Time + numberOrder + "\n" +
               Separador()
                );


            // Each optional client field carries its own leading newline and is skipped when
            // empty, so the name stays on the first line of the block.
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

            await Printer.PrintText("Nombre: " + client.Name + cRFC + Direccion + telefono + "\n" + Separador());

            // Each money entry prints as its Type and Total, both turned into text with ToString.
            foreach (var item in moneys)
            {
                await PrintTotal(item.Type.ToString(), item.Total.ToString(), true);
            }           

            await Printer.PrintText(Separador());

            await Printer.Alignment(TEXTALIGNMENT.Left);

            await Printer.NewLine();
            await Printer.NewLine();
            await Printer.NewLine();
            await Printer.NewLine();
        }     

        /// <summary>
        /// Pads with spaces so that title and price together fill 45 columns on 80 mm paper or 32
        /// otherwise. For example, an 8-character title and a 5-character price on narrow paper get
        /// 32 - 8 - 5 = 19 spaces.
        /// </summary>
        private async Task PrintTotal(string title, string price, bool isTotal = false)
        {
            var detail = string.Empty;
            var space = string.Empty;
            var spaceLeft = 0;

            if (Globals.Config.Printer80mm)
                spaceLeft = 45 - title.Length - price.Length;
            else
                spaceLeft = 32 - title.Length - price.Length;

            // When title and price together exceed the width, spaceLeft is zero or negative, the
            // loop never runs, and the two parts are joined with no gap.
            for (int i = 0; i < spaceLeft; i++)
            {
                space += " ";
            }

            detail = title + space + price;

            if (!isTotal)
                await Printer.PrintText(detail);
            else
                await Printer.PrintText(detail);
        }

        /// <summary>
        /// Returns a longer dash line for 80 mm paper and a shorter one otherwise.
        /// </summary>
        private string Separador()
        {
            if (Globals.Config.Printer80mm)
            {
                return "------------------------------------------------";
            }

            return "--------------------------------";
        }
    }
}
