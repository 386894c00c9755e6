// Stand-in for PdfSharp.Xamarin.Forms (not served): lays a view out at the page's width (there is no renderer to have done it) and draws it with PdfSharpCore.
using System;
using System.Collections;
using System.Linq;
using PdfSharp.Xamarin.Forms.Delegates;
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Pdf;
using Xamarin.Forms;

namespace PdfSharp.Xamarin.Forms
{
    public static class PDFManager
    {
        internal const double DefaultFontSize = 14;

        /// <summary>
        /// One page of the given size: the view is laid out at the page's width (1 view unit = 1 point) and its
        /// natural height, or the page's if that is taller; with resizeToFit a view taller than the page is scaled down to fit it. Drawn: background
        /// colours of views, BoxView colours, Frame borders, Labels, and ListView rows through
        /// PdfRendererAttributes.ListRendererDelegate. Views with ShouldRender false or not visible are left out.
        /// </summary>
        public static PdfDocument GeneratePDFFromView(View view, PageOrientation orientation, PageSize size, bool resizeToFit)
        {
            var document = new PdfDocument();
            var page = document.AddPage();
            page.Size = size;
            page.Orientation = orientation;
            double pageWidth = page.Width.Point, pageHeight = page.Height.Point;

            var oldBounds = view.Bounds;
            var height = LayOut(view, pageWidth, double.PositiveInfinity);
            // A view shorter than the page fills it, as on a screen of the page's size: star rows take the rest.
            if (height < pageHeight)
                height = LayOut(view, pageWidth, pageHeight);
            var scale = resizeToFit && height > pageHeight ? pageHeight / height : 1;

            using (var graphics = XGraphics.FromPdfPage(page))
                Draw(view, graphics, 0, 0, scale);

            // Back to the on-screen layout, if there was one.
            if (oldBounds.Width > 0 && oldBounds.Height > 0)
                view.Layout(oldBounds);
            return document;
        }

        /// <summary>Lays view out in a box of the given width and (possibly infinite) height; returns the height used.</summary>
        static double LayOut(View view, double width, double height)
        {
            EnablePlatform(view);
            var margin = view.Margin;
            var request = view.Measure(width, height, MeasureFlags.IncludeMargins).Request;
            if (double.IsInfinity(height))
                height = Math.Max(request.Height, 0);
            view.Layout(new Rectangle(margin.Left, margin.Top,
                Math.Max(width - margin.HorizontalThickness, 0), Math.Max(height - margin.VerticalThickness, 0)));
            return height;
        }

        /// <summary>What a renderer does for each view it creates: Forms measures only views that have one.</summary>
        static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren)
                EnablePlatform(child);
        }

        /// <summary>Lays view out to fill bounds (page units) and draws it there; used for list cells and footers.</summary>
        internal static void DrawViewIn(View view, XGraphics page, XRect bounds, double scaleFactor)
        {
            LayOut(view, bounds.Width / scaleFactor, bounds.Height / scaleFactor);
            // Draw adds the view's own position (its margin) to the box's corner.
            Draw(view, page, bounds.X / scaleFactor, bounds.Y / scaleFactor, scaleFactor);
        }

        /// <summary>Draws element and its children; x and y are the parent's origin in view units.</summary>
        static void Draw(Element element, XGraphics page, double x, double y, double scale)
        {
            if (!(element is VisualElement visual))
                return;
            if (!visual.IsVisible || !(bool)visual.GetValue(PdfRendererAttributes.ShouldRenderProperty))
                return;

            x += visual.X;
            y += visual.Y;
            var bounds = new XRect(x * scale, y * scale, visual.Width * scale, visual.Height * scale);

            FillRectangle(page, visual.BackgroundColor, bounds);
            switch (visual)
            {
                case BoxView box:
                    FillRectangle(page, box.Color, bounds);
                    break;
                case Frame frame when frame.BorderColor != Color.Default && frame.BorderColor.A > 0:
                    page.DrawRectangle(new XPen(frame.BorderColor.ToXColor(), scale), bounds);
                    break;
                case Label label:
                    var padding = label.Padding;
                    var textBounds = new XRect(bounds.X + padding.Left * scale, bounds.Y + padding.Top * scale,
                        Math.Max(bounds.Width - padding.HorizontalThickness * scale, 0),
                        Math.Max(bounds.Height - padding.VerticalThickness * scale, 0));
                    DrawText(page, label.Text ?? label.FormattedText?.ToString(), label.FontFamily, label.FontSize,
                        label.FontAttributes, label.TextColor, label.HorizontalTextAlignment,
                        label.VerticalTextAlignment, textBounds, scale);
                    break;
                case ListView list:
                    DrawList(list, page, bounds, scale);
                    break;
            }

            if (visual is Layout layout)
                foreach (var child in ((ILayoutController)layout).Children)
                    Draw(child, page, x, y, scale);
        }

        static void FillRectangle(XGraphics page, Color color, XRect bounds)
        {
            if (color != Color.Default && color.A > 0 && bounds.Width > 0 && bounds.Height > 0)
                page.DrawRectangle(color.ToXBrush(), bounds);
        }

        /// <summary>One DrawCell per item of ItemsSource (a single section), rows stacked from the list's top, then the footer.</summary>
        static void DrawList(ListView list, XGraphics page, XRect bounds, double scale)
        {
            var rendererDelegate = (PdfListViewRendererDelegate)list.GetValue(PdfRendererAttributes.ListRendererDelegateProperty)
                ?? new PdfListViewRendererDelegate();
            var rowHeight = list.RowHeight > 0 ? list.RowHeight : Cell.DefaultCellHeight;
            var rows = list.ItemsSource?.Cast<object>().Count() ?? 0;

            for (var row = 0; row < rows; row++)
                rendererDelegate.DrawCell(list, 0, row, page,
                    new XRect(bounds.X, bounds.Y + row * rowHeight * scale, bounds.Width, rowHeight * scale), scale);

            var footerHeight = rendererDelegate.GetFooterHeight(list, 0);
            if (footerHeight > 0)
                rendererDelegate.DrawFooter(list, 0, page,
                    new XRect(bounds.X, bounds.Y + rows * rowHeight * scale, bounds.Width, footerHeight * scale), scale);
        }

        /// <summary>Text in bounds (page units), one line per line break; PdfSharpCore's font resolver picks the font for the family.</summary>
        internal static void DrawText(XGraphics page, string text, string fontFamily, double fontSize, FontAttributes attributes,
            Color color, TextAlignment horizontal, TextAlignment vertical, XRect bounds, double scale)
        {
            if (string.IsNullOrEmpty(text))
                return;
            var style = XFontStyle.Regular;
            if ((attributes & FontAttributes.Bold) != 0)
                style |= XFontStyle.Bold;
            if ((attributes & FontAttributes.Italic) != 0)
                style |= XFontStyle.Italic;
            var font = new XFont(FontName(fontFamily), (fontSize > 0 ? fontSize : DefaultFontSize) * scale, style);

            var lines = text.Replace("\r\n", "\n").Split('\n');
            var lineHeight = font.GetHeight();
            // The block of lines is placed as a whole, then each line gets its own horizontal alignment.
            var top = bounds.Y;
            if (vertical == TextAlignment.Center)
                top += (bounds.Height - lineHeight * lines.Length) / 2;
            else if (vertical == TextAlignment.End)
                top += bounds.Height - lineHeight * lines.Length;
            var format = new XStringFormat { Alignment = horizontal.ToXStringAlignment(), LineAlignment = XLineAlignment.Near };
            var brush = color.ToXBrush();
            for (var i = 0; i < lines.Length; i++)
                page.DrawString(lines[i], font, brush, new XRect(bounds.X, top + i * lineHeight, bounds.Width, lineHeight), format);
        }

        static string FontName(string fontFamily)
        {
            if (string.IsNullOrEmpty(fontFamily))
                return GlobalFontSettings.FontResolver.DefaultFontName;
            // Forms names a font file or "file#family"; PdfSharpCore knows families by name.
            return fontFamily.Contains("#") ? fontFamily.Substring(fontFamily.IndexOf('#') + 1) : fontFamily;
        }
    }
}
