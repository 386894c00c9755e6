/*
 * Builds a list row template in which each row is a four-column grid of bold black labels bound to
 * Item, Units, Price and Total. The two money columns are shown as currency. The static factory
 * makes a new DataTemplate on each call.
 */
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Pdfs
{
	public partial class InvoicePlantilla : ContentPage,INotifyPropertyChanged
	{
		private static DataTemplate CreateItemTemplate ()
		{
			// The lambda runs once for each cell created, so each row gets its own grid and
			// labels.
			return new DataTemplate (() =>
			{
				var grid = new Grid
				{
					Margin = new Thickness (0),
					Padding = new Thickness (0),
					VerticalOptions = LayoutOptions.Center
				};
				// Star widths 4:2:2:2 give the item column 40% of the row and each other column
				// 20%, before column spacing.
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (4, GridUnitType.Star) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (2, GridUnitType.Star) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (2, GridUnitType.Star) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (2, GridUnitType.Star) });

				var itemLabel = new Label
				{
					Margin = new Thickness (5, 0, 0, 0),
					TextColor = Color.Black,
					FontSize = 10,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Start,
					FontAttributes = FontAttributes.Bold
				};
				// Binding paths are plain strings, so the row's binding context needs an Item
				// property; if it has none, the label stays empty and nothing throws.
				itemLabel.SetBinding (Label.TextProperty, "Item");
				grid.Children.Add (itemLabel, 0, 0);

				var unitsLabel = new Label
				{
					TextColor = Color.Black,
					FontSize = 10,
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.End
				};
				unitsLabel.SetBinding (Label.TextProperty, "Units");
				grid.Children.Add (unitsLabel, 1, 0);

				var priceLabel = new Label
				{
					TextColor = Color.Black,
					FontSize = 10,
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.End,
					VerticalOptions = LayoutOptions.Center
				};
				// {0:C} uses the current culture's currency format, so a Price of 12.5 shows as
				// $12.50 under en-US.
				priceLabel.SetBinding (Label.TextProperty, "Price", stringFormat: "{0:C}");
				grid.Children.Add (priceLabel, 2, 0);

				var totalLabel = new Label
				{
					TextColor = Color.Black,
					FontSize = 10,
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.End,
					VerticalOptions = LayoutOptions.Center
				};
				totalLabel.SetBinding (Label.TextProperty, "Total", stringFormat: "{0:C}");
				grid.Children.Add (totalLabel, 3, 0);

				// Wrapping the grid in a ViewCell lets the template serve as a list cell.
				return new ViewCell { View = grid };
			});
		}
	}
}
