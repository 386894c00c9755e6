/*
 * These tests drive the report screens through the running test app, working from the Reportes
 * calendar to the day and date-range pages, their popups, the ticket printer and the mailed
 * spreadsheet. Notes, partial payments and expenses are written straight to the database first, so
 * each assertion can be traced back to the numbers in the fixture. Every test begins with Start,
 * which covers the previous page, rebuilds the database and connects the printer. Only after that
 * may it open a page through the calendar. Printed output is read from the printer's byte count
 * captured just before the print command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MimeKit;
using netDumbster.smtp;
using NPOI.XSSF.UserModel;
using POS_FORMS;
using POS_FORMS.Bluetooth;
using POS_FORMS.Models;
using POS_FORMS.Popups;
using POS_FORMS.Views.Reports;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace POSFORMS.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Builds a date in the current month. The tests use only days 13 to 17, which every month
        /// has.
        /// </summary>
        static DateTime Day(int day) => new DateTime(DateTime.Today.Year, DateTime.Today.Month, day);

        /// <summary>
        /// A peso payment of type Money. Card uses CreditCard, and Transfer uses Voucher, which the
        /// printed day lists under "Transfer".
        /// </summary>
        static MoneyItem Cash(decimal amount) => new MoneyItem { Currency = "MXN", Type = PayType.Money, Total = amount };

        static MoneyItem Card(decimal amount) => new MoneyItem { Currency = "MXN", Type = PayType.CreditCard, Total = amount };

        static MoneyItem Transfer(decimal amount) => new MoneyItem { Currency = "MXN", Type = PayType.Voucher, Total = amount };

        /// <summary>
        /// A note as a finished sale leaves it; a paid one gives back the change of what was paid.
        /// </summary>
        static Invoice Note(DateTime day, int paid, decimal total, decimal tax, decimal profit, params MoneyItem[] moneys)
        {
            // What was handed over is the sum of the payments. A note given no payments, such as a
            // pending one, has Payed 0.
            var payed = moneys.Sum(m => m.Total);
            // The code is the next invoice number in the notes' format, so notes are numbered in
            // the order they are created. Change is Payed minus Total only when paid is 1. For
            // example, Cash(150) on a note of 120 leaves change 30, while an unpaid note keeps 0.
            var invoice = new Invoice
            {
                UserID = 1, InvoiceCode = (ManagerDB.GetInvoiceNumber() + 1).ToString(Globals.FormatNotes),
                Fecha = day.ToString("yyyy-MM-dd"), Date = day.ToString("yyyy-MM-dd"), Time = "12:00:00", Employee = "Administrador",
                SubTotal = total - tax, Total = total, PriceUnit = total - tax, Impuesto = tax, Ganancia = profit,
                Paid = paid, Payed = payed, Change = paid == 1 ? payed - total : 0, Moneys = Functions.MoneytoString(moneys.ToList())
            };
            // Fails the test at once if the database refused the note, so later totals never rest
            // on a missing row.
            Assert.True(ManagerDB.InvoiceADD(invoice));
            return invoice;
        }

        /// <summary>
        /// On the 15th: 120 in cash (150 paid), 80 by card, 50 paid on the 14th's pending note of 200,
        /// and 30 of stationery; on the 16th, a sale of 500.
        /// </summary>
        static void SalesOnThe15th()
        {
            // Note 000001 is paid with 150 cash for a total of 120, so it carries change 30. Its
            // tax of 16 leaves a unit price of 104.
            Note(Day(15), 1, 120, 16, 40, Cash(150));
            Note(Day(15), 1, 80, 8, 20, Card(80));
            // Note 000003 is dated the 14th and left unpaid. The only money it brings to the 15th
            // is the 50 of the partial payment added next.
            var pending = Note(Day(14), 0, 200, 20, 60);
            Assert.True(ManagerDB.AbonoADD(new Abono { InvoiceID = pending.ID, abono = 50, Date = Day(15).ToString("yyyy-MM-dd") }));
            // Concept 0 is an expense, which the day list shows as "Gasto". Concept 1 appears as
            // "Salario" in the expense test.
            Assert.True(ManagerDB.MovimientoADD(new Movimiento { Fecha = Day(15).ToString("yyyy-MM-dd"), Consepto = 0, Cantidad = 30, Descripcion = "Papelería" }));
            // Note 000004 falls outside the day report of the 15th but inside the range from the
            // 15th to the 16th.
            Note(Day(16), 1, 500, 50, 100, Cash(500));
        }

        /// <summary>
        /// A fresh database and printer; the page the last test left in front is covered, as the end
        /// of the app's process does.
        /// </summary>
        static async Task Start()
        {
            // Covers the page left in front by an earlier test before the app restarts. MainPage
            // may still be null on the first run, which is why the null-conditional is used.
            PageLifecycle.Hide(Application.Current?.MainPage);
            await TestApp.Start(freshDatabase: true);
            // Connects the printer device, so that the print commands of later steps reach the
            // captured output.
            await DependencyService.Get<BT>().ConnectToDevice("02:00:00:00:00:01");
        }

        /// <summary>
        /// The Reportes tile's page; a tap on the day opens its report.
        /// </summary>
        static async Task<CalendarPage> OpenCalendar()
        {
            var page = new CalendarPage();
            await Application.Current.MainPage.Navigation.PushAsync(page);
            return page;
        }

        internal static async Task<ReportDayPage> OpenDay(int day)
        {
            // Reads the calendar control's grid of buttons and clicks the first one whose text is
            // the day number.
            var calendar = (await OpenCalendar()).FindByName<Xamarin.Plugin.Calendar.Controls.Calendar>("calendar");
            var button = ((Grid)calendar.Content).Children.OfType<Button>().First(b => b.Text == day.ToString());
            ((IButtonController)button).SendClicked();
            // The day page is pushed after the tap, so the helper waits for it before returning
            // it.
            await TestApp.Until(() => TestApp.Front is ReportDayPage);
            return (ReportDayPage)TestApp.Front;
        }

        /// <summary>
        /// The calendar's toolbar popup, asked for the sales from one day to another.
        /// </summary>
        static async Task AskRange(int from, int to)
        {
            var calendarPage = await OpenCalendar();
            // The calendar page has exactly one toolbar item, and its command opens the range
            // popup.
            calendarPage.ToolbarItems.Single().Command.Execute(null);
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is ReportCalendarPage);
            var popup = PopupNavigation.Instance.PopupStack.Last();
            // The first DatePicker is the start of the range and the second is the end.
            var dates = TestApp.Descendants(popup).OfType<DatePicker>().ToList();
            dates[0].Date = Day(from);
            dates[1].Date = Day(to);
            TestApp.Descendants(popup).OfType<Picker>().Single().SelectedIndex = 0;
            // Returns without waiting for a result, so a caller can check either the alert for a
            // bad range or the opened page.
            TestApp.Press(popup, "Ver reporte");
        }

        static async Task<ReportRangePage> OpenRange(int from, int to)
        {
            await AskRange(from, to);
            // Waits for the page in front and also for the popup to be gone, so the rows read
            // afterwards belong to the loaded range page.
            await TestApp.Until(() => TestApp.Front is ReportRangePage && PopupNavigation.Instance.PopupStack.Count == 0);
            return (ReportRangePage)TestApp.Front;
        }

        /// <summary>
        /// The amount beside a title, as the day page's cards and the range page's total show it.
        /// </summary>
        internal static string Shown(Page page, string title)
        {
            // The first label carrying the title text is taken. Its amount is the last other label
            // in the same grid.
            var label = TestApp.Descendants(page).OfType<Label>().First(l => l.Text == title);
            return ((Grid)label.Parent).Children.OfType<Label>().Last(l => l != label).Text;
        }

        static List<string> Rows(Page page)
        {
            var list = TestApp.Descendants(page).OfType<ListView>().Single();
            // Each list row becomes the texts of its labels joined by " | ", in the order they
            // appear in the cell. For example, "$104.00 | $16.00 | 000001 | $120.00".
            return Enumerable.Range(0, list.TemplatedItems.Count)
                .Select(i => string.Join(" | ", TestApp.Descendants(((ViewCell)list.TemplatedItems[i]).View).OfType<Label>().Select(l => l.Text)))
                .ToList();
        }

        /// <summary>
        /// What the printer received since start, once it ends with the last line and the paper feed.
        /// </summary>
        internal static async Task<string> Printed(long start, string lastLine)
        {
            string text = "";
            try
            {
                // The assignment inside the condition keeps the last decoded text. It is decoded
                // from the printer bytes written after start, and polling stops once that text
                // ends with the line followed by four line feeds.
                await TestApp.Until(() => (text = Encoding.GetEncoding(437).GetString(PrintingTests.PrintedSince(start))).EndsWith(lastLine + "\n\n\n\n"));
            }
            catch (TimeoutException) { }
            Assert.EndsWith(lastLine + "\n\n\n\n", text);
            return text;
        }

        /// <summary>A total line of a 58 mm ticket: the value ends at column 32.</summary>
        internal static string Line(string title, string value) => title.PadRight(32 - value.Length) + value + "\n";

        [Fact]
        public async Task ADayWithSalesListsItsNotesPaymentsAndExpensesWithItsTotals()
        {
            await Start();
            SalesOnThe15th();

            var page = await OpenDay(15);

            // These are the rows of the 15th, in the order shown. The partial payment of 50 on the
            // pending note of 200 carries tax 20 * 50 / 200 = 5, which leaves 45. The note of the
            // 16th is absent.
            Assert.Equal(new[]
            {
                "$104.00 | $16.00 | 000001 | $120.00",
                "$0.00 | $0.00 | Gasto | $30.00",
                "$72.00 | $8.00 | 000002 | $80.00",
                "$45.00 | $5.00 | [ABONO] | $50.00",
            }, Rows(page));
            // Ventas is sales plus the partial payment less expenses, 120 + 80 + 50 - 30 = 220.
            // Ganancias is 40 + 20 plus the share 60 * 50 / 200 = 15 of the pending note's profit.
            // Impuestos is 16 + 8 + 5 = 29.
            Assert.Equal("$220.00", Shown(page, "Ventas"));
            Assert.Equal("$75.00", Shown(page, "Ganancias"));
            Assert.Equal("$30.00", Shown(page, "Gastos"));
            Assert.Equal("$29.00", Shown(page, "Impuestos"));
        }

        [Fact]
        public async Task AnExpenseAddedOnTheDayShowsAndChangesItsTotals()
        {
            await Start();
            SalesOnThe15th();
            var page = await OpenDay(15);

            TestNotes.Toolbar(page, "Agregar Gasto");
            var popup = (GastosPage)PopupNavigation.Instance.PopupStack.Single();
            var entries = TestApp.Descendants(popup).OfType<Entry>().ToList();
            // The first entry is the description and the second is the amount. Picker index 1
            // saves concept 1, which is listed as "Salario".
            entries[0].Text = "Sueldo de Ana";
            entries[1].Text = "100";
            TestApp.Descendants(popup).OfType<Picker>().Single().SelectedIndex = 1;
            TestApp.Press(popup, "Agregar gasto");
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);

            var saved = ManagerDB.GetMovimientosByDate(Day(15).ToString("yyyy-MM-dd"), Day(15).ToString("yyyy-MM-dd"));
            Assert.Contains(saved, m => m.Descripcion == "Sueldo de Ana" && m.Consepto == 1 && m.Cantidad == 100);
            Assert.Contains("$0.00 | $0.00 | Salario | $100.00", Rows(page));
            // Expenses become 30 + 100 = 130, and the shown sales drop to 250 - 130 = 120.
            Assert.Equal("$130.00", Shown(page, "Gastos"));
            Assert.Equal("$120.00", Shown(page, "Ventas"));
        }

        [Fact]
        public async Task ADateRangeListsAndSumsThePaidNotesOfThoseDays()
        {
            await Start();
            Note(Day(13), 1, 10, 0, 0, Cash(10));
            var first = Note(Day(14), 1, 100, 0, 0, Cash(100));
            var second = Note(Day(15), 1, 200, 0, 0, Card(200));
            // The unpaid note of 1000 on the 15th is left out, as are the paid notes on the 13th
            // and 17th. Only 100 + 200 + 300 = 600 remains.
            Note(Day(15), 0, 1000, 0, 0);
            var third = Note(Day(16), 1, 300, 0, 0, Cash(300));
            Note(Day(17), 1, 20, 0, 0, Cash(20));

            var page = await OpenRange(14, 16);

            var rows = Rows(page);
            Assert.Equal(3, rows.Count);
            Assert.Contains(rows, r => r.EndsWith(first.InvoiceCode + " | $100.00"));
            Assert.Contains(rows, r => r.EndsWith(second.InvoiceCode + " | $200.00"));
            Assert.Contains(rows, r => r.EndsWith(third.InvoiceCode + " | $300.00"));
            Assert.Equal("$600.00", Shown(page, "Total:"));
        }

        [Fact]
        public async Task ARangeEndingBeforeItStartsIsRefused()
        {
            await Start();
            Dialogs.Alerts.Clear();

            // With the end before the start, the page must not open. The alert appears, the
            // calendar stays in front and the popup stays open.
            await AskRange(16, 14);
            await TestApp.Until(() => Dialogs.Alerts.Count == 1);

            Assert.Equal(("Atención", "La fecha final no puede ser menor a la fecha de inicio."), Dialogs.Alerts.Single());
            Assert.IsType<CalendarPage>(TestApp.Front);
            Assert.IsType<ReportCalendarPage>(PopupNavigation.Instance.PopupStack.Single());
        }

        [Fact]
        public async Task AReportFlagTurnedOffLeavesItsLineOutOfThePrintedDayReport()
        {
            await Start();
            SalesOnThe15th();
            var page = await OpenDay(15);

            TestNotes.Toolbar(page, "Preferencias");
            var popup = (ReportPreferencesPage)PopupNavigation.Instance.PopupStack.Single();
            var list = popup.FindByName<ListView>("Data");
            // Row 2 of the preferences list is the card line. The twelve saved flags keep their
            // positions, so switching it off puts 0 at index 2.
            var card = TestApp.Descendants(((ViewCell)list.TemplatedItems[2]).View).ToList();
            Assert.Equal("Tarjeta", card.OfType<Label>().Single().Text);
            card.OfType<Switch>().Single().IsToggled = false;
            TestApp.Press(popup, "Guardar Preferencias");
            await TestApp.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.Equal("1,1,0,1,1,1,1,1,1,1,1,1,", ManagerDB.ConfigRead().ReportPreferences);

            var start = PrintingTests.PrinterLength();
            TestNotes.Toolbar(page, "Imprimir");
            // The printed profit is 75 - 29 of tax - 30 of expenses = 16.00. Its line ends the day
            // ticket.
            var text = await Printed(start, Line("Ganancias", "16.00"));

            Assert.Contains(Line("Efectivo", "120"), text);
            Assert.DoesNotContain("Tarjeta", text);
            Assert.Contains(Line("Gastos", "30"), text);

            // A restart reads the flags back from the saved configuration. Index 2 stays off while
            // the last one, index 11, stays on.
            PageLifecycle.Hide(Application.Current.MainPage);
            await TestApp.Start();
            Assert.False(Globals.Reports[2]);
            Assert.True(Globals.Reports[11]);
        }

        [Fact]
        public async Task ThePrintedDayTakesTheChangeOnceFromCashAndKeepsCardAndTransferOutOfTheBox()
        {
            await Start();
            // The notes take in 150 cash with 30 change, then 50 cash plus 50 card with 20 change,
            // then 60 by transfer.
            Note(Day(15), 1, 120, 0, 0, Cash(100), Cash(50));
            Note(Day(15), 1, 80, 0, 0, Cash(50), Card(50));
            Note(Day(15), 1, 60, 0, 0, Transfer(60));
            var page = await OpenDay(15);

            var start = PrintingTests.PrinterLength();
            TestNotes.Toolbar(page, "Imprimir");
            var text = await Printed(start, Line("Ganancias", "0"));

            // Sales are 120 + 80 + 60 = 260. Cash is 200 received less the 50 of change, which is
            // 150, and only that sum counts towards En caja. Card and transfer money is listed but
            // never enters it.
            Assert.Contains(Line("T. ventas: ", "260"), text);
            Assert.Contains(Line("Efectivo", "150") + Line("Tarjeta", "50") + Line("Transfer", "60"), text);
            Assert.Contains(Line("En caja: ", "150"), text);
        }

        [Fact]
        public async Task TheDayIsExportedToExcelAndMailedAndTheDayAndRangeArePrinted()
        {
            await Start();
            // A local SMTP server on a free port receives the report. The store's mail settings
            // point at it without security.
            using var smtp = Configuration.Configure().WithRandomPort().Build();
            Globals.Email = new Email { Server = "127.0.0.1", Port = smtp.Configuration.Port, MailName = "Mi Tienda", Mail = "tienda@example.com", MailPassword = "clave", Security = false };
            Dialogs.Alerts.Clear();
            SalesOnThe15th();
            var page = await OpenDay(15);

            TestNotes.Toolbar(page, "Generar Reporte");
            // Generating the report both sends the mail and raises one alert, so the test waits
            // for both.
            await TestApp.Until(() => smtp.ReceivedEmailCount == 1 && Dialogs.Alerts.Count == 1);

            var mail = smtp.ReceivedEmail[0];
            Assert.Equal(ManagerDB.GetUserByID(1).Email, mail.ToAddresses.Single().Address);
            Assert.Equal(("Eviado", "Tu reporte fue enviado al correo '" + ManagerDB.GetUserByID(1).Email + "'"), Dialogs.Alerts.Single());
            // The raw message is parsed to take out its single attachment, and the workbook is
            // decoded from that.
            var attachment = (MimePart)MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(mail.Data))).Attachments.Single();
            Assert.Equal("reporte.xlsx", attachment.FileName);
            var xlsx = new MemoryStream();
            attachment.Content.DecodeTo(xlsx);
            xlsx.Position = 0;
            var sheet = new XSSFWorkbook(xlsx).GetSheetAt(0);
            // Rows are counted from 1 here and from 0 in the sheet. A missing cell reads as null,
            // which is why the title row ends in three nulls.
            string[] Cells(int row) => Enumerable.Range(0, 5).Select(c => sheet.GetRow(row - 1).GetCell(c)?.StringCellValue).ToArray();
            Assert.Equal(new[] { "Fecha", Day(15).ToString("dddd, dd MMMM yyyy"), null, null, null }, Cells(1));
            Assert.Equal(new[] { "#Nota", "Precio unitario", "Impuesto", "Descuento", "Total" }, Cells(2));
            Assert.Equal(new[] { "000001", "$104.00", "$16.00", "$0.00", "$120.00" }, Cells(3));
            Assert.Equal(new[] { "Gasto", "$0.00", "$0.00", "$0.00", "$30.00" }, Cells(4));
            Assert.Equal(new[] { "000002", "$72.00", "$8.00", "$0.00", "$80.00" }, Cells(5));
            Assert.Equal(new[] { "[ABONO]", "$45.00", "$5.00", "$0.00", "$50.00" }, Cells(6));
            // The totals row adds up every listed line, including the expense. Unit price is 104 +
            // 0 + 72 + 45 = 221 and the total is 120 + 30 + 80 + 50 = 280.
            Assert.Equal(new[] { "", "$221.00", "$29.00", "$0.00", "$280.00" }, Cells(7));

            var start = PrintingTests.PrinterLength();
            TestNotes.Toolbar(page, "Imprimir");
            var day = await Printed(start, Line("Ganancias", "16.00"));
            Assert.Contains("[REPORTE]\n" + Day(15).ToString("dddd, dd MMMM yyyy") + "\n", day);
            // Each note prints as a bracketed marker followed by its code, and a partial payment
            // is marked ABO.
            Assert.Contains(Line("[ \u2219 ] 000001", "120"), day);
            Assert.Contains(Line("[ABO] [ABONO]", "50"), day);
            Assert.Contains(Line("T. ventas: ", "250"), day);
            Assert.Contains(Line("Efectivo", "120") + Line("Tarjeta", "80"), day);
            // En caja is 120 cash after change, plus the partial payment of 50, less the expense
            // of 30, which is 140.
            Assert.Contains(Line("En caja: ", "140"), day);
            Assert.Contains(Line("Impuestos", "29.00"), day);

            // Returns to the root so the range can be asked for through a new calendar page.
            await Application.Current.MainPage.Navigation.PopToRootAsync();
            var range = await OpenRange(15, 16);
            start = PrintingTests.PrinterLength();
            range.ToolbarItems.Single().Command.Execute(null);
            // The paid notes of the 15th and 16th total 120 + 80 + 500 = 700. The pending note
            // from the 14th is not counted.
            var printed = await Printed(start, Line("Total: ", "700"));
            Assert.Contains("[VENTAS]\n", printed);
            Assert.Contains(Line("[ \u2219 ] 000004", "500"), printed);
        }
    }
}
