// Stand-in for FFImageLoading.Forms (not served): turns an image path into a file image source.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            return value == null ? null : ImageSource.FromFile(value);
        }
    }
}
