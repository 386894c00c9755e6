/*
 * A StackLayout that carries gradient settings. Colors parses the comma-separated ColorsList again
 * on every read and trims each entry, so "#FFF, #000" gives two colors.
 */
using Xamarin.Forms;

namespace POS_FORMS.Renderers
{
    public class GradientLayout : StackLayout
    {
        
        public string ColorsList { get; set; }
        public Color[] Colors
        {            
            get { 
                var strColors = ColorsList.Split(',');
                var colors = new Color[strColors.Length];
                for (int i = 0; i < strColors.Length; i++)
                {
                    colors[i] = Color.FromHex(strColors[i].Trim());
                }
                return colors;
            }
        }
        public GradientColorStackMode Mode { get; set; }
    }
}
