/*
 * Prints an order ticket for one invoice on the Bluetooth printer. The constructor loads the
 * client, printed under a generic name when its ID is 0, and the invoice's item rows from
 * ManagerDB.GetItemsInvoice. Print stops with an alert when no device is selected for the current
 * platform. Otherwise it prints the date and time with an optional employee line, an optional
 * table line, the client name, then each item, the optional description and four line feeds. It
 * waits one second before returning.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using POS_FORMS.Bluetooth;
using Xamarin.Forms;

namespace POS_FORMS.Print
{
    public class PrintComanda
    {
        private Invoice invoice;
        private Clients client;
        private List<Historial> historial;

        public PrintComanda(Invoice invoice)
        {

            this.invoice = invoice;

            client = ManagerDB.GetClientByID(invoice.UserID);
            if (client.ID == 0)
            {
                client.Name = "Apreciado Cliente";
            }
            historial = ManagerDB.GetItemsInvoice(invoice.ID);
        }

        public async Task Print(bool isAbono = false)
        {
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

            await Printer.Alignment(TEXTALIGNMENT.Left);

          
            var employe = "";
            // A null Employee passes this check and adds "Empleado: " with nothing after it, on
            // the line after the date.
            if (invoice.Employee != "")
            {
                employe = "\nEmpleado: " + invoice.Employee;
            }

            await Printer.PrintText(

                "Fecha: " + invoice.Date + ", " + invoice.Time + employe + "\n" +
                Separador()
                );

            // The table line and its separator are printed only when Table is non-empty.
            if (!string.IsNullOrEmpty(invoice.Table))
            {
                await Printer.PrintText("Mesa: " + invoice.Table + "\n" +  Separador());
            }

            await Printer.PrintText("Nombre: " + client.Name + "\n" + Separador());

            foreach (var item in historial)
            {
                await PrintItem(item);
            }

            await Printer.PrintText(Separador());

            await Printer.Alignment(TEXTALIGNMENT.Left);

            if (!String.IsNullOrEmpty(invoice.Description))
            {
                // The description is indented by one space and printed only when non-empty.
                await Printer.PrintText(" " + invoice.Description + "\n" + Separador());
            }


            await Printer.NewLine();
            await Printer.NewLine();
            await Printer.NewLine();
            await Printer.NewLine();


            // The returned task completes only one second after the last feed, so a caller
            // awaiting Print waits at least that long.
            await Task.Delay(1000);

        }

        /// <summary>
        /// An item prints in bold as its units followed by its name, so units 2 and item "Taco"
        /// give "2 Taco". A non-empty Nota follows as a separate, non-bold print inside brackets.
        /// </summary>
        private async Task PrintItem(Historial item)
        {
            await Printer.Bold(true);
            await Printer.PrintText(string.Format("{0} {1}", item.Units, item.Item));
            await Printer.Bold(false);

            if (!String.IsNullOrEmpty(item.Nota))
            {
                await Printer.PrintText(" [" + item.Nota + "]" + "\n");
            }
        }

        /// <summary>
        /// The dash line is longer for 80 mm paper and shorter otherwise.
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
