/*
 * Sends a note by e-mail against a local netDumbster SMTP server on a random port. StartMailServer
 * points Globals.Email at that server and returns it. Each test makes a client and a note through
 * TestNotes, opens the note's InvoiceInfoPage, takes its "Enviar por Correo" toolbar item to
 * InvoicePlantilla and presses "Enviar Email". The results are then read from the server's
 * received mail, from the PDF attachment turned into text by pdftotext, or from the alerts that
 * Dialogs records.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MimeKit;
using netDumbster.smtp;
using POS_FORMS;
using POS_FORMS.Pdfs;
using POS_FORMS.Views.Note;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace POSFORMS.Tests
{
    public class NoteEmailTests
    {
        static SimpleSmtpServer StartMailServer()
        {
            // A random port keeps runs from clashing over a fixed one; the chosen port is then
            // read back from the server's configuration.
            var server = Configuration.Configure().WithRandomPort().Build();
            Globals.Email = new Email { Server = "127.0.0.1", Port = server.Configuration.Port, MailName = "Mi Tienda", Mail = "tienda@example.com", MailPassword = "clave", Security = false };
            return server;
        }

        static string PdfText(byte[] pdf, string options = "")
        {
            // Always the same file under TestApp.Home, so each call overwrites the last PDF.
            var file = Path.Combine(TestApp.Home, "mail.pdf");
            File.WriteAllBytes(file, pdf);
            // pdftotext must be on the PATH; the trailing "-" sends its text to standard output,
            // and options such as "-bbox" go before the file name.
            var process = Process.Start(new ProcessStartInfo("pdftotext", $"{options} \"{file}\" -") { RedirectStandardOutput = true });
            // Standard output is read to its end before WaitForExit, so a full output pipe cannot
            // leave the child process waiting.
            var text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return text;
        }

        // The note's "Enviar por Correo".
        static async Task<InvoicePlantilla> OpenFromTheNote(Invoice invoice)
        {
            // Pushed on the main navigation, as the note page is opened elsewhere in the app.
            await Application.Current.MainPage.Navigation.PushAsync(new InvoiceInfoPage(invoice));
            TestNotes.Toolbar(await TestNotes.InFront<InvoiceInfoPage>(), "Enviar por Correo");
            return await TestNotes.InFront<InvoicePlantilla>();
        }

        [Fact]
        public async Task EnviarEmailMailsTheNotePdfToTheClient()
        {
            await TestApp.Start();
            using var smtp = StartMailServer();
            var client = TestNotes.NewClient("cliente@example.com");
            // A paid note for a client with an e-mail address and two lines, 2 × 30 and 1 × 15, so
            // its total is 75.
            var invoice = TestNotes.NewNote(client.ID, 1, ("Cafe americano", 2, 30), ("Pan dulce", 1, 15));

            var page = await OpenFromTheNote(invoice);
            TestApp.Press(page, "Enviar Email");
            // Until polls until the server has received exactly one message.
            await TestApp.Until(() => smtp.ReceivedEmailCount == 1);

            var mail = smtp.ReceivedEmail[0];
            Assert.Equal("cliente@example.com", mail.ToAddresses.Single().Address);
            Assert.Contains("Nota: " + invoice.InvoiceCode, mail.Subject);
            // mail.Data holds the raw message text, which MimeKit parses again to reach the
            // attachment; Single requires exactly one.
            var attachment = (MimePart)MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(mail.Data))).Attachments.Single();
            Assert.Equal("SinglePage.pdf", attachment.FileName);
            var pdf = new MemoryStream();
            // DecodeTo undoes the attachment's transfer encoding and leaves the raw PDF bytes in
            // the stream.
            attachment.Content.DecodeTo(pdf);
            var text = PdfText(pdf.ToArray());
            Assert.Contains(ManagerDB.GetBusiness().Name, text);
            Assert.Contains("Cafe americano", text);
            Assert.Contains("Pan dulce", text);
            // The "C" format uses the current culture, so the expected total text depends on the
            // culture the tests run under.
            Assert.Contains(string.Format("{0:C}", invoice.Total), text);
            // Each item on its own row of the list, 20 points below the one before.
            var words = PdfText(pdf.ToArray(), "-bbox");
            // With -bbox every word is an element carrying a yMin attribute; Top takes the first
            // element whose text is exactly the word and parses its yMin with the invariant
            // culture, so a period is always the decimal point.
            double Top(string word) => double.Parse(Regex.Match(words, "yMin=\"([0-9.]+)\"[^>]*>" + word + "<").Groups[1].Value, CultureInfo.InvariantCulture);
            Assert.Equal(20, Top("Pan") - Top("Cafe"), 1);
        }

        [Fact]
        public async Task WhenTheMailServerCannotBeReachedThePageSaysTheNoteWasNotSent()
        {
            await TestApp.Start();
            // Disposing the server at once leaves Globals.Email pointing at a port where nothing
            // listens.
            StartMailServer().Dispose();
            var invoice = TestNotes.NewNote(TestNotes.NewClient("cliente@example.com").ID, 1, ("Cafe americano", 1, 30));
            // Cleared so only alerts raised by this send are looked at.
            Dialogs.Alerts.Clear();

            var page = await OpenFromTheNote(invoice);
            TestApp.Press(page, "Enviar Email");

            await TestApp.Until(() => Dialogs.Alerts.Contains(("Error", "No fue posible enviar la nota por correo.")));
            // After the failure the loading indicator must be off again, not left spinning.
            Assert.False(Globals.Dialog.IsLoading);
        }

        [Fact]
        public async Task WithoutClientEmailThePageSaysSoAndSendsNothing()
        {
            await TestApp.Start();
            using var smtp = StartMailServer();
            // The client is saved with an empty e-mail address.
            var invoice = TestNotes.NewNote(TestNotes.NewClient("").ID, 1, ("Cafe americano", 1, 30));
            Dialogs.Alerts.Clear();

            var page = await OpenFromTheNote(invoice);
            TestApp.Press(page, "Enviar Email");
            // Nothing arrives to wait for, so a fixed pause gives any send time to happen before
            // the server is checked for zero messages.
            await Task.Delay(500);

            Assert.Contains(Dialogs.Alerts, a => a.Message.Contains("no cuenta con un correo"));
            Assert.Equal(0, smtp.ReceivedEmailCount);
        }
    }
}
