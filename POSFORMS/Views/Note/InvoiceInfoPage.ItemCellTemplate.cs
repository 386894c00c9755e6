/*
 * Builds the row template for the invoice page's item list: each call produces a ViewCell holding
 * a white, unpadded frame around a three-column grid. The labels show the row item's Units, Item
 * and Total properties through bindings, so values come from whatever object the list assigns as
 * the cell's binding context. Font family names are looked up as resources, first in the elements
 * held in parentValues and then in the application's resources.
 */
using POS_FORMS.Models;
using POS_FORMS.Services;
using POS_FORMS.Views;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Note
{
    public partial class InvoiceInfoPage : ContentPage, INotifyPropertyChanged
    {
        #region Listview
        private sealed partial class ItemCellTemplate
        {
            /// <summary>
            /// Searched in array order by FindResource; the first VisualElement whose Resources
            /// holds the key wins, and a null or empty array falls straight through to application
            /// resources.
            /// </summary>
            internal object[] parentValues;
            internal InvoiceInfoPage root;

            /// <summary>
            /// Returns a new cell with its own controls on each call, so rows never share labels.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();

                var frame = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    Margin = new Thickness(2.0),
                    HeightRequest = 40.0,
                    Padding = new Thickness(0.0),
                    BackgroundColor = Color.White,
                    CornerRadius = 0f
                };

                var grid = new Grid
                {
                    Margin = new Thickness(0.0),
                    Padding = new Thickness(0.0),
                    VerticalOptions = LayoutOptions.Center
                };
                // One auto-height row, and three star columns of equal weight, so each column gets
                // a third of the row's width.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var unitsLabel = new Label
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    TextColor = Color.Black,
                    FontFamily = (string)FindResource("RegularFont"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 14.0
                };
                Grid.SetColumn(unitsLabel, 0);
                unitsLabel.SetBinding(Label.TextProperty, new Binding("Units"));
                grid.Children.Add(unitsLabel);

                var itemLabel = new Label
                {
                    TextColor = Color.Black,
                    FontFamily = (string)FindResource("RegularFont"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 14.0
                };
                Grid.SetColumn(itemLabel, 1);
                itemLabel.SetBinding(Label.TextProperty, new Binding("Item"));
                grid.Children.Add(itemLabel);

                var totalLabel = new Label
                {
                    Margin = new Thickness(0.0, 0.0, 5.0, 0.0),
                    TextColor = Color.Black,
                    FontFamily = (string)FindResource("SemiboldFont"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    FontSize = 14.0
                };
                Grid.SetColumn(totalLabel, 2);
                // The C format renders Total as currency in the current culture; for example 12.5
                // shows as $12.50 under en-US.
                totalLabel.SetBinding(Label.TextProperty, new Binding("Total", stringFormat: "{0:C}"));
                grid.Children.Add(totalLabel);

                // The frame's 40-unit height request, with clipping on, cuts off any grid content
                // taller than that.
                frame.Content = grid;
                viewCell.View = frame;
                return viewCell;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                // Checked only after no parent element yields the key, so page-level values
                // override application-wide ones.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }
        }
        #endregion
    }
}
