// Stand-in for Mono.Android's Android.Graphics.Bitmap: decoded pixels held as ARGB ints.
namespace Android.Graphics
{
    public class Bitmap
    {
        readonly int[] argb;

        internal Bitmap(int width, int height, int[] argb)
        {
            Width = width;
            Height = height;
            this.argb = argb;
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// No bounds or stride checks, unlike Android, which throws IllegalArgumentException.
        /// </summary>
        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
                for (int col = 0; col < width; col++)
                    pixels[offset + row * stride + col] = argb[(y + row) * Width + x + col];
        }
    }
}
