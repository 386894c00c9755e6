using System;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace POS_FORMS
{
    /// <summary>
    /// Sends one HTML mail with one attached file through the SMTP account of Globals.Email:
    /// Security turns TLS on, Mail and MailPassword are the login, MailName the sender's name.
    /// </summary>
    public class EmailDefault
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        /// <summary>
        /// True once the server has taken the mail; false on any failure.
        /// </summary>
        public async Task<bool> Send(string attachmentPath)
        {
            var account = Globals.Email;
            try
            {
                using (var message = new MailMessage(new MailAddress(account.Mail, account.MailName), new MailAddress(To)))
                using (var client = new SmtpClient(account.Server, account.Port))
                {
                    message.Subject = Subject;
                    message.Body = Body;
                    message.IsBodyHtml = true;
                    message.Attachments.Add(new Attachment(attachmentPath));

                    client.EnableSsl = account.Security;
                    client.Credentials = new NetworkCredential(account.Mail, account.MailPassword);
                    await client.SendMailAsync(message);
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Email: " + ex.Message);
                return false;
            }
        }
    }
}
