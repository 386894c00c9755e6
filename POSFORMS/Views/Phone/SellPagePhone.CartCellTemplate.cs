/*
 * Builds the row template for the cart list: every cell is a rounded white frame showing an item's
 * description on top, and its unit count beside its discounted total below. All text comes from
 * bindings against the cell's item, with fonts and the total's converter looked up by resource
 * key. A single context action, "Eliminar", hands its click straight to onDelete.
 */
using POS_FORMS.Models;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Phone
{
	public partial class SellPagePhone : ContentView, INotifyPropertyChanged
	{
		public DataTemplate CreateCartCellTemplate()
		{
			// The factory runs once per realized cell, so every view, menu item and row or column
			// definition below is created fresh for each cell rather than shared between cells.
			return new DataTemplate(() =>
			{
				MenuItem MenuEliminarArt = new MenuItem();
				MenuEliminarArt.Text = "Eliminar";
				MenuEliminarArt.IsDestructive = true;
				// Sender and event args are passed to onDelete unchanged; IsDestructive marks this
				// as the delete-style action in the menu.
				MenuEliminarArt.Clicked += (sender, e) => onDelete(sender, e);

				RowDefinition row1 = new RowDefinition()
				{
					Height = GridLength.Star
				};

				RowDefinition row2 = new RowDefinition()
				{
					Height = GridLength.Auto
				};

				RowDefinition rowA = new RowDefinition()
				{
					Height = GridLength.Auto
				};

				RowDefinition rowB = new RowDefinition()
				{
					Height = GridLength.Auto
				};

				ColumnDefinition col1 = new ColumnDefinition()
				{
					Width = GridLength.Auto
				};

				ColumnDefinition col2 = new ColumnDefinition()
				{
					Width = GridLength.Star
				};

				// The star-sized row 0 holds the description grid and takes any leftover height,
				// while the auto-sized row 1 fits the units and total line to its content.
				var gridPrincipal = new Grid()
				{

					Margin = new Thickness(0),
					Padding = new Thickness(0),
					VerticalOptions = LayoutOptions.Center,
					RowSpacing = 0,
					ColumnSpacing = 0,
					RowDefinitions =
					{
						row1, row2
					}
				};

				// Clipping to bounds makes the 5-unit corner radius also cut off child content at
				// the corners.
				var frameGrid = new Frame()
				{
					IsClippedToBounds = true,
					HasShadow = false,
					Margin = new Thickness(2),
					Padding = new Thickness(0),
					BackgroundColor = Color.White,
					VerticalOptions = LayoutOptions.FillAndExpand,
					CornerRadius = 5,
				};

				var gridData = new Grid()
				{
					Margin = new Thickness(0),
					Padding = new Thickness(0),
					RowSpacing = 0,
					ColumnSpacing = 0
				};

				gridData.RowDefinitions.Add(rowA);
				gridData.RowDefinitions.Add(rowB);



				var Description = new Label()
				{
					Margin = new Thickness(5, 0, 0, 0),
					HorizontalOptions = LayoutOptions.Start,
					FontSize = 15,
					TextColor = Color.Black,
					FontFamily = (OnPlatform<string>)FindResource("RegularFont"),
					VerticalOptions = LayoutOptions.Center
				};
				
				Description.SetBinding(Label.TextProperty, new Binding("Description"));
				// The description goes into row 0 of gridData.
				gridData.Children.Add(Description, 0, 0);

				var gridUnits = new Grid()
				{
					Margin = new Thickness(0),
					Padding = new Thickness(0),
					RowSpacing = 0,
					ColumnSpacing = 0
				};
				// The auto column 0 fits the units text, and the star column 1 takes the remaining
				// width; Total's End options then push it to the bottom-right of that space.
				gridUnits.ColumnDefinitions.Add(col1);
				gridUnits.ColumnDefinitions.Add(col2);

				var Units = new Label()
				{
					Margin = new Thickness(5, 5),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Start,
					FontSize = 16,
					FontFamily = (OnPlatform<string>)FindResource("SemiboldFont"),
					LineBreakMode = LineBreakMode.NoWrap,
					VerticalOptions = LayoutOptions.Start,
					TextColor = Color.Black
				};

				// The "{0:0}" format rounds to a whole number, so a Units value of 2 shows "2" and
				// 1.6 also shows "2".
				Units.SetBinding(Label.TextProperty, new Binding("Units", stringFormat: "{0:0}"));
				gridUnits.Children.Add(Units, 0, 0);

				var Total = new Label()
				{
					Margin = new Thickness(5),
					FontSize = 14,
					HorizontalOptions = LayoutOptions.End,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.End,
					FontFamily = (OnPlatform<string>)FindResource("BoldFont"),
					TextColor = Color.FromRgb(255, 59, 48),
				};

				// The shown total is computed from Price and Descuento by the converter in the view's
				// resources.
				var totalBinding = new MultiBinding()
				{
					Converter = (IMultiValueConverter)FindResource("ItemPriceWithDiscountConvert"),
					Bindings =
					{
						new Binding("Price"),
						new Binding("Descuento"),
					}
				};

				Total.SetBinding(Label.TextProperty, totalBinding);
				gridUnits.Children.Add(Total, 1, 0);

				gridPrincipal.Children.Add(gridData, 0, 0);
				gridPrincipal.Children.Add(gridUnits, 0, 1);

				frameGrid.Content = gridPrincipal;

				// The frame becomes the cell's view, and the delete item is attached as its only
				// context action.
				return new ViewCell
				{
					View = frameGrid,
					ContextActions = { MenuEliminarArt }
				};
			});
		}

	}
}
