/*
 * Turns an image source into a one-bit raster: it loads an Android Bitmap through a handler picked
 * by the source's type, then packs each row into bytes, one bit per pixel with the leftmost pixel
 * in the high bit. Four header bytes come first: the row width in bytes, then the height, each
 * written low byte first. Only opaque, dark pixels set a bit, so transparent and light areas stay
 * 0.
 */
using Android.Graphics;
using POS_FORMS.Interface;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace POS_FORMS.Droid.Interface
{
    public class ImageLoader:IImageLoader
    {
        public async Task<byte[]> LoadImageAsync(ImageSource source)
        {
            var handler = GetHandlerFor(source);
            Bitmap image = await handler.LoadImageAsync(source, Xamarin.Forms.Forms.Context);

            var width = image.Width;
            var height = image.Height;
            // Rounds up to whole bytes: a width of 9 gives 8/8+1 = 2 bytes per row, and a width of
            // 8 gives 1, so every row starts on a byte boundary.
            var widthBytes = (width - 1) / 8 + 1;
            var bytes = new byte[height * widthBytes + 4];

            bytes[0] = (byte)widthBytes;
            bytes[1] = (byte)(widthBytes >> 8);
            bytes[2] = (byte)(height);
            bytes[3] = (byte)(height >> 8);

            int[] pixels = new int[width * height];

            image.GetPixels(pixels, 0, width, 0, 0, width, height);

            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int clr = pixels[width * i + j];
                    // A mostly transparent pixel shows the paper, whatever its RGB values.
                    if (((clr >> 24) & 0xff) < 128)
                        continue;
                    int red = (clr & 0x00ff0000) >> 16;
                    int green = (clr & 0x0000ff00) >> 8;
                    int blue = (clr & 0x000000ff);

                    byte dot = RGB2Gray(red, green, blue);
                    // The +4 skips the header. For example, with widthBytes 2, pixel j=10 in row 1
                    // lands in byte 2*1+1+4 = 7 at bit 7-2 = 5, mask 0x20.
                    bytes[widthBytes * i + j / 8 + 4] =
                        (byte)(bytes[widthBytes * i + j / 8 + 4] | (dot << (7 - j % 8)));
                }
            }
            return bytes;
        }

        IImageSourceHandler GetHandlerFor(ImageSource source)
        {
            IImageSourceHandler result;
            if (source is FileImageSource)
            {
                result = new FileImageSourceHandler();
            }
            else if (source is StreamImageSource)
            {
                result = new StreamImagesourceHandler();
            }
            else
            {
                // Any source that is neither a file nor a stream falls back to this handler.
                result = new ImageLoaderSourceHandler();
            }
            return result;
        }

        static byte RGB2Gray(int r, int g, int b)
        {
            // Weighted luminance below 200 counts as a printed dot: white (255) gives 0, and
            // mid-gray 128 gives 1.
            return (byte)((0.299 * r + 0.587 * g + 0.114 * b) < 200 ? 1 : 0);
        }
    }
}
