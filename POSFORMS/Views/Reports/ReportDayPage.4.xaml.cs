using Xamarin.Forms;

namespace POS_FORMS.Views.Reports {
    public partial class ReportDayPage : ContentPage {
        private sealed partial class iv {
            internal ReportDayPage root;
            internal object[] parentValues;

            /// <summary>
            /// Builds one report row per item; all values come from bindings on the cell's
            /// BindingContext.
            /// </summary>
            internal object LoadDataTemplate() {
                var @add = new ViewCell();
                // The fixed 40 height with clipping cuts off text that wraps instead of letting
                // the row grow.
                var to = new Frame {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    Margin = new Thickness(5.0, 2.0, 5.0, 2.0),
                    Padding = new Thickness(0.0),
                    BackgroundColor = Color.White,
                    HeightRequest = 40.0,
                    CornerRadius = 5f
                };
                var @or = new Grid {
                    Margin = new Thickness(0.0),
                    Padding = new Thickness(0.0),
                    VerticalOptions = LayoutOptions.Center
                };
                // Four equal star columns each take a quarter of the row width, matching the four
                // labels placed in columns 0 to 3.
                var b = new ColumnDefinition { Width = GridLength.Star };
                var e = new ColumnDefinition { Width = GridLength.Star };
                var h = new ColumnDefinition { Width = GridLength.Star };
                var i = new ColumnDefinition { Width = GridLength.Star };
                @or.ColumnDefinitions.Add(b);
                @or.ColumnDefinitions.Add(e);
                @or.ColumnDefinitions.Add(h);
                @or.ColumnDefinitions.Add(i);

                var w = new Label();
                Grid.SetColumn(w, 0);
                // "{0:C}" formats with the current culture's currency symbol and decimals, so the
                // same value shows differently per device locale.
                BindingBase cat = new Binding("PriceUnit", stringFormat: "{0:C}");
                w.SetBinding(Label.TextProperty, cat);
                w.TextColor = Color.Black;
                // A missing "RegularFont" resource leaves the FontFamily null, which falls back to
                // the platform default font; a resource of another type makes this cast throw.
                w.FontFamily = (string) FindResource("RegularFont");
                w.HorizontalOptions = LayoutOptions.Center;
                w.VerticalOptions = LayoutOptions.Center;
                w.FontSize = 14.0;
                @or.Children.Add(w);

                var @as = new Label();
                Grid.SetColumn(@as, 1);
                BindingBase cnz = new Binding("Impuesto", stringFormat: "{0:C}");
                @as.SetBinding(Label.TextProperty, cnz);
                @as.TextColor = new Color(1.0, 0.23137255012989044, 0.1882352977991104, 1.0);
                @as.FontFamily = (string) FindResource("RegularFont");
                @as.HorizontalOptions = LayoutOptions.Center;
                @as.VerticalOptions = LayoutOptions.Center;
                @as.FontSize = 14.0;
                @or.Children.Add(@as);

                var id = new Label();
                Grid.SetColumn(id, 2);
                BindingBase coh = new Binding("InvoiceCode");
                id.SetBinding(Label.TextProperty, coh);
                id.FontFamily = (string) FindResource("RegularFont");
                id.TextColor = Color.Black;
                id.HorizontalOptions = LayoutOptions.Center;
                id.VerticalOptions = LayoutOptions.Center;
                id.FontSize = 14.0;
                @or.Children.Add(id);

                var on = new Label();
                Grid.SetColumn(on, 3);
                BindingBase cop = new Binding("Total", stringFormat: "{0:C}");
                on.SetBinding(Label.TextProperty, cop);
                // The total's colour follows InvoiceType and not the amount. If
                // "ReportColorToConvert" is not found, the binding has no converter and the raw
                // InvoiceType value is applied to TextColor.
                BindingBase cou = new Binding("InvoiceType", converter: (IValueConverter) FindResource("ReportColorToConvert"));
                on.SetBinding(Label.TextColorProperty, cou);
                on.FontFamily = (string) FindResource("SemiboldFont");
                on.FontAttributes = FontAttributes.Bold;
                on.HorizontalOptions = LayoutOptions.Center;
                on.VerticalOptions = LayoutOptions.Center;
                on.FontSize = 14.0;
                @or.Children.Add(on);

                to.Content = @or;
                @add.View = to;
                return @add;
            }

            /// <summary>
            /// Resources are searched from the entries of parentValues first, in their order, then
            /// in the application resources; the first match wins, so a key defined closer to the
            /// element shadows an app-wide one. Returns null when no dictionary has the key.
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
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }
    }
}
