/*
 * Prints a shortage list for a set of inventory items to the Bluetooth receipt printer. Print
 * first checks that a printer is set for the current platform. It then prints a business header
 * from Globals.Business and a centered title with today's date. PrintItem prints one padded line
 * per item, in list order.
 */
using POS_FORMS.Print;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace POS_FORMS.Print
{
    public class PrintItemsFaltantes
    {
        List<Inventario> items;

        /// <summary>
        /// The list is kept as given and is read only when Print runs.
        /// </summary>
        public PrintItemsFaltantes(List<Inventario> items)
        {
            this.items = items;
        }

        public async Task Print()
        {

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

            await Bluetooth.Printer.Alignment(Bluetooth.TEXTALIGNMENT.Left);
            // Unlike the invoice ticket, this header has no check for complete business data or a
            // footer, and all of its fields come from Globals.Business.
            if (!string.IsNullOrEmpty(Globals.Business.Logo))
            {
                await Bluetooth.Printer.PrintImage(ImageBase64.Decode(Globals.Business.Logo));              
            }
            else
            {
                var title = Globals.Business.Name + "\n";
                await Bluetooth.Printer.Bold(true);
                await Bluetooth.Printer.PrintText(title);
                await Bluetooth.Printer.Bold(false);
            }

            var regimen = string.Empty;

            if (!string.IsNullOrEmpty(Globals.Business.Fiscal) && Globals.Business.ShowRegimen)
            {
                regimen = "\n" + Globals.Business.Fiscal;
            }

            var Owner = "";

            if (Globals.Business.ShowOwner)
            {
                Owner = Globals.Business.Owner + "\n";
            }

            string rfc = "";
            if (Globals.Business.ShowRFC)
            {
                rfc = "RFC: " + Globals.Business.Rfc + "\n";
            }

            await Bluetooth.Printer.PrintText(Owner + rfc + Globals.Business.Direction
            + "\n" + Globals.Business.Estado + "\nZip: " + Globals.Business.Zip + " , Tel: " + Globals.Business.Phone + regimen + "\n");

            await Bluetooth.Printer.Alignment(Bluetooth.TEXTALIGNMENT.Center);
            await Bluetooth.Printer.PrintText("[FALTANTES]");
            // The date uses the current culture's day and month names.
            await Bluetooth.Printer.PrintText(DateTime.Now.ToString("dddd, dd MMMM yyyy"));
            await Bluetooth.Printer.NewLine();
            await Bluetooth.Printer.NewLine();


            await Bluetooth.Printer.Alignment(Bluetooth.TEXTALIGNMENT.Left);

            foreach (var item in items)
            {
                await PrintItem(item);             
            }

            await Bluetooth.Printer.NewLine();
            await Bluetooth.Printer.NewLine();
            await Bluetooth.Printer.NewLine();
        }

        /// <summary>
        /// Each line shows the missing units, MinUnits minus Units, in brackets, then the
        /// description right-aligned to 45 characters with the 80mm setting and 32 otherwise.
        /// MinUnits 10 and Units 4 give "[6] " (4 characters), and with Description "Leche" (5) the
        /// narrow width adds 23 spaces. A description too long for the width gets no padding.
        /// </summary>
        async Task PrintItem(Inventario item)
        {

            string vSpace = string.Empty;

            int padding = 45;

            string Units = string.Format("[{0}] ", (item.MinUnits - item.Units));




            if (Globals.Config.Printer80mm)
            {
                padding = 45 - Units.Length -item.Description.Length;
            }
            else
            {
                padding = 32 - Units.Length - item.Description.Length;
            }

            for (int i = 0; i < padding; i++)
            {
                vSpace += " ";
            }


            await Bluetooth.Printer.PrintText(Units+vSpace+item.Description);
        }


    }
}
