/*
 * Holds an account and password pair with lowercase property names.
 */
namespace POS_FORMS.Models
{
    public class ApiLogin
    {
        public string account { get; set; }
        public string password { get; set; }
    }
}
