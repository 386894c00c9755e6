/*
 * Checks the note detail page, InvoiceInfoPage, and the pages it leads to: the list of pending
 * notes, payments entered with the number pad on AbonosPage, deleting a payment, reopening a paid
 * note with the Administrador code, then refund and cancel, and the remark popup and sale map.
 * Notes come from TestNotes.NewNote, whose second argument is the Paid status; the tests show 0 as
 * "Pendiente", 1 as "Pagado", 2 as "Cancelado" and 3 as "Reembolso". EnterCode, InFront, Popup,
 * Tap and Toolbar are TestNotes helpers imported statically. Printed payments are detected by the
 * growth of the virtual Bluetooth printer's output file.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using POS_FORMS;
using POS_FORMS.Bluetooth;
using POS_FORMS.Models;
using POS_FORMS.Popups;
using POS_FORMS.Views;
using POS_FORMS.Views.Maps;
using POS_FORMS.Views.Note;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static POSFORMS.Tests.TestNotes;

namespace POSFORMS.Tests
{
    public class NotesTests
    {
        /// <summary>
        /// The status is taken from the first Label in the page's tree, so moving another label
        /// ahead of it changes what this reads.
        /// </summary>
        static string StatusShown(InvoiceInfoPage page) =>
            TestApp.Descendants(page).OfType<Label>().First().Text;

        // As SellOkPage's "Ver Nota" opens it.
        static async Task<InvoiceInfoPage> OpenNote(Invoice invoice)
        {
            // Cleared so alerts left by earlier tests are not counted against this note.
            Dialogs.Alerts.Clear();
            await Application.Current.MainPage.Navigation.PushAsync(new InvoiceInfoPage(invoice));
            var page = await InFront<InvoiceInfoPage>();
            // The lines list gets its ItemsSource only once the note's lines have loaded; the
            // callers read rows or press buttons after that.
            await TestApp.Until(() => page.FindByName<ListView>("Data").ItemsSource != null);
            return page;
        }

        [Fact]
        public async Task APendingNoteIsListedAndOpensWithItsLinesAndStatus()
        {
            await TestApp.Start();
            var invoice = NewNote(NewClient("").ID, 0, ("Cafe americano", 2, 30), ("Pan dulce", 1, 15));
            // A paid note, which the pending list must leave out, as the Assert.All below checks.
            NewNote(1, 1, ("Te verde", 1, 20));

            // The menu's "Pendientes" tile.
            await Application.Current.MainPage.Navigation.PushAsync(new PendientesPage());
            var list = (await InFront<PendientesPage>()).FindByName<ListView>("Data");
            var notes = list.ItemsSource.Cast<Invoice>().ToList();
            Assert.All(notes, n => Assert.Equal(0, n.Paid));
            // Raises the same row tap a user would make, at the index of the note made above.
            list.NotifyRowTapped(notes.FindIndex(n => n.ID == invoice.ID), null);

            var page = await InFront<InvoiceInfoPage>();
            await TestApp.Until(() => page.FindByName<ListView>("Data").ItemsSource != null);
            // TemplatedItems are the cells built from the list's template; each row's labels are
            // joined with spaces, so units 2, name and 2 × 30 give "2 Cafe americano $60.00".
            var rows = ((ITemplatedItemsView<Cell>)page.FindByName<ListView>("Data")).TemplatedItems
                .Select(c => string.Join(" ", TestApp.Descendants(((ViewCell)c).View).OfType<Label>().Select(l => l.Text))).ToList();
            Assert.Equal(new[] { "2 Cafe americano $60.00", "1 Pan dulce $15.00" }, rows);
            Assert.Equal("Pendiente", StatusShown(page));
            // The action button follows the status: "Abonar" while pending, "Pagado" once paid.
            Assert.Equal("Abonar", page.FindByName<Button>("BtnAction").Text);
        }

        [Fact]
        public async Task APartialCashPaymentThenTheRestByCardPaysTheNote()
        {
            await TestApp.Start();
            // The virtual printer writes what it receives to a file named after its address, with
            // hyphens in place of the colons.
            await DependencyService.Get<BT>().ConnectToDevice("02:00:00:00:00:01");
            var printed = Path.Combine(TestApp.Home, "Documents", "bluetooth", "02-00-00-00-00-01.bin");
            Globals.Config.AutoAbonos = true;
            var invoice = NewNote(NewClient("").ID, 0, ("Cafe americano", 2, 30), ("Pan dulce", 1, 15));
            var page = await OpenNote(invoice);

            TestApp.Press(page, "Abonar");
            // The code popup accepts the user code for taking payments.
            Assert.Equal(UserAccess.Usuario, await EnterCode("0001"));
            var abonos = await InFront<AbonosPage>();
            // Of a total of 75, 30 in cash leaves 45; the card entry of 999 is more than what is
            // owed, yet the saved card amount is 45.
            foreach (var (bar, amount) in new[] { ("barEfectivo", "30"), ("barTarjeta", "999") })
            {
                // Each payment's print must make the file grow past its length from just before,
                // which also keeps the next payment from starting before the last one printed.
                var start = File.Exists(printed) ? new FileInfo(printed).Length : 0;
                Tap(abonos.FindByName<Frame>(bar));
                var pad = await Popup<NumberPadPage>();
                foreach (var digit in amount)
                    TestApp.Press(pad, digit.ToString());
                // The pad's accept command is run directly, as its accept button would.
                pad.onAcceptCommand.Execute(null);
                await TestApp.Until(() => File.Exists(printed) && new FileInfo(printed).Length > start);
            }

            var saved = ManagerDB.GetInvoiceByID(invoice.ID);
            Assert.Equal(1, saved.Paid);
            // GetMoneys turns the saved Moneys text into entries of payment type and amount, in
            // the order they were paid.
            Assert.Equal(new[] { (PayType.Money, 30m), (PayType.CreditCard, 45m) }, Functions.GetMoneys(saved.Moneys).Select(m => (m.Type, m.Total)));
            Assert.Equal(0m, abonos.Faltante);
            Assert.Equal("Pagado", StatusShown(page));
            Assert.Equal("Pagado", page.FindByName<Button>("BtnAction").Text);
        }

        [Fact]
        public async Task DeletingTheAmountThatPaidTheNoteLeavesItPendingAgain()
        {
            await TestApp.Start();
            var invoice = NewNote(NewClient("").ID, 0, ("Cafe americano", 2, 30), ("Pan dulce", 1, 15));
            var page = await OpenNote(invoice);

            TestApp.Press(page, "Abonar");
            await EnterCode("0001");
            var abonos = await InFront<AbonosPage>();
            Tap(abonos.FindByName<Frame>("barEfectivo"));
            var pad = await Popup<NumberPadPage>();
            foreach (var digit in "75")
                TestApp.Press(pad, digit.ToString());
            pad.onAcceptCommand.Execute(null);
            // 75 pays the note's whole total, 60 + 15, so the note becomes paid.
            await TestApp.Until(() => ManagerDB.GetInvoiceByID(invoice.ID).Paid == 1);

            var list = abonos.FindByName<ListView>("Data");
            // Single requires the list to hold only the one cash payment; "Eliminar" is that row's
            // context action.
            TestApp.ContextAction(list, list.ItemsSource.Cast<MoneyItem>().Single(), "Eliminar");
            // Deleting a payment asks for a code too.
            await EnterCode("0001");
            await TestApp.Until(() => abonos.Faltante == 75m);
            // Both the Paid status and the saved payments go back to their unpaid values: 0 and an
            // empty string.
            Assert.Equal((0, ""), (ManagerDB.GetInvoiceByID(invoice.ID).Paid, ManagerDB.GetInvoiceByID(invoice.ID).Moneys));
            Assert.Equal("Pendiente", StatusShown(page));
            Assert.Equal("Abonar", page.FindByName<Button>("BtnAction").Text);
        }

        [Fact]
        public async Task APaidNoteIsReopenedWithTheAdministradorCodeThenRefundedAndCancelled()
        {
            await TestApp.Start();
            var invoice = NewNote(NewClient("").ID, 1, ("Cafe americano", 2, 30));
            var page = await OpenNote(invoice);

            // On a paid note the action button reads "Pagado", and pressing it starts the reopen.
            TestApp.Press(page, "Pagado");
            Assert.Equal(UserAccess.Administrador, await EnterCode("0001"));
            // After "0001" the access popup is still open; reopening goes on only once "0000" is
            // entered.
            Assert.Contains(PopupNavigation.Instance.PopupStack, p => p is AccessPage);
            // Queued before the code, so the confirmation that follows it is answered yes.
            Dialogs.Answers.Enqueue(true);
            await EnterCode("0000");
            await TestApp.Until(() => ManagerDB.GetInvoiceByID(invoice.ID).Paid == 0);
            // Reopening also clears the payments saved on the note.
            Assert.Equal("", ManagerDB.GetInvoiceByID(invoice.ID).Moneys);
            Assert.Equal("Pendiente", StatusShown(page));

            // Each action asks once for confirmation; Reembolso must set Paid to 3 and Cancelar
            // must set it to 2, with the matching status shown.
            foreach (var (button, status, shown) in new[] { ("Reembolso", 3, "Reembolso"), ("Cancelar", 2, "Cancelado") })
            {
                Dialogs.Answers.Enqueue(true);
                TestApp.Press(page, button);
                await TestApp.Until(() => ManagerDB.GetInvoiceByID(invoice.ID).Paid == status);
                Assert.Equal(shown, StatusShown(page));
            }
            // No code or confirmation popup is left open at the end.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public async Task TheRemarkIsEditedAndTheMapShowsWhereTheSaleWasMade()
        {
            await TestApp.Start();
            var invoice = NewNote(NewClient("").ID, 1, ("Cafe americano", 1, 30));
            var page = await OpenNote(invoice);

            Toolbar(page, "Anotaciones");
            var remark = await Popup<NoteAnotation>();
            // Setting the editor's Text stands in for typing the remark.
            TestApp.Descendants(remark).OfType<Editor>().Single().Text = "Entregar el lunes";
            TestApp.Press(remark, "Guardar");
            // The remark is saved in the invoice's Description.
            await TestApp.Until(() => ManagerDB.GetInvoiceByID(invoice.ID).Description == "Entregar el lunes");

            Toolbar(page, "Ubicación");
            var map = (await InFront<InvoiceMap>()).FindByName<Map>("customMap");
            var pin = map.Pins.Single();
            Assert.Equal(("Venta", 31.8667, -116.5964), (pin.Label, pin.Position.Latitude, pin.Position.Longitude));
            // The map's visible region must be centred exactly on the sale's pin.
            Assert.Equal(pin.Position, map.VisibleRegion.Center);
        }
    }
}
