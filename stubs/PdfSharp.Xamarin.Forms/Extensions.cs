// Stand-in for PdfSharp.Xamarin.Forms (not served): conversions from Forms colours and alignments to PdfSharpCore's.
using PdfSharpCore.Drawing;
using Xamarin.Forms;

namespace PdfSharp.Xamarin.Forms
{
    public static class Extensions
    {
        /// <summary>Color.Default, the platform's text colour, becomes black.</summary>
        public static XBrush ToXBrush(this Color color)
        {
            return new XSolidBrush(color.ToXColor());
        }

        public static XStringAlignment ToXStringAlignment(this TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Center: return XStringAlignment.Center;
                case TextAlignment.End: return XStringAlignment.Far;
                default: return XStringAlignment.Near;
            }
        }

        public static XLineAlignment ToXLineAlignment(this TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Center: return XLineAlignment.Center;
                case TextAlignment.End: return XLineAlignment.Far;
                default: return XLineAlignment.Near;
            }
        }

        internal static XColor ToXColor(this Color color)
        {
            if (color == Color.Default)
                return XColors.Black;
            return XColor.FromArgb((int)(color.A * 255), (int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255));
        }
    }
}
