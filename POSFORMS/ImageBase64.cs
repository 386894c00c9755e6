using System;
using System.IO;
using Xamarin.Forms;

namespace POS_FORMS
{
    /// <summary>
    /// Images kept as base64 text, such as the business logo.
    /// </summary>
    public static class ImageBase64
    {
        public static ImageSource Decode(string base64)
        {
            var bytes = Convert.FromBase64String(base64);
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }
    }
}
