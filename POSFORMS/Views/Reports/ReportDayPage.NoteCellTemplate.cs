/*
 * Builds the visual row for one report entry: a ViewCell holding a rounded white Frame, which
 * holds a four-column grid of labels bound to the price, tax, invoice code and total of the row's
 * binding context. Fonts and the total's color converter are looked up by key through
 * FindResource, which searches parentValues first and then the application's resources.
 */
using Xamarin.Forms;

namespace POS_FORMS.Views.Reports {
    public partial class ReportDayPage : ContentPage {
        private sealed partial class NoteCellTemplate {
            internal ReportDayPage root;
            /// <summary>
            /// FindResource searches this array in order before the application resources, so it
            /// must be assigned before LoadDataTemplate for page-level fonts and converters to be
            /// found; when it is null, only application resources are searched.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call builds a fresh, unshared view tree, so every cell gets its own labels and
            /// bindings; the values appear once the cell receives its binding context.
            /// </summary>
            internal object LoadDataTemplate() {
                var cell = new ViewCell();
                // Clipping to bounds keeps the grid inside the 5-unit rounded corners; the fixed
                // 40-unit height gives every row the same size.
                var frame = new Frame {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    Margin = new Thickness(5.0, 2.0, 5.0, 2.0),
                    Padding = new Thickness(0.0),
                    BackgroundColor = Color.White,
                    HeightRequest = 40.0,
                    CornerRadius = 5f
                };
                var grid = new Grid {
                    Margin = new Thickness(0.0),
                    Padding = new Thickness(0.0),
                    VerticalOptions = LayoutOptions.Center
                };
                // All four columns are Star-sized, so they split the width left after column
                // spacing equally, whatever the text length.
                var priceColumn = new ColumnDefinition { Width = GridLength.Star };
                var taxColumn = new ColumnDefinition { Width = GridLength.Star };
                var codeColumn = new ColumnDefinition { Width = GridLength.Star };
                var totalColumn = new ColumnDefinition { Width = GridLength.Star };
                grid.ColumnDefinitions.Add(priceColumn);
                grid.ColumnDefinitions.Add(taxColumn);
                grid.ColumnDefinitions.Add(codeColumn);
                grid.ColumnDefinitions.Add(totalColumn);

                var priceLabel = new Label();
                Grid.SetColumn(priceLabel, 0);
                // The C format uses the current culture, so 12.5 shows as $12.50 under en-US; a
                // null value shows as empty text.
                priceLabel.SetBinding(Label.TextProperty, new Binding("PriceUnit", stringFormat: "{0:C}"));
                priceLabel.TextColor = Color.Black;
                // The string cast throws if the resource under this key is not a string; a missing
                // key gives null and the default font.
                priceLabel.FontFamily = (string) FindResource("RegularFont");
                priceLabel.HorizontalOptions = LayoutOptions.Center;
                priceLabel.VerticalOptions = LayoutOptions.Center;
                priceLabel.FontSize = 14.0;
                grid.Children.Add(priceLabel);

                var taxLabel = new Label();
                Grid.SetColumn(taxLabel, 1);
                taxLabel.SetBinding(Label.TextProperty, new Binding("Impuesto", stringFormat: "{0:C}"));
                taxLabel.TextColor = new Color(1.0, 0.23137255012989044, 0.1882352977991104, 1.0);
                taxLabel.FontFamily = (string) FindResource("RegularFont");
                taxLabel.HorizontalOptions = LayoutOptions.Center;
                taxLabel.VerticalOptions = LayoutOptions.Center;
                taxLabel.FontSize = 14.0;
                grid.Children.Add(taxLabel);

                var codeLabel = new Label();
                Grid.SetColumn(codeLabel, 2);
                codeLabel.SetBinding(Label.TextProperty, new Binding("InvoiceCode"));
                codeLabel.FontFamily = (string) FindResource("RegularFont");
                codeLabel.TextColor = Color.Black;
                codeLabel.HorizontalOptions = LayoutOptions.Center;
                codeLabel.VerticalOptions = LayoutOptions.Center;
                codeLabel.FontSize = 14.0;
                grid.Children.Add(codeLabel);

                var totalLabel = new Label();
                Grid.SetColumn(totalLabel, 3);
                totalLabel.SetBinding(Label.TextProperty, new Binding("Total", stringFormat: "{0:C}"));
                // Text and color come from different properties: the total is shown from Total,
                // while its color is derived from InvoiceType through the converter.
                totalLabel.SetBinding(Label.TextColorProperty, new Binding("InvoiceType", converter: (IValueConverter) FindResource("ReportColorToConvert")));
                totalLabel.FontFamily = (string) FindResource("SemiboldFont");
                totalLabel.FontAttributes = FontAttributes.Bold;
                totalLabel.HorizontalOptions = LayoutOptions.Center;
                totalLabel.VerticalOptions = LayoutOptions.Center;
                totalLabel.FontSize = 14.0;
                grid.Children.Add(totalLabel);

                frame.Content = grid;
                cell.View = frame;
                return cell;
            }

            /// <summary>
            /// Returns the first match found: within each parent, an element's own Resources are
            /// checked before the parent is tested as a ResourceDictionary.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
                            return dictionaryValue;
                    }
                }
                // Application resources are the fallback and are reached only when no entry in
                // parentValues holds the key.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }
    }
}
