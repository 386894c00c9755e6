/*
 * Extends Users with an avatar image for display.
 */
using Xamarin.Forms;

namespace POS_FORMS.Models
{
    public class UserLogin : Users
    {
        public ImageSource Avatar { get; set; }
    }
}
