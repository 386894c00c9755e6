/*
 * Holds an account and password pair as two settable strings.
 */
namespace POS_FORMS.Models
{
    public class AuthLogin
    {
        public string Account { get; set; }
        public string Password { get; set; }
    }
}
