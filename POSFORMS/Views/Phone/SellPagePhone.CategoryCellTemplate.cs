/*
 * Builds the row template for a category list. Each row is a rounded frame with a fixed height,
 * whose background comes from the item's Color through a converter, with a centered white label
 * showing the item's Name. Resources are looked up on this view first, then on the application.
 */
using Acr.UserDialogs;
using POS_FORMS;
using POS_FORMS.Views;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Phone
{
    public partial class SellPagePhone : ContentView
    {
        /// <summary>
        /// Static, so every SellPagePhone instance shares these same collections.
        /// </summary>
        public static ObservableCollection<Inventario> Items = new ObservableCollection<Inventario>();
        public static ObservableCollection<Inventario> SellItems = new ObservableCollection<Inventario>();

        private DataTemplate CreateNameCellTemplate()
        {
            // The factory runs for each cell created, so every row gets its own frame, grid and
            // label.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    Margin = new Thickness(2),
                    Padding = new Thickness(0),
                    HeightRequest = 45,
                    CornerRadius = 8f
                };
                // If "ColorHexConvert" is not found, the converter is null and the raw Color value
                // is bound.
                frame.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("Color", converter: FindResource("ColorHexConvert") as IValueConverter));

                var grid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    VerticalOptions = LayoutOptions.Center
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var label = new Label
                {
                    TextColor = Color.White,
                    FontFamily = FindResource("SemiboldFont") as string,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16
                };
                label.SetBinding(Label.TextProperty, "Name");

                grid.Children.Add(label);
                frame.Content = grid;

                return new ViewCell { View = frame };
            });
        }

        /// <summary>
        /// A key in this view's Resources overrides the same key in the application. A key found in
        /// neither returns null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
