// Stand-in for FFImageLoading.Transformations (not served): the transformations named in XAML; applying them is the renderer's.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    /// <summary>Crops the image to a circle.</summary>
    public class CircleTransformation : ITransformation
    {
    }

    /// <summary>Tints the image with HexColor; with EnableSolidColor every opaque pixel takes that colour.</summary>
    public class TintTransformation : ITransformation
    {
        public string HexColor { get; set; }
        public bool EnableSolidColor { get; set; }
    }
}
