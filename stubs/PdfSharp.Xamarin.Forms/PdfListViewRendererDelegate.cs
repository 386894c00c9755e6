// Stand-in for PdfSharp.Xamarin.Forms (not served): draws a ListView's rows and footer on the PDF page; subclasses draw their own.
using System.Collections.Generic;
using PdfSharpCore.Drawing;
using Xamarin.Forms;

namespace PdfSharp.Xamarin.Forms.Delegates
{
    public class PdfListViewRendererDelegate
    {
        /// <summary>
        /// Called once per row of the ListView's ItemsSource; bounds are the row's box on the page, scaleFactor
        /// the ratio of page units to view units (for font sizes). By default the row's cell is drawn as a view.
        /// </summary>
        public virtual void DrawCell(ListView listView, int section, int row, XGraphics page, XRect bounds, double scaleFactor)
        {
            var cells = (IReadOnlyList<Cell>)((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            switch (cells[row])
            {
                case ViewCell viewCell when viewCell.View != null:
                    PDFManager.DrawViewIn(viewCell.View, page, bounds, scaleFactor);
                    break;
                case TextCell textCell:
                    PDFManager.DrawText(page, textCell.Text, null, PDFManager.DefaultFontSize, FontAttributes.None,
                        textCell.TextColor, TextAlignment.Start, TextAlignment.Center, bounds, scaleFactor);
                    break;
            }
        }

        /// <summary>Height in view units of the footer below the rows; by default that of the ListView's footer view.</summary>
        public virtual double GetFooterHeight(ListView listView, int section)
        {
            if (!(((IListViewController)listView).FooterElement is View footer))
                return 0;
            return footer.Measure(listView.Width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
        }

        /// <summary>Draws the footer in bounds below the last row; by default the ListView's footer view.</summary>
        public virtual void DrawFooter(ListView listView, int section, XGraphics page, XRect bounds, double scaleFactor)
        {
            if (((IListViewController)listView).FooterElement is View footer)
                PDFManager.DrawViewIn(footer, page, bounds, scaleFactor);
        }
    }
}
