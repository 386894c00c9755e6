/*
 * Holds the app's shared color palette as static fields parsed once from hex strings at class
 * initialization, so other code can read one consistent set of colors.
 */
using Xamarin.Forms;

namespace POS_FORMS
{
    public static class Colors
    {
        /// <summary>
        /// These fields are not readonly, so assigning one at runtime changes the color every later
        /// reader gets.
        /// </summary>
        public static Color Main = Color.FromHex("#070924");
        public static Color Main2 = Color.FromHex("#191d26");
        public static Color Red = Color.FromHex("#9b0e04");
        public static Color Green = Color.FromHex("#046528");
        public static Color Blue = Color.FromHex("#093b80");
        public static Color Gray = Color.FromHex("#b7b7b7");
        public static Color Yellow = Color.FromHex("#ffbb00");
        public static Color Backgroundgray = Color.FromHex("#74767a");
        public static Color Lightgray = Color.FromHex("#bebebe");

    }
}
