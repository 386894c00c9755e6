using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.IO;

using Xamarin.Forms;

using POS_FORMS.ViewModels;
using POS_FORMS.Models;
using POS_FORMS.Views;
using Quadanix.Printer.Test;

using Quadanix.Printer;
using Acr.UserDialogs;

using NETCore.Excel;
using NETCore.Excel.Enums;
using Xamarin.Essentials;
using POS_FORMS.Presenter;
using POS_FORMS.Database;
using FFImageLoading.Svg.Forms;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SellOkPage : ContentPage
    {
        public SellOkPage()
        {
            InitializeComponent();
        }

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

            ToolbarItems.Add(MenuToolbarItem("Ver Nota", 0, "onMenu1Command"));
            ToolbarItems.Add(MenuToolbarItem("Impresoras", 1, "onMenu2Command"));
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
            buttons.Children.Add(ActionButton("Comanda", Color.FromHex("#FF3B30"), 16, semiboldFont, onEmail), 2, 0);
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

        static OnPlatform<string> PlatformFont(string name)
        {
            var font = new OnPlatform<string>();
            // The same face resolves per platform: Android uses the bare .ttf file, UWP uses the
            // asset path plus "#SF Pro Display", and iOS uses the plain name.
            font.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = name + ".ttf" });
            font.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "/Assets/" + name + ".ttf#SF Pro Display" });
            font.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = name });
            return font;
        }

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


        public void onNewSell(object sender, System.EventArgs e)
        {
            // Returns to the root page to start a new sale. The pop is not awaited.
            Navigation.PopToRootAsync();
        }


        /// <summary>
        /// Runs when the "Ver Nota" toolbar item fires; it reopens an earlier receipt for payment
        /// by its last digits.
        /// </summary>
        async void onMenu1Command(object sender, EventArgs args)
        {
            string  tag = Guid.Empty.ToString();
            var action = await DisplayActionSheet(I18N.Instance.OpcionBuscar, I18N.Instance.OpcionCancel, null, I18N.Instance.Invoice, I18N.Instance.InvoiceOprtn, I18N.Instance.Cancel, I18N.Instance.MenuDevolver);
            // Only the "Nota de Venta" choice does anything. Cancel and the other sheet options
            // fall through with no action.
            switch (action)
            {
                case "Nota de Venta":
                    tag = await DisplayPromptAsync(I18N.Instance.OpcionBuscar, "Ultimos 6 dígitos de la nota");

                    // A cancelled prompt or empty text skips the search and asks for the 6 digits.
                    if (!string.IsNullOrEmpty(tag))
                    {
                        // The typed digits are unmasked before any lookup, so both FindByTag calls
                        // get the same normalised tag.
                        tag = General.Unmask(tag);
                        // Finished invoices are checked first. An unpaid operation is looked up
                        // only when no invoice has this tag.
                        var inv = Database.Invoice.FindByTag(tag);
                        if (inv != null)
                        {
                            await Navigation.PushAsync(new InvoicePage(Database.Invoice.ToDTO(inv)));
                            return;
                        }
                        else
                        {
                            var opr = Database.InvoiceOperation.FindByTag(tag);
                            if (opr != null)
                            {
                                InvoiceOperation ?otr;
                                var _oper = InvoiceOperation_.GetDTO(opr);
                                var _notes = InvoiceOperation.GetNotes();
                                // With no notes, owner and secuense keep the values copied from
                                // the found operation. With one note, only the owner changes.
                                if (_notes.Count > 0) {
                                    _oper.Operation.owner = _notes[0].OwnerId;
                                    if (_notes.Count > 1)
                                    {
                                        // This builds a lookup key only: the zeros fill
                                        // InvoiceId.Width, then '2' is added. With the second
                                        // note's owner, NextSecuense finds that owner's last
                                        // sequence, and the copy takes the next one.
                                        otr = new InvoiceOperation() { InvoiceId = new string('0', InvoiceId.Width) + '2', Owner = _notes[1].OwnerId };
                                        _oper.Operation.secuense = InvoiceOperation.NextSecuense(false, otr) + 1;
                                    }
                                }
                                // This is set before the Insert calls below. Changing the order
                                // could make the migrated operation use a different counter path.
                                Settings.INVENTORY = "dev/Contadores1";
                                // The copy starts with dev and cut at zero, whatever the source
                                // operation held.
                                _oper.Operation.dev = 0;
                                _oper.Operation.cut = 0;
                                // NotDeliver "0" clears tot2 and "1" clears tot1 on the copied
                                // header. Any other value leaves both totals as they are. The item
                                // loops below must use the same rule, or the header and detail
                                // totals will disagree.
                                if (opr.NotDeliver == "0") _oper.Operation.tot2 = 0; else if (opr.NotDeliver == "1") _oper.Operation.tot1 = 0;
                                // The header is inserted first and the items only after it
                                // succeeds. If the item insert fails, the header stays inserted
                                // and only a toast is shown.
                                if (InvoiceOperation.InvoiceOperation_.Insert(_oper.Operation))
                                {
                                    // Items are cleared the same way as the header. Setting
                                    // MappedFrom to null cuts each copied item's link to its
                                    // source before the items are inserted.
                                    if (opr.NotDeliver == "0")
                                    {
                                        foreach (var it in _oper.Items)
                                        {
                                            it.tot2 = 0;
                                            it.MappedFrom = null;
                                        }
                                    }
                                    else if (opr.NotDeliver == "1")
                                    {
                                        foreach (var it in _oper.Items)
                                        {
                                            it.tot1 = 0;
                                            it.MappedFrom = null;
                                        }
                                    }
                                    // PayPage opens only when both inserts succeed. Any failure
                                    // keeps the cashier on this page.
                                    if (InvoiceOperation.ItemOperation_.Insert(_oper.Items))
                                    {
                                        await Navigation.PushAsync(new PayPage(_oper.Operation));
                                        return;
                                    }
                                    else UserDialogs.Instance.Toast("Error migrando el detalle de la operación " + tag);
                                }
                                else UserDialogs.Instance.Toast("Error migrando la operación");
                            }
                            else
                            {
                                UserDialogs.Instance.Toast("No se puede encontrar nota identificada con la ultima secuencia " + tag);
                                tag = Guid.Empty.ToString();
                                return;
                            }

                        }
                    }
                    else
                        UserDialogs.Instance.Toast("Se requiere las 6 ultimos dígitos de la nota");
                    break;
            }
        }


        async void onMenu2Command(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new SetupPrinterPage());
        }


        async void onEmail(object sender, System.EventArgs e)
        {
                var orderPDF = PdfExport.Export();

                // The file name has a second-resolution timestamp, e.g. order_20240105_093012. Two
                // exports in the same second get the same name.
                string path = PdfExport.Export(orderPDF, "order_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));

                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = "Sharing PDF",
                    File = new ShareFile(path)
                });
        }
        #region print
        async void onPrint(object sender, System.EventArgs e)
        {

            // BindingContext must be a non-empty List<InvoiceEntity>. Only its first entry is
            // printed.
            var show = (List<InvoiceEntity>)BindingContext;
            await FileIO.printInvoice(show[0], I18N.Instance.Webprinting, this);
        }
        #endregion
    }
}
