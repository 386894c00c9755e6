using System.Threading.Tasks;
using Xamarin.Forms;

namespace POS_FORMS.Interface
{
    /// <summary>
    /// Turns an image into the printer's 1-bit raster: a 4-byte header (bytes per row, rows;
    /// each little-endian 16-bit) followed by the rows.
    /// </summary>
    public interface IImageLoader
    {
        Task<byte[]> LoadImageAsync(ImageSource source);
    }
}
