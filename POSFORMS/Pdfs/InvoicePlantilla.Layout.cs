/*
 * Builds the invoice page in code: a header of shop, client and note data, the item list, a totals
 * row and a send button. Binding paths under Shop, Client and Invoice resolve against the page's
 * binding context. The list is rendered into the PDF through PDFInvoiceListRendererDelegate.
 */
using System.Collections.Generic;
using System.ComponentModel;
using POS_FORMS.Dictionary;
using POS_FORMS.Pdfs;
using POS_FORMS.Renders;
using PdfSharp.Xamarin.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Pdfs
{
    public partial class InvoicePlantilla : ContentPage, INotifyPropertyChanged
    {
        private Grid mainGrid;
        private ListView Hitems;

        /// <summary>
        /// Makes the item list's row: the cell of CreateItemTemplate.
        /// </summary>
        private sealed class ItemTemplateLoader
        {
            internal object[] parentValues;
            internal InvoicePlantilla root;

            internal object LoadDataTemplate()
            {
                // Each call builds a fresh row from CreateItemTemplate, so recycled rows never
                // share controls.
                return CreateItemTemplate().CreateContent();
            }
        }

        /// <summary>
        /// Builds the page in code; the send button is excluded from the PDF render and runs
        /// GeneratePDF when clicked.
        /// </summary>
        private void InitializeComponent()
        {
            Label NewLabel()
            {
                return new Label
                {
                    TextColor = Color.Black,
                    FontSize = 10,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
            }

            BoxView NewSeparator()
            {
                return new BoxView
                {
                    Margin = new Thickness(5, 0, 5, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 1,
                    BackgroundColor = Colors.Main
                };
            }

            Grid NewSingleColumnGrid(View child, int row, int column)
            {
                var grid = new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
                };
                grid.Children.Add(child, column, row);
                return grid;
            }

            Grid NewTotalGrid(string title, BindingBase value)
            {
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                var titleLabel = NewLabel();
                titleLabel.Margin = new Thickness(5, 0, 0, 0);
                titleLabel.Text = title;
                titleLabel.HorizontalTextAlignment = TextAlignment.Start;
                titleLabel.FontAttributes = FontAttributes.Bold;
                grid.Children.Add(titleLabel, 0, 0);

                var valueLabel = NewLabel();
                valueLabel.Margin = new Thickness(5, 0, 0, 0);
                valueLabel.SetBinding(Label.TextProperty, value);
                valueLabel.HorizontalTextAlignment = TextAlignment.Start;
                valueLabel.FontAttributes = FontAttributes.None;
                grid.Children.Add(valueLabel, 0, 1);

                return grid;
            }

            var semiboldFont = new OnPlatform<string>();
            semiboldFont.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "SFProDisplay-Semibold.ttf" });
            semiboldFont.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "/Assets/SFProDisplay-Semibold.ttf#SF Pro Display" });
            semiboldFont.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "SFProDisplay-Semibold" });

            Resources = new ResourceDictionary
            {
                { "SemiboldFont", semiboldFont },
                { "PDFInvoiceListRendererDelegate", new PDFInvoiceListRendererDelegate() },
                { "NoteStatusConverter", new NoteStatusConverter() }
            };

            mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // Header: shop, client and note data
            var headerGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var shopContainer = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var shopGrid = new Grid
            {
                Margin = new Thickness(10, 0, 10, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var shopNameLabel = NewLabel();
            shopNameLabel.SetBinding(Label.TextProperty, "Shop.Name");
            shopGrid.Children.Add(NewSingleColumnGrid(shopNameLabel, 0, 0), 0, 0);

            var shopRfcLabel = NewLabel();
            shopRfcLabel.Margin = new Thickness(0, -5, 0, 0);
            shopRfcLabel.SetBinding(Label.TextProperty, "Shop.Rfc");
            shopGrid.Children.Add(NewSingleColumnGrid(shopRfcLabel, 0, 0), 0, 1);

            var shopPhoneLabel = NewLabel();
            shopPhoneLabel.Margin = new Thickness(0, -5, 0, 0);
            shopPhoneLabel.SetBinding(Label.TextProperty, "Shop.Phone");
            shopGrid.Children.Add(NewSingleColumnGrid(shopPhoneLabel, 0, 0), 0, 2);

            var shopDirectionLabel = NewLabel();
            shopDirectionLabel.Margin = new Thickness(0, -5, 0, 0);
            shopDirectionLabel.SetBinding(Label.TextProperty, "Shop.Direction");
            shopGrid.Children.Add(NewSingleColumnGrid(shopDirectionLabel, 0, 0), 0, 3);

            shopContainer.Children.Add(shopGrid, 0, 1);
            headerGrid.Children.Add(shopContainer, 0, 0);

            var detailsGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                }
            };

            var clientGrid = new Grid
            {
                Padding = new Thickness(5),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var clientNameTitle = NewLabel();
            clientNameTitle.Text = "Nombre";
            clientNameTitle.FontAttributes = FontAttributes.Bold;
            clientGrid.Children.Add(clientNameTitle, 0, 0);

            var clientNameLabel = NewLabel();
            clientNameLabel.SetBinding(Label.TextProperty, "Client.Name");
            clientGrid.Children.Add(clientNameLabel, 0, 1);

            var clientDirectionTitle = NewLabel();
            clientDirectionTitle.Text = "Direccion";
            clientDirectionTitle.FontAttributes = FontAttributes.Bold;
            clientGrid.Children.Add(clientDirectionTitle, 0, 2);

            var clientDirectionLabel = NewLabel();
            clientDirectionLabel.SetBinding(Label.TextProperty, "Client.Direcction");
            clientGrid.Children.Add(clientDirectionLabel, 0, 3);

            detailsGrid.Children.Add(clientGrid, 0, 0);

            var noteGrid = new Grid
            {
                Padding = new Thickness(5),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var noteTitle = NewLabel();
            noteTitle.Text = "Nota";
            noteTitle.FontAttributes = FontAttributes.Bold;
            noteTitle.HorizontalTextAlignment = TextAlignment.End;
            noteGrid.Children.Add(noteTitle, 0, 0);

            var noteCodeLabel = NewLabel();
            noteCodeLabel.SetBinding(Label.TextProperty, "Invoice.InvoiceCode");
            noteCodeLabel.HorizontalTextAlignment = TextAlignment.End;
            noteGrid.Children.Add(noteCodeLabel, 0, 1);

            var dateTitle = NewLabel();
            dateTitle.Text = "Fecha";
            dateTitle.FontAttributes = FontAttributes.Bold;
            dateTitle.HorizontalTextAlignment = TextAlignment.End;
            noteGrid.Children.Add(dateTitle, 0, 2);

            var dateLabel = NewLabel();
            dateLabel.SetBinding(Label.TextProperty, new Binding("Invoice.Date", stringFormat: "{0:M/d/yyyy}"));
            dateLabel.HorizontalTextAlignment = TextAlignment.End;
            noteGrid.Children.Add(dateLabel, 0, 3);

            detailsGrid.Children.Add(noteGrid, 1, 0);

            headerGrid.Children.Add(detailsGrid, 0, 1);
            headerGrid.Children.Add(NewSeparator(), 0, 2);

            mainGrid.Children.Add(headerGrid, 0, 0);

            // Item list
            var itemsGrid = new Grid();

            Hitems = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Color.Transparent
            };
            Hitems.SetValue(PdfRendererAttributes.ListRendererDelegateProperty, Resources["PDFInvoiceListRendererDelegate"]);
            Hitems.RowHeight = 20;
            Hitems.VerticalOptions = LayoutOptions.FillAndExpand;
            Hitems.SeparatorVisibility = SeparatorVisibility.None;
            Hitems.SeparatorColor = Color.Transparent;
            Hitems.SelectionMode = ListViewSelectionMode.None;

            var itemTemplate = new DataTemplate();
            var itemTemplateLoader = new ItemTemplateLoader
            {
                parentValues = new object[] { itemTemplate, Hitems, itemsGrid, mainGrid, this },
                root = this
            };
            ((IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            Hitems.ItemTemplate = itemTemplate;

            itemsGrid.Children.Add(Hitems);
            mainGrid.Children.Add(itemsGrid, 0, 1);

            // Totals
            var totalsContainer = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            totalsContainer.Children.Add(NewSeparator(), 0, 0);

            var totalsGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) }
                }
            };

            totalsGrid.Children.Add(NewTotalGrid("SubTotal", new Binding("Invoice.SubTotal", stringFormat: "{0:C}")), 0, 0);
            totalsGrid.Children.Add(NewTotalGrid("Iva", new Binding("Invoice.Impuesto", stringFormat: "{0:C}")), 1, 0);
            totalsGrid.Children.Add(NewTotalGrid("Estado", new Binding("Invoice.Paid", converter: (IValueConverter)Resources["NoteStatusConverter"])), 2, 0);
            totalsGrid.Children.Add(NewTotalGrid("Total", new Binding("Invoice.Total", stringFormat: "{0:C}")), 3, 0);

            totalsContainer.Children.Add(totalsGrid, 0, 1);
            totalsContainer.Children.Add(NewSeparator(), 0, 2);

            mainGrid.Children.Add(totalsContainer, 0, 2);

            // Send button
            var buttonGrid = new Grid();

            var sendButton = new Button();
            sendButton.SetValue(PdfRendererAttributes.ShouldRenderProperty, false);
            sendButton.Text = "Enviar Email";
            sendButton.HeightRequest = 50;
            sendButton.CornerRadius = 0;
            sendButton.TextColor = Color.White;
            sendButton.BackgroundColor = Color.FromRgb(48, 208, 88);
            sendButton.FontFamily = semiboldFont;
            sendButton.FontSize = 16;
            sendButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            sendButton.Clicked += GeneratePDF;

            buttonGrid.Children.Add(sendButton);
            mainGrid.Children.Add(buttonGrid, 0, 3);

            Content = mainGrid;
        }
    }
}
