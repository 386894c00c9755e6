// Stand-in for FFImageLoading.Svg.Forms (not served): the SVG image view; Source and Aspect come from CachedImage, drawing is the renderer's.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
