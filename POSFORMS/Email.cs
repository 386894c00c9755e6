using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// SMTP account the mail senders use (Globals.Email). Security turns TLS on.
    /// </summary>
    public class Email
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string MailName { get; set; }
        public string Mail { get; set; }
        public string MailPassword { get; set; }
        public bool Security { get; set; }
    }
}
