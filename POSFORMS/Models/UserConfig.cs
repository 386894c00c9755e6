/*
 * Carries a logo image, a name and a role as display data.
 */
using Xamarin.Forms;

namespace POS_FORMS.Models
{
    public class UserConfig
    {
        public ImageSource Logo { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }  
    }
}
