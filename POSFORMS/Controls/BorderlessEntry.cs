using Xamarin.Forms;

namespace POS_FORMS.Controls
{
    /// <summary>
    /// An Entry drawn without its underline by the platform renderer.
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }
}
