/*
 * Prints a stock listing grouped by category on the Bluetooth printer, after checking that a
 * device is selected for the current platform. Each category name prints centered and bold,
 * followed by its articles left-aligned and a blank line.
 */
using POS_FORMS.Bluetooth;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace POS_FORMS.Print
{
    public class PrintInventary
    {
        private System.Collections.Generic.List<Categorias> categorias;

        public PrintInventary()
        {            
        }

        public async Task Print()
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

            // Categories are reloaded on every call, so the field holds only the list from the
            // latest Print.
            categorias = ManagerDB.GetCategorias();
            foreach (var cat in categorias)
            {

                // Alignment is reset for every category because the article lines below switch it
                // to left.
                await Printer.Alignment(TEXTALIGNMENT.Center);
                await Printer.Bold(true);
                
                await Printer.PrintText(cat.Name);
                await Printer.Bold(false);

                var items = ManagerDB.GetArticuloByCategory(cat.Id, "id", false);
                await Printer.Alignment(TEXTALIGNMENT.Left);
                foreach (var item in items)
                {
                    // A tracked article with units 5 and description "Agua" prints as "x5 Agua",
                    // while an untracked one prints "∞ Agua" with no count.
                    if (item.Inventariar)
                    {
                        await Printer.PrintText(string.Format("x{0} {1}", item.Units, item.Description));
                    }
                    else
                    {
                        await Printer.PrintText(string.Format("∞ {0}", item.Description));
                    }
                }
                await Printer.NewLine();
            }


           

            // Four line feeds follow the last category.
            await Printer.NewLine();
            await Printer.NewLine();
            await Printer.NewLine();
            await Printer.NewLine();
        }
    }
}
