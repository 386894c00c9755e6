/*
 * Prints a titled report for a date range. It uses the same printer check and business header as
 * the daily report, lists every given invoice's code and total, and ends with a grand total. The
 * constructor sets the title from an index and takes the total from the caller, so Print does no
 * summing of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using POS_FORMS.Bluetooth;
using POS_FORMS.Models;
using Xamarin.Forms;

namespace POS_FORMS.Print
{
    public class PrintReportRange
    {
        Business business;
        List<Invoice> items;
        DateTime sdate;
        DateTime edate;
        decimal Total;
        string titleReport;

        /// <summary>
        /// index 0, 1 and 2 pick the VENTAS, INGRESOS and GASTOS titles; any other value leaves
        /// titleReport null, and the title then prints as [].
        /// </summary>
        public PrintReportRange(int index, DateTime sdate, DateTime edate, List<Invoice> invoices, decimal total)
        {
            this.sdate = sdate;
            this.edate = edate;
            items = invoices;
            this.Total = total;
            switch (index)
            {
                case 0:
                    titleReport = "VENTAS";
                    break;
                case 1:
                    titleReport = "INGRESOS";
                    break;
                case 2:
                    titleReport = "GASTOS";
                    break;
            }
            business = ManagerDB.GetBusiness();
        }

        public async Task Print()
        {
         
            // Shows an alert and returns before any output when no device is set for the running
            // platform; platforms other than iOS use the Android device.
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
            await Printer.PrintText("[" + titleReport + "]");

            // The day difference is cut to an int, so the end date prints only when it is at least
            // one full day after the start. From 08:00 to 20:00 on the same day gives 0.5, which
            // becomes 0, so only the start date prints. An end before the start also prints one
            // date.
            if ((int)(edate - sdate).TotalDays > 0)
            {
                await Printer.PrintText(sdate.ToString("dddd, dd MMMM yyyy"));
                await Printer.PrintText(edate.ToString("dddd, dd MMMM yyyy"));
            }
            else
            {
                await Printer.PrintText(sdate.ToString("dddd, dd MMMM yyyy"));
            }
            await Printer.NewLine();
            await Printer.NewLine();
            await Printer.Alignment(TEXTALIGNMENT.Left);

            foreach (var item in items)
            {
                // Every invoice in the list is printed, whatever its type, state or Hide flag.
                await Printer.PrintTotal("[ • ] " + item.InvoiceCode, item.Total.ToString(), true);               
            }

            await Printer.NewLine();
            await Printer.NewLine();
            // Prints the total passed to the constructor, not a sum of the lines above, so the two
            // can differ.
            await Printer.PrintTotal("Total: ", Total.ToString(), true);
            await Printer.NewLine();
            await Printer.NewLine();
            await Printer.NewLine();
            await Printer.NewLine();
        }
    }
}
