using Xamarin.Forms;

namespace POS_FORMS
{
    public static class ColorExtensions
    {
        /// <summary>
        /// "#RRGGBB", as the categories store their colour.
        /// </summary>
        public static string ToHexString(this Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", (int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255));
        }
    }
}
