using System.Linq;
using System.Text;
using System.Threading.Tasks;
using POS_FORMS.Interface;
using Xamarin.Forms;

namespace POS_FORMS.Bluetooth
{
    /// <summary>
    /// ESC a n: the alignment stays on the printer until changed.
    /// </summary>
    public enum TEXTALIGNMENT
    {
        Left = 0,
        Center = 1
    }

    /// <summary>
    /// QR module size in dots (GS ( k, function 167).
    /// </summary>
    public enum QRCODE
    {
        Size_10 = 10
    }

    /// <summary>
    /// Barcode system of GS k (format with the length byte).
    /// </summary>
    public enum BARCODE
    {
        CODE128 = 73
    }

    /// <summary>
    /// Writes ESC/POS commands to the ticket printer in use (BT). Text goes out in code page 437,
    /// the printer's default, which holds the Spanish letters and ∞.
    /// </summary>
    public static class Printer
    {
        const byte ESC = 0x1B;
        const byte GS = 0x1D;
        const byte LF = 0x0A;

        static readonly Encoding CodePage;

        static Printer()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            CodePage = Encoding.GetEncoding(437);
        }

        static Task<bool> Write(params byte[] data)
        {
            return DependencyService.Get<BT>().Write(data);
        }

        /// <summary>
        /// Prints the text as one line; true when the printer took it. The bullet goes out as
        /// 437's bullet operator: its own 437 place (7) is a control code to the printer.
        /// </summary>
        public static Task<bool> PrintText(string text)
        {
            return Write(CodePage.GetBytes((text ?? "").Replace('•', '∙')).Concat(new[] { LF }).ToArray());
        }

        public static Task NewLine()
        {
            return Write(LF);
        }

        public static Task Alignment(TEXTALIGNMENT alignment)
        {
            return Write(ESC, (byte)'a', (byte)alignment);
        }

        public static Task Bold(bool on)
        {
            return Write(ESC, (byte)'E', (byte)(on ? 1 : 0));
        }

        /// <summary>
        /// Prints the image as a GS v 0 raster; the head's image loader gives its size and its
        /// 1-bit rows.
        /// </summary>
        public static async Task PrintImage(ImageSource image)
        {
            var raster = await DependencyService.Get<IImageLoader>().LoadImageAsync(image);
            await Write(new byte[] { GS, (byte)'v', (byte)'0', 0 }.Concat(raster).ToArray());
        }

        /// <summary>
        /// QR code model 2: module size, store the data, print it.
        /// </summary>
        public static async Task CodeQR(string data, QRCODE size)
        {
            var bytes = CodePage.GetBytes(data);
            var length = bytes.Length + 3;
            await Write(GS, (byte)'(', (byte)'k', 4, 0, 49, 65, 50, 0);
            await Write(GS, (byte)'(', (byte)'k', 3, 0, 49, 67, (byte)size);
            await Write(new byte[] { GS, (byte)'(', (byte)'k', (byte)length, (byte)(length >> 8), 49, 80, 48 }.Concat(bytes).ToArray());
            await Write(GS, (byte)'(', (byte)'k', 3, 0, 49, 81, 48);
        }

        /// <summary>
        /// Barcode of the given height and module width in dots; CODE128 starts in code set B.
        /// </summary>
        public static async Task CodeBar(string data, int height, int width, BARCODE type)
        {
            var bytes = CodePage.GetBytes(type == BARCODE.CODE128 ? "{B" + data : data);
            await Write(GS, (byte)'h', (byte)height);
            await Write(GS, (byte)'w', (byte)width);
            await Write(new byte[] { GS, (byte)'k', (byte)type, (byte)bytes.Length }.Concat(bytes).ToArray());
        }

        /// <summary>
        /// Prints the title and the value on one line, the value ending at the paper's last
        /// column (45 on 80 mm, 32 on 58 mm).
        /// </summary>
        public static async Task PrintTotal(string title, string value, bool isTotal)
        {
            int columns = Globals.Config.Printer80mm ? 45 : 32;
            await PrintText(title + new string(' ', System.Math.Max(0, columns - title.Length - value.Length)) + value);
        }

        /// <summary>
        /// Opens the cash drawer on pin 2 (ESC p).
        /// </summary>
        public static Task OpenGabeta()
        {
            return Write(ESC, (byte)'p', 0, 25, 250);
        }
    }
}
