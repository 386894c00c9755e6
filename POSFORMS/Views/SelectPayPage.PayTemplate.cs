/*
 * Builds the row template for the page's list of payments: each row is a white frame split into
 * two equal columns, the left showing the payment's Type turned into text by a converter and the
 * right showing its Total as currency. Each row also carries an "Eliminar" context action wired to
 * onDelete. Fonts and the converter are looked up by key, first in the page's resources and then
 * in the application's.
 */
using Xamarin.Forms;

namespace POS_FORMS.Views
{
    public partial class SelectPayPage : ContentPage
    {
        private DataTemplate CreatePayTemplate()
        {
            // The factory runs once per row, so every row gets its own views and its own delete
            // menu item.
            return new DataTemplate(CreatePayCell);
        }

        private ViewCell CreatePayCell()
        {
            var deleteItem = new MenuItem
            {
                Text = "Eliminar",
                IsDestructive = true
            };
            // The cell's binding context, which is the row's payment item, is inherited by the
            // menu item, so the handler can reach the item through the sender.
            deleteItem.Clicked += onDelete;

            var typeLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 18,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.Black,
                FontFamily = (OnPlatform<string>)FindResource("RegularFont")
            };
            Grid.SetRow(typeLabel, 0);
            typeLabel.SetBinding(Label.TextProperty,
                new Binding("Type", converter: (IValueConverter)FindResource("PayToStringConvert")));

            var typeCenterGrid = new Grid
            {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(typeCenterGrid, 0);
            typeCenterGrid.Children.Add(typeLabel);

            // The star row inside these nested grids centres the type label vertically within the
            // left column.
            var typeRowGrid = new Grid();
            typeRowGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            typeRowGrid.Children.Add(typeCenterGrid);

            var typeGrid = new Grid
            {
                Padding = new Thickness(1)
            };
            Grid.SetRow(typeGrid, 0);
            typeGrid.Children.Add(typeRowGrid);

            var totalLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 16,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Black,
                FontFamily = (OnPlatform<string>)FindResource("BoldFont")
            };
            // "C" formats with the current culture's currency; under en-US, 12.5 becomes "$12.50".
            totalLabel.SetBinding(Label.TextProperty, new Binding("Total", stringFormat: "{0:C}"));

            var totalGrid = new Grid
            {
                Padding = new Thickness(5, 2, 5, 2)
            };
            Grid.SetRow(totalGrid, 0);
            Grid.SetColumn(totalGrid, 1);
            totalGrid.Children.Add(totalLabel);

            // Two star columns split the width equally; typeGrid has no column set, so it sits in
            // column 0.
            var rowGrid = new Grid();
            rowGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rowGrid.Children.Add(typeGrid);
            rowGrid.Children.Add(totalGrid);

            var frame = new Frame
            {
                IsClippedToBounds = true,
                HasShadow = false,
                BackgroundColor = Color.White,
                CornerRadius = 0f,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Content = rowGrid
            };

            var cell = new ViewCell
            {
                View = frame
            };
            cell.ContextActions.Add(deleteItem);
            return cell;
        }

        /// <summary>
        /// A key in the page's dictionary hides the same key in the application's; when neither
        /// dictionary holds the key, the application indexer throws KeyNotFoundException.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
