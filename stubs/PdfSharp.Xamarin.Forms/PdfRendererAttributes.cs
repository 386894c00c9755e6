// Stand-in for PdfSharp.Xamarin.Forms (not served): attached properties that steer the PDF drawing of a view.
using PdfSharp.Xamarin.Forms.Delegates;
using Xamarin.Forms;

namespace PdfSharp.Xamarin.Forms
{
    public static class PdfRendererAttributes
    {
        /// <summary>False leaves the view and everything inside it out of the PDF.</summary>
        public static readonly BindableProperty ShouldRenderProperty =
            BindableProperty.CreateAttached("ShouldRender", typeof(bool), typeof(PdfRendererAttributes), true);

        /// <summary>Draws the rows of a ListView; without one the rows' cells are drawn as views.</summary>
        public static readonly BindableProperty ListRendererDelegateProperty =
            BindableProperty.CreateAttached("ListRendererDelegate", typeof(PdfListViewRendererDelegate),
                typeof(PdfRendererAttributes), null);
    }
}
