// Stand-in for FFImageLoading.Svg.Forms (not served): an SVG file as an image source.
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgImageSource : ImageSource
    {
        SvgImageSource(string file)
        {
            File = file;
        }

        /// <summary>Path of the SVG file.</summary>
        public string File { get; }

        public static new SvgImageSource FromFile(string file)
        {
            return new SvgImageSource(file);
        }
    }
}
