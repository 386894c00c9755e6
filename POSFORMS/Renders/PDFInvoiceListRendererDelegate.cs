/*
 * Draws the rows of a ListView bound to Historial items into a PDF page. For each row, DrawCell
 * reads the list's TemplatedItems cells through reflection and picks out the labels whose
 * BindingContext is that row's object. It draws those labels' text into equal columns of the row's
 * bounds, keeping each label's font, color and alignment. Once the last row has been drawn, a flag
 * turns DrawCell off, so later calls draw nothing. The footer overrides simply pass through to the
 * base class.
 */
using Acr.UserDialogs;
using PdfSharp.Xamarin.Forms.Delegates;
using PdfSharp.Xamarin.Forms;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using System.Reflection;

namespace POS_FORMS.Renders
{
    public class PDFInvoiceListRendererDelegate : PdfListViewRendererDelegate
    {
        /// <summary>
        /// Becomes true after the last row is drawn and is never reset, so this instance draws no
        /// rows after that point.
        /// </summary>
        private bool isRenderCells;

        public PDFInvoiceListRendererDelegate()
        {
            isRenderCells = false;
        }

        public override void DrawCell(ListView listView, int section, int row, XGraphics page, XRect bounds, double scaleFactor)
        {
            if (!isRenderCells)
            {
                // Each row is split into four equal columns: with a bounds width of 400, each
                // label gets a 100-wide box, and the third label starts at X + 200.
                var unit = bounds.Width / 4;

                // ItemsSource must be an ObservableCollection<Historial>, and row indexes straight
                // into it.
                var historial = (listView.ItemsSource as ObservableCollection<Historial>)[row];

                // TemplatedItems is found by name through reflection. When it is absent, nothing
                // is drawn for the row, but the last-row check below still runs.
                var templatedItemsProperty = listView.GetType().GetRuntimeProperties().FirstOrDefault(info => info.Name == "TemplatedItems");
                if (templatedItemsProperty != null)
                {
                    var cells = templatedItemsProperty.GetValue(listView) as ITemplatedItemsList<Cell>;
                    foreach (ViewCell cell in cells)
                    {
                        if (cell.BindingContext != null && cell.BindingContext is Historial)
                        {                           
                            var labels = (cell.View as Grid).Children.OfType<Label>().ToList();
                            var i = 0;
                            foreach (Label label in labels)
                            {
                                if (label != null)
                                {
                                    var labelHistorial = label.BindingContext as Historial;
                                    // This is a reference comparison, so only labels bound to this
                                    // exact row object are drawn and labels of other rows are
                                    // skipped.
                                    if (historial == labelHistorial)
                                    {
                                        // The font size scales with scaleFactor, so 14 at a factor
                                        // of 0.5 gives 7. A label with no family uses the
                                        // resolver's default font name.
                                        var font = new XFont(label.FontFamily ?? GlobalFontSettings.FontResolver.DefaultFontName,
                                             label.FontSize * scaleFactor);

                                        // A label whose TextColor is still the default Color is
                                        // drawn in black.
                                        var color = (label.TextColor != default(Color)) ? label.TextColor : Color.Black;
                                        // bounds is already this row's box.
                                        var elementBounds = new XRect(bounds.X + (unit * i),
                                            bounds.Y, unit, 20);

                                        // Each box has a fixed height of 20, whatever the row's
                                        // own height.
                                        page.DrawString(label.Text, font, color.ToXBrush(),
                                                            elementBounds,
                                                            new XStringFormat
                                                            {
                                                                Alignment = label.HorizontalTextAlignment.ToXStringAlignment(),
                                                                LineAlignment = label.VerticalTextAlignment.ToXLineAlignment()
                                                            }
                                                        );

                                        // i advances only for drawn labels, so columns fill left
                                        // to right in Grid child order; a fifth match would start
                                        // at the row's right edge.
                                        i++;
                                    }
                                 
                                }
                            }
                        }
                    }
                }

                // Reaching the last index of ItemsSource ends all drawing for this instance.
                var lastRow = (listView.ItemsSource as ObservableCollection<Historial>).Count-1;
                if (lastRow == row)
                {
                    isRenderCells = true;
                }
            }
        }

        /// <summary>
        /// Both footer members just call the base implementation.
        /// </summary>
        public override void DrawFooter(ListView listView, int section, XGraphics page, XRect bounds, double scaleFactor)
        {
            base.DrawFooter(listView, section, page, bounds, scaleFactor);
        }

        public override double GetFooterHeight(ListView listView, int section)
        {
            return base.GetFooterHeight(listView, section);
        }
    }
}
