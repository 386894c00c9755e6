/*
 * Builds the after-sale screen in code: a grid of header, invoice-code, amount and change cards
 * whose values come from bindings to invoice.InvoiceCode, invoice.Total, invoice.Payed and
 * invoice.Change on the page's BindingContext. The toolbar menu items bind their commands by path
 * to that same context, while the three bottom buttons call onNewSell, onPrint and onPrintComanda
 * directly. Fonts are stored first as OnPlatform resources and read back by key before any label
 * uses them, so the keys and the casts must stay in step. Static helpers build each repeated piece
 * (card, icon, caption-and-value row, button), so every card gets the same spacing and sizes.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.IO;

using Xamarin.Forms;

using POS_FORMS.Models;
using POS_FORMS.Views;

using Acr.UserDialogs;

using Xamarin.Essentials;
using FFImageLoading.Svg.Forms;

namespace POS_FORMS.Views
{
    public partial class SellOkPage : ContentPage
    {
        /// <summary>
        /// This builds the page in code. The Auto rows hold the cards, and the two Star rows share
        /// the leftover height. WaitPage is added last so it spans all six rows above the rest.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "HeavyFont", PlatformFont("SFProDisplay-Heavy") },
                { "BoldFont", PlatformFont("SFProDisplay-Bold") },
                { "MediumFont", PlatformFont("SFProDisplay-Medium") },
                { "RegularFont", PlatformFont("SFProDisplay-Regular") },
                { "SemiboldFont", PlatformFont("SFProDisplay-Semibold") },
                { "LightFont", PlatformFont("SFProDisplay-Light") },
                { "UltralightFont", PlatformFont("SFProDisplay-Ultralight") }
            };

            NavigationPage.SetHasBackButton(this, false);
            Title = "Venta Completada";

            ToolbarItems.Add(MenuToolbarItem("Ver Nota", 0, "onViewNoteCommand"));
            ToolbarItems.Add(MenuToolbarItem("Impresoras", 1, "onPrintersCommand"));
            ToolbarItems.Add(MenuToolbarItem("Enviar por Correo", 1, "onSendEmailCommand"));
            ToolbarItems.Add(MenuToolbarItem("Salir", 2, "onExitCommand"));

            string semiboldFont = (OnPlatform<string>)Resources["SemiboldFont"];
            string boldFont = (OnPlatform<string>)Resources["BoldFont"];
            var pageBackground = Color.FromHex("#F2F1F6");

            var layout = new Grid { BackgroundColor = pageBackground, MinimumWidthRequest = 0 };
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Header
            var headerImage = new Grid();
            headerImage.Children.Add(SvgIcon("images/svg/svg_anireceipt_p.svg", 100));
            var headerTitle = new Grid();
            headerTitle.Children.Add(new Label
            {
                Text = "Venta Completada",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = semiboldFont,
                TextColor = Color.FromHex("#696969"),
                FontSize = 18
            }, 0, 0);
            var header = new Grid();
            header.RowDefinitions.Add(new RowDefinition { Height = 100 });
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            header.Children.Add(headerImage, 0, 0);
            header.Children.Add(headerTitle, 0, 1);
            var headerContainer = new Grid
            {
                Margin = new Thickness(10, 5, 10, 5),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            headerContainer.Children.Add(header);
            layout.Children.Add(headerContainer, 0, 0);

            // Invoice number
            var invoiceInfo = new Grid();
            invoiceInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            invoiceInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            var invoiceIcon = new Grid();
            invoiceIcon.Children.Add(SvgIcon("images/svg/svg_receipt_ico.svg", 40), 0, 0);
            invoiceInfo.Children.Add(invoiceIcon, 0, 0);
            invoiceInfo.Children.Add(InfoText("Nota de Venta", new Binding("invoice.InvoiceCode"), semiboldFont, boldFont), 1, 0);
            layout.Children.Add(CardFrame(new Thickness(10, 10, 10, 5), invoiceInfo), 0, 1);

            // Total and money received
            var amounts = new Grid();
            amounts.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amounts.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amounts.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amounts.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amounts.Children.Add(InfoRow("images/svg/svg_ventacompletada_ico.svg", "Compra Total M.N",
                new Binding("invoice.Total", stringFormat: "{0:C}"), semiboldFont, boldFont), 0, 0);
            amounts.Children.Add(new StackLayout
            {
                Margin = new Thickness(0, 2, 0, 2),
                Children =
                {
                    new BoxView
                    {
                        HeightRequest = 1,
                        BackgroundColor = pageBackground,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    }
                }
            }, 0, 1);
            amounts.Children.Add(InfoRow("images/svg/svg_ventacompletada_ico.svg", "Dinero Recibido M.N",
                new Binding("invoice.Payed", stringFormat: "{0:C}"), semiboldFont, boldFont), 0, 2);
            layout.Children.Add(CardFrame(new Thickness(10, 5, 10, 5), amounts), 0, 2);

            // Change
            var change = InfoRow("images/svg/svg_cambiochk_ico.svg", "Entregar Cambio M.N",
                new Binding("invoice.Change", stringFormat: "{0:C}"), semiboldFont, boldFont);
            layout.Children.Add(CardFrame(new Thickness(10, 5, 10, 5), change), 0, 3);

            layout.Children.Add(new Grid(), 0, 4);

            // Actions
            var buttons = new Grid { Margin = 3 };
            buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttons.Children.Add(ActionButton("Nueva Venta", Color.FromHex("#007AFE"), 15, semiboldFont, onNewSell), 0, 0);
            buttons.Children.Add(ActionButton("Imprimir Nota", Color.FromHex("#30D058"), 15, semiboldFont, onPrint), 1, 0);
            buttons.Children.Add(ActionButton("Comanda", Color.FromHex("#FF3B30"), 16, semiboldFont, onPrintComanda), 2, 0);
            var buttonsFrame = new Frame
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.White,
                CornerRadius = 8,
                Padding = 3,
                Margin = 5,
                HasShadow = false,
                Content = buttons
            };
            layout.Children.Add(buttonsFrame, 0, 5);

            layout.Children.Add(new WaitPage(), 0, 1, 0, 6);

            Content = layout;
        }

        /// <summary>
        /// The returned value is chosen for the running platform when it is read; a platform not
        /// listed here gets the unset default, null for string, so labels fall back to their
        /// default font.
        /// </summary>
        static OnPlatform<string> PlatformFont(string name)
        {
            var font = new OnPlatform<string>();
            // The same face resolves per platform: Android uses the bare .ttf file, UWP uses the
            // asset path plus "#SF Pro Display", and iOS uses the plain name.
            font.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = name + ".ttf" });
            // For example, SFProDisplay-Bold gives "/Assets/SFProDisplay-Bold.ttf#SF Pro Display":
            // the file path, then the family name inside that file.
            font.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "/Assets/" + name + ".ttf#SF Pro Display" });
            font.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = name });
            return font;
        }

        /// <summary>
        /// Secondary order places the item in the platform's secondary (overflow) menu, not on the
        /// bar itself, and Priority orders the items within that menu.
        /// </summary>
        static ToolbarItem MenuToolbarItem(string text, int priority, string commandPath)
        {
            var item = new ToolbarItem
            {
                Text = text,
                Priority = priority,
                Order = ToolbarItemOrder.Secondary
            };
            // The command path is resolved against the page's BindingContext, so that object must
            // expose the named command.
            item.SetBinding(MenuItem.CommandProperty, new Binding(commandPath));
            return item;
        }

        /// <summary>
        /// Gives a square of size by size device-independent units; AspectFit scales the SVG to fit
        /// inside it without cropping, keeping its proportions.
        /// </summary>
        static SvgCachedImage SvgIcon(string source, double size)
        {
            var image = new SvgCachedImage
            {
                Margin = 0,
                HeightRequest = size,
                WidthRequest = size,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // The invariant-string converter lets FFImageLoading resolve the path as it would from
            // XAML.
            image.Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(source);
            return image;
        }

        /// <summary>
        /// All cards share padding 10 and corner radius 8 and differ only in margin;
        /// IsClippedToBounds keeps the content inside the rounded corners.
        /// </summary>
        static Frame CardFrame(Thickness margin, View content)
        {
            return new Frame
            {
                IsClippedToBounds = true,
                Margin = margin,
                Padding = 10,
                CornerRadius = 8,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Content = content
            };
        }

        /// <summary>
        /// Builds a caption in row 0 and a bound value in row 1. The value's text comes only from
        /// the binding.
        /// </summary>
        static Grid InfoText(string caption, Binding value, string captionFont, string valueFont)
        {
            // Both rows are Auto, so the grid is as tall as the caption and the value plus the
            // grid's row spacing.
            var text = new Grid();
            text.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            text.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            text.Children.Add(new Label
            {
                Text = caption,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = captionFont,
                TextColor = Color.Black,
                FontSize = 18
            }, 0, 0);
            var valueLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = valueFont,
                TextColor = Color.Black,
                FontSize = 20
            };
            // The label has no source of its own, so the path resolves against the inherited
            // BindingContext, the page's; with "{0:C}" the amount is shown as currency in the
            // current culture, for example 1234.5 becomes $1,234.50 under es-MX.
            valueLabel.SetBinding(Label.TextProperty, value);
            text.Children.Add(valueLabel, 0, 1);
            return text;
        }

        /// <summary>
        /// Splits the row 3:7 between the icon and its text. For example, 100 units of width gives
        /// 30 to the icon and 70 to the text.
        /// </summary>
        static Grid InfoRow(string icon, string caption, Binding value, string captionFont, string valueFont)
        {
            var row = new Grid();
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            var iconGrid = new Grid();
            iconGrid.Children.Add(SvgIcon(icon, 40), 0, 0);
            row.Children.Add(iconGrid, 0, 0);
            row.Children.Add(InfoText(caption, value, captionFont, valueFont), 1, 0);
            return row;
        }

        /// <summary>
        /// Each call attaches a fresh handler. The button is created per page, so handlers are not
        /// shared.
        /// </summary>
        static Button ActionButton(string text, Color background, double fontSize, string fontFamily, EventHandler clicked)
        {
            // HeightRequest 60 gives all three buttons one height, and the Star columns give each
            // a third of the row; only the font size changes per caller (16 for Comanda, 15 for
            // the others).
            var button = new Button
            {
                Margin = 3,
                HeightRequest = 60,
                CornerRadius = 5,
                Text = text,
                BackgroundColor = background,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontFamily = fontFamily,
                TextColor = Color.White,
                FontSize = fontSize
            };
            button.Clicked += clicked;
            return button;
        }
    }
}
