/*
 * Builds the list cell that shows one line of the current sale, binding its labels to the Units,
 * Description and Price properties of each bound item and giving it a destructive "Eliminar"
 * context action handled by onDelete. The units count sits in a fixed 40-unit column, and a nested
 * two-row grid stacks the description above a rounded blue price badge, all inside a white rounded
 * frame. FindResource supplies the font family names, checking this view's own resources before
 * the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using POS_FORMS.Services;
using POS_FORMS.Dictionary;


namespace POS_FORMS.Views.Default
{
    public partial class SellPageDefault : ContentView
    {
        // Builds the cell used for each line of the current sale.
        private object LoadItemTemplate()
        {
            // The menu item becomes a context action on the cell, so onDelete receives the cell's
            // bound line through the item's binding context.
            var deleteItem = new MenuItem
            {
                Text = "Eliminar",
                IsDestructive = true
            };
            deleteItem.Clicked += onDelete;

            // Font sizes depend on device idiom: phones get the smaller size, and any other idiom,
            // such as tablet or desktop, gets the larger one.
            var unitsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                FontFamily = (string)FindResource("LightFont"),
                LineBreakMode = LineBreakMode.NoWrap,
                FontSize = Device.Idiom == TargetIdiom.Phone ? 14d : 18d
            };
            // The binding is resolved per row against the cell's binding context, so each row
            // shows its own line's Units.
            unitsLabel.SetBinding(Label.TextProperty, "Units");
            Grid.SetRow(unitsLabel, 0);
            Grid.SetColumn(unitsLabel, 0);

            var descriptionLabel = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                TextColor = Color.Black,
                FontFamily = (string)FindResource("BoldFont"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.Idiom == TargetIdiom.Phone ? 12d : 16d
            };
            // No column is set here, so the label uses column 0, which is the only column
            // detailGrid has.
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            Grid.SetRow(descriptionLabel, 0);

            var priceLabel = new Label
            {
                Margin = new Thickness(2),
                TextColor = Color.White,
                FontFamily = (string)FindResource("RegularFont"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 14d
            };
            // The "C" format uses the current culture, so a price of 12.5 shows as "$12.50" under
            // en-US.
            priceLabel.SetBinding(Label.TextProperty, "Price", stringFormat: "{0:C}");
            Grid.SetRow(priceLabel, 1);

            var priceFrame = new Frame
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.FromHex("#2679FB"),
                CornerRadius = 5f,
                Padding = new Thickness(10, 2, 10, 2),
                Content = priceLabel
            };

            // The fixed height of 20 keeps the badge compact inside the lower row.
            var priceLayout = new StackLayout
            {
                Margin = new Thickness(2),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 20d
            };
            Grid.SetRow(priceLayout, 1);
            Grid.SetColumn(priceLayout, 0);
            priceLayout.Children.Add(priceFrame);

            var detailGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 0d,
                ColumnSpacing = 0d
            };
            Grid.SetRow(detailGrid, 0);
            Grid.SetColumn(detailGrid, 1);
            // Two equal star rows split detailGrid's height evenly: a 60-unit-high cell gives 30
            // to each row.
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
            detailGrid.Children.Add(descriptionLabel);
            detailGrid.Children.Add(priceLayout);

            var lineGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                RowSpacing = 0d,
                ColumnSpacing = 0d
            };
            // The fixed 40-unit first column keeps unit counts aligned across rows, and the star
            // column gives detailGrid the rest of the width.
            lineGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            lineGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            lineGrid.Children.Add(unitsLabel);
            lineGrid.Children.Add(detailGrid);

            var lineFrame = new Frame
            {
                HasShadow = false,
                IsClippedToBounds = true,
                Margin = new Thickness(10, 2, 10, 2),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 8f,
                Content = lineGrid
            };

            var cell = new ViewCell();
            cell.ContextActions.Add(deleteItem);
            cell.View = lineFrame;
            return cell;
        }

        /// <summary>
        /// Casting the result to string in the callers means each font key must resolve to a string
        /// value.
        /// </summary>
        private object FindResource(string key)
        {
            // Resources may be null on a view that has none of its own, so it is checked before
            // lookup.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // There is no further fallback, so a key missing here is not resolved to a default.
            return Application.Current.Resources[key];
        }
    }
}
