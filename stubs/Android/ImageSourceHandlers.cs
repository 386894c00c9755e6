// Stand-in for Xamarin.Forms.Platform.Android's image source handlers: ImageSources decoded with ImageSharp into a Bitmap.
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using SixLabors.ImageSharp.PixelFormats;

namespace Xamarin.Forms.Platform.Android
{
    public interface IImageSourceHandler
    {
        Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default);
    }

    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            var file = (imagesource as FileImageSource)?.File;
            // A name that is not an existing file gives null in this stub, and the context is
            // ignored; Xamarin.Forms' handler instead looks such a name up among the app's
            // drawable resources.
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return Task.FromResult<Bitmap>(null);
            using (var stream = File.OpenRead(file))
                return Task.FromResult(BitmapDecoder.Decode(stream));
        }
    }

    public sealed class StreamImagesourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            if (!(imagesource is StreamImageSource source) || source.Stream == null)
                return null;
            using (var stream = await ((IStreamImageSource)source).GetStreamAsync(cancelationToken))
                return stream == null ? null : BitmapDecoder.Decode(stream);
        }
    }

    public sealed class ImageLoaderSourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            if (!(imagesource is UriImageSource source) || source.Uri == null)
                return null;
            using (var stream = await source.GetStreamAsync(cancelationToken))
                return stream == null ? null : BitmapDecoder.Decode(stream);
        }
    }

    static class BitmapDecoder
    {
        public static Bitmap Decode(Stream stream)
        {
            using (var image = SixLabors.ImageSharp.Image.Load<Rgba32>(stream))
            {
                var argb = new int[image.Width * image.Height];
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                    {
                        var p = image[x, y];
                        argb[y * image.Width + x] = (p.A << 24) | (p.R << 16) | (p.G << 8) | p.B;
                    }
                return new Bitmap(image.Width, image.Height, argb);
            }
        }
    }
}
