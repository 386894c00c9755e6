/*
 * Prints to a virtual Bluetooth printer at Address, which appends every byte it receives to
 * PrinterFile. Each test notes the file length before acting and reads only what was written after
 * it. The tests choose the printer from PrintersPage, reconnect it after a restart, and check the
 * ticket of a saved note, a sale's comanda, the verification QR of a stamped note, a logo raster
 * and the alert shown when no printer is set. EndAppProcess clears the app's BT device and drops
 * the printer link, so the next TestApp.Start has to find and connect the printer itself.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Plugin.Bluetooth;
using POS_FORMS;
using POS_FORMS.Bluetooth;
using POS_FORMS.Print;
using POS_FORMS.Views.Config;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace POSFORMS.Tests
{
    public class PrintingTests
    {
        const string Address = "02:00:00:00:00:01";
        /// <summary>
        /// The address with its colons replaced by hyphens names the output file.
        /// </summary>
        internal static string PrinterFile => Path.Combine(TestApp.Home, "Documents", "bluetooth", "02-00-00-00-00-01.bin");

        /// <summary>
        /// Zero before the first print, when the file does not yet exist, so later comparisons
        /// still work.
        /// </summary>
        internal static long PrinterLength() => File.Exists(PrinterFile) ? new FileInfo(PrinterFile).Length : 0;

        /// <summary>
        /// Returns only the bytes past the offset: with start 100 and a 120-byte file, the last 20.
        /// </summary>
        internal static byte[] PrintedSince(long start) => File.ReadAllBytes(PrinterFile).Skip((int)start).ToArray();

        /// <summary>
        /// What the end of the app's process does, which a start in this one test process does
        /// not: the app's BT instance forgets its printer and the printer's link drops.
        /// </summary>
        static async Task EndAppProcess()
        {
            DependencyService.Get<BT>().DROID_device = null;
            // Single requires exactly one paired device, the virtual printer.
            using (var bluetooth = CrossBluetooth.Current)
                await (await bluetooth.GetPairedDevices()).Single().Disconnect();
        }

        static Invoice SaveTwoItemNote()
        {
            // The lines saved below add up to the totals: 2 × 10 + 5 × 5 = 45, and 50 paid minus
            // 45 leaves change of 5.
            var invoice = new Invoice
            {
                UserID = 1, InvoiceCode = "000042", Date = "2024-05-01", Time = "10:30:00", Employee = "Administrador",
                Description = "", SubTotal = 45m, Total = 45m, Paid = 1, Payed = 50m, Change = 5m, Moneys = "MXN;0;50|"
            };
            // The note is saved first, because the lines below use its ID for their InvoiceID.
            Assert.True(ManagerDB.InvoiceADD(invoice));
            Assert.True(ManagerDB.InvoiceItemADD(new Historial { InvoiceID = invoice.ID, Item = "Café de olla", Units = 2, Price = 10m, Total = 20m }));
            Assert.True(ManagerDB.InvoiceItemADD(new Historial { InvoiceID = invoice.ID, Item = "Pan dulce", Units = 5, Price = 5m, Total = 25m }));
            return invoice;
        }

        static bool Holds(byte[] data, byte[] part)
        {
            // Tries every start index where the part still fits: a 10-byte data array and a 3-byte
            // part try indexes 0 to 7.
            for (int i = 0; i + part.Length <= data.Length; i++)
                if (data.Skip(i).Take(part.Length).SequenceEqual(part))
                    return true;
            return false;
        }

        [Fact]
        public async Task ChoosingTheVirtualPrinterConnectsItAndPrintsTheTestLine()
        {
            // With no device remembered and a fresh database, no printer is connected before one
            // is chosen.
            await EndAppProcess();
            await TestApp.Start(freshDatabase: true);
            var page = new PrintersPage();
            await Application.Current.MainPage.Navigation.PushAsync(page);
            var list = page.FindByName<ListView>("Data");

            TestApp.Press(page, "Buscar Impresoras");
            // Searching lists exactly one printer, and its single label shows the virtual
            // printer's name.
            await TestApp.Until(() => list.TemplatedItems.Count == 1);
            Assert.Equal("Impresora virtual", TestApp.Descendants(((ViewCell)list.TemplatedItems[0]).View).OfType<Label>().Single().Text);

            var start = PrinterLength();
            // Queued before the tap, so the confirmation that choosing a printer asks for is
            // answered yes.
            Dialogs.Answers.Enqueue(true);
            list.NotifyRowTapped(0, null);
            await TestApp.Until(() => PrinterLength() > start);

            Assert.True(DependencyService.Get<BT>().DROID_device.IsConnected);
            // Choosing the printer writes only one line feed to it.
            Assert.Equal(new byte[] { 0x0A }, PrintedSince(start));
            // The chosen address is saved in the configuration as PrinterUUID.
            Assert.Equal(Address, ManagerDB.ConfigRead().PrinterUUID);
        }

        [Fact]
        public async Task TheChosenPrinterIsConnectedAgainAfterARestart()
        {
            await TestApp.Start(freshDatabase: true);
            Globals.Config.PrinterUUID = Address;
            // Saved before EndAppProcess, so the restart can find the printer only through the
            // stored configuration.
            ManagerDB.ConfigSave(Globals.Config);
            await EndAppProcess();

            await TestApp.Start();

            var device = DependencyService.Get<BT>().DROID_device;
            Assert.Equal(Address, device.Address);
            Assert.True(device.IsConnected);
        }

        [Fact]
        public async Task PrintInvoiceWritesTheTicketOfASavedNote()
        {
            await TestApp.Start(freshDatabase: true);
            await DependencyService.Get<BT>().ConnectToDevice(Address);
            var invoice = SaveTwoItemNote();
            var start = PrinterLength();
            // The culture the app gives its main thread.
            CultureInfo.CurrentCulture = new CultureInfo("es-MX", true);

            await new PrintInvoice(invoice).Print(false);

            var ticket = PrintedSince(start);
            // The ticket bytes are read as code page 437 text for the line checks.
            var text = Encoding.GetEncoding(437).GetString(ticket);
            // The business name line must come right after those three control bytes, as one
            // unbroken run.
            Assert.True(Holds(ticket, new byte[] { 0x1B, 0x45, 1 }.Concat(Encoding.ASCII.GetBytes("TeltelinPOS\n")).ToArray()));
            // Each item prints its name on one line, then units, unit price and line total in
            // space-padded columns.
            Assert.Contains("Café de olla\n2         $10.00        $20.00\n", text);
            Assert.Contains("Pan dulce\n5         $5.00         $25.00\n", text);
            Assert.Contains("Total                     $45.00\n", text);
            Assert.Contains("{BN000042", text);
            // The ticket ends with ESC a 0 followed by five line feeds, and nothing is written
            // after them.
            Assert.EndsWith("\x1B" + "a\0\n\n\n\n\n", text);
            // Printing the ticket also raises the note's saved CopyNumber to 1.
            Assert.Equal(1, ManagerDB.GetInvoiceByID(invoice.ID).CopyNumber);
        }

        [Fact]
        public async Task TheComandaOfASalePrintsTheDateAndTheEmployeeOnLinesOfTheirOwn()
        {
            await TestApp.Start(freshDatabase: true);
            await DependencyService.Get<BT>().ConnectToDevice(Address);
            var page = await Shop.OpenSale();
            await Shop.AddArticle(page, Shop.Demo(1));
            Shop.Pay(await Shop.Charge(page), "50");
            var done = await Shop.Done();
            // Taken after the sale is done, so anything printed while finishing the sale is left
            // out.
            var start = PrinterLength();

            TestApp.Press(done, "Comanda");

            string text = "";
            // The lambda stores each read in text, so the assertion below sees the read that first
            // held "Nombre: ".
            await TestApp.Until(() => (text = Encoding.GetEncoding(437).GetString(PrintedSince(start))).Contains("Nombre: "));
            // The date and time share a line, joined by ", ", and the employee follows on the next
            // line.
            Assert.Contains("Fecha: " + done.invoice.Date + ", " + done.invoice.Time + "\nEmpleado: Empleado\n", text);
        }

        [Fact]
        public async Task AStampedNotePrintsTheLastEightCharactersOfItsSealInTheVerificationQr()
        {
            await TestApp.Start(freshDatabase: true);
            await DependencyService.Get<BT>().ConnectToDevice(Address);
            var invoice = SaveTwoItemNote();
            invoice.Facturado = 1;
            invoice.Uuid = "5FB2822E-396D-4725-8521-CDC4BDD20CCF";
            invoice.SatSign = "aB3dE5fG7hJ9kL1mN3pQ5rS7tU9vW1xY3zA5bC7dE9f+G1hJ3kL5mN7pQ9rS1t==";
            // The stamp fields are saved before printing, and the note object printed is the one
            // holding them.
            Assert.True(ManagerDB.InvoiceUpdate(invoice));
            var start = PrinterLength();

            await new PrintInvoice(invoice).Print(false);

            var text = Encoding.GetEncoding(437).GetString(PrintedSince(start));
            Assert.Contains("?id=5FB2822E-396D-4725-8521-CDC4BDD20CCF&", text);
            // The QR holds only the seal's last eight characters: "...pQ9rS1t==" gives "Q9rS1t==".
            Assert.Contains("&fe=Q9rS1t==", text);
        }

        [Fact]
        public async Task PrintInvoiceWithALogoPrintsItsRaster()
        {
            await TestApp.Start(freshDatabase: true);
            await DependencyService.Get<BT>().ConnectToDevice(Address);
            // A 20 × 10 logo, every pixel opaque black.
            using (var logo = new Image<Rgba32>(20, 10, new Rgba32(0, 0, 0)))
            using (var png = new MemoryStream())
            {
                logo.SaveAsPng(png);
                // The logo is stored as the PNG's bytes in Base64.
                Globals.Business.Logo = Convert.ToBase64String(png.ToArray());
            }
            var start = PrinterLength();

            await new PrintInvoice(SaveTwoItemNote()).Print(false);

            // ESC a 0, then GS v 0 0 with 3 bytes a row, 10 rows, all dark: FF FF F0 each.
            var ticket = PrintedSince(start);
            // A row of 20 pixels needs 3 bytes, since 20 / 8 rounds up to 3; that is 20 dark bits
            // and 4 padding bits, hence FF FF F0.
            Assert.Equal(new byte[] { 0x1B, 0x61, 0, 0x1D, 0x76, 0x30, 0, 3, 0, 10, 0 }, ticket.Take(11));
            Assert.Equal(Enumerable.Repeat(new byte[] { 0xFF, 0xFF, 0xF0 }, 10).SelectMany(r => r), ticket.Skip(11).Take(30));

            // A logo on a transparent background: only its opaque left half prints dark.
            using (var logo = new Image<Rgba32>(20, 10, new Rgba32(0, 0, 0, 0)))
            using (var png = new MemoryStream())
            {
                // Only the left 10 columns are made opaque black; the rest stay fully transparent.
                for (int y = 0; y < 10; y++)
                    for (int x = 0; x < 10; x++)
                        logo[x, y] = new Rgba32(0, 0, 0);
                logo.SaveAsPng(png);
                Globals.Business.Logo = Convert.ToBase64String(png.ToArray());
            }
            start = PrinterLength();
            await new PrintInvoice(SaveTwoItemNote()).Print(false);
            // 10 dark bits per row give FF, then C0 for the next 2 bits, then 00; transparent
            // pixels print light.
            Assert.Equal(Enumerable.Repeat(new byte[] { 0xFF, 0xC0, 0x00 }, 10).SelectMany(r => r), PrintedSince(start).Skip(11).Take(30));
        }

        [Fact]
        public async Task WithNoPrinterChosenPrintInvoiceShowsTheAlertAndWritesNothing()
        {
            // Without a remembered device and with a fresh database, no printer is set.
            await EndAppProcess();
            await TestApp.Start(freshDatabase: true);
            var invoice = SaveTwoItemNote();
            var start = PrinterLength();
            Dialogs.Alerts.Clear();

            await new PrintInvoice(invoice).Print(false);

            // The printer file did not grow at all.
            Assert.Equal(start, PrinterLength());
            Assert.Contains(("Punto de Venta", "No se ha establecido una impresora."), Dialogs.Alerts);
        }
    }
}
