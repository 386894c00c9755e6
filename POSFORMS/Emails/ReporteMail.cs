using System.Threading.Tasks;

namespace POS_FORMS.Emails
{
    /// <summary>
    /// Mails the day's report file to the given address with the app's mail account.
    /// </summary>
    public class ReporteMail
    {
        public Task<bool> Send(string to, string attachmentPath)
        {
            var email = new EmailDefault
            {
                To = to,
                Subject = "TeltelinPOS - Reporte del día " + System.DateTime.Now.ToString(Globals.FormatDate),
                Body = "<b>Se adjunta el reporte del día.</b>"
            };
            return email.Send(attachmentPath);
        }
    }
}
