/*
 * Builds the phone sell screen in code and binds its labels and action icons to the binding
 * context.
 */
using Acr.UserDialogs;
using FFImageLoading.Svg.Forms;
using POS_FORMS.Dictionary;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace POS_FORMS.Views.Phone
{
	public partial class SellPagePhone : ContentView, INotifyPropertyChanged
	{
		/// <summary>
		/// The article panel shares the category list's grid cell and starts hidden, overlaying it
		/// when shown.
		/// </summary>
		private void InitializeComponent()
		{
			OnPlatform<string> CreateFont(string weight)
			{
				var font = new OnPlatform<string>();
				font.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "SFProDisplay-" + weight + ".ttf" });
				font.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "/Assets/SFProDisplay-" + weight + ".ttf#SF Pro Display" });
				font.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "SFProDisplay-" + weight });
				return font;
			}

			var boldFont = CreateFont("Bold");
			var mediumFont = CreateFont("Medium");
			var regularFont = CreateFont("Regular");
			var semiboldFont = CreateFont("Semibold");
			var lightFont = CreateFont("Light");
			var ultralightFont = CreateFont("Ultralight");

			var resources = new ResourceDictionary();
			resources.Add("BoldFont", boldFont);
			resources.Add("MediumFont", mediumFont);
			resources.Add("RegularFont", regularFont);
			resources.Add("SemiboldFont", semiboldFont);
			resources.Add("LightFont", lightFont);
			resources.Add("UltralightFont", ultralightFont);
			resources.Add("ColorHexConvert", new ColorHexConvert());
			resources.Add("ArticleUnitsConvert", new ArticleUnitsConvert());
			resources.Add("ItemPriceConvert", new ItemPriceConvert());
			resources.Add("ItemPriceWithDiscountConvert", new ItemPriceWithDiscountConvert());
			Resources = resources;

			var pageBackground = Color.FromHex("#F2F1F6");

			var mainGrid = new Grid { BackgroundColor = pageBackground, RowSpacing = 0, ColumnSpacing = 0 };
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			mainGrid.Children.Add(new MesssageView());

			// Header with employee and current note
			var headerGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = Colors.Main2, HeightRequest = 20 };
			Grid.SetRow(headerGrid, 1);
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var employeeCaption = new Label
			{
				Text = "Empleado:",
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
				FontAttributes = FontAttributes.Bold,
				FontFamily = mediumFont,
				TextColor = Color.White
			};
			Grid.SetColumn(employeeCaption, 0);
			headerGrid.Children.Add(employeeCaption);

			var employeeLabel = new Label
			{
				Margin = new Thickness(5, 0, 0, 0),
				FontFamily = regularFont,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				TextColor = Color.White
			};
			employeeLabel.SetBinding(Label.TextProperty, "Employed");
			Grid.SetColumn(employeeLabel, 1);
			headerGrid.Children.Add(employeeLabel);

			var noteLabel = new Label
			{
				Margin = new Thickness(0, 0, 10, 0),
				FontFamily = semiboldFont,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
				TextColor = Color.White
			};
			noteLabel.SetBinding(Label.TextProperty, "CurrentNote");
			Grid.SetColumn(noteLabel, 1);
			headerGrid.Children.Add(noteLabel);

			mainGrid.Children.Add(headerGrid);

			// Content: cart on the left, categories and articles on the right
			var contentGrid = new Grid { Margin = new Thickness(0, 1, 0, 1), RowSpacing = 0, ColumnSpacing = 0 };
			Grid.SetRow(contentGrid, 2);
			contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var catalogGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
			Grid.SetRow(catalogGrid, 0);
			Grid.SetColumn(catalogGrid, 1);

			Categorias = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				BackgroundColor = pageBackground,
				IsGroupingEnabled = false,
				RowHeight = 70,
				IsPullToRefreshEnabled = false,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None,
				SeparatorColor = Color.Transparent,
				SelectionMode = ListViewSelectionMode.None
			};
			Grid.SetRow(Categorias, 0);
			Categorias.ItemTapped += onCategoryCommand;
			var categoryLoader = new CategoryTemplateLoader { root = this };
			var categoryTemplate = new DataTemplate(categoryLoader.LoadDataTemplate);
			categoryLoader.parentValues = new object[] { categoryTemplate, Categorias, catalogGrid, contentGrid, mainGrid, this };
			Categorias.ItemTemplate = categoryTemplate;
			catalogGrid.Children.Add(Categorias);

			ItemsContent = new Grid
			{
				IsVisible = false,
				RowSpacing = 0,
				ColumnSpacing = 0,
				Margin = new Thickness(0),
				Padding = new Thickness(0)
			};
			Grid.SetRow(ItemsContent, 0);
			ItemsContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			ItemsContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var backButton = new Button
			{
				Margin = new Thickness(2),
				CornerRadius = 5,
				Text = "Regresar",
				HeightRequest = 42,
				FontSize = 16,
				FontFamily = semiboldFont,
				TextColor = Color.White,
				BackgroundColor = Color.FromHex("#FF3B30"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(backButton, 0);
			backButton.Clicked += onItemBack;
			ItemsContent.Children.Add(backButton);

			Articulos = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				BackgroundColor = pageBackground,
				IsGroupingEnabled = false,
				RowHeight = 75,
				IsPullToRefreshEnabled = false,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None,
				SeparatorColor = Color.Transparent,
				SelectionMode = ListViewSelectionMode.None
			};
			Grid.SetRow(Articulos, 1);
			Articulos.ItemTapped += onItemCommand;
			var articleLoader = new ArticleTemplateLoader { root = this };
			var articleTemplate = new DataTemplate(articleLoader.LoadDataTemplate);
			articleLoader.parentValues = new object[] { articleTemplate, Articulos, ItemsContent, catalogGrid, contentGrid, mainGrid, this };
			Articulos.ItemTemplate = articleTemplate;
			ItemsContent.Children.Add(Articulos);

			catalogGrid.Children.Add(ItemsContent);
			contentGrid.Children.Add(catalogGrid);

			var cartGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
			Grid.SetRow(cartGrid, 0);
			Grid.SetColumn(cartGrid, 0);

			var cartFrame = new Frame
			{
				IsClippedToBounds = true,
				HasShadow = false,
				Margin = new Thickness(2),
				Padding = new Thickness(0),
				BackgroundColor = Color.White,
				CornerRadius = 8
			};

			Carrito = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				BackgroundColor = Color.Transparent,
				IsGroupingEnabled = false,
				RowHeight = 70,
				IsPullToRefreshEnabled = false,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None,
				SeparatorColor = Color.FromHex("#CCCBD0"),
				SelectionMode = ListViewSelectionMode.None
			};
			Carrito.ItemTapped += onCarritoCommand;
			var cartLoader = new CartTemplateLoader { root = this };
			var cartTemplate = new DataTemplate(cartLoader.LoadDataTemplate);
			cartLoader.parentValues = new object[] { cartTemplate, Carrito, cartFrame, cartGrid, contentGrid, mainGrid, this };
			Carrito.ItemTemplate = cartTemplate;
			cartFrame.Content = Carrito;
			cartGrid.Children.Add(cartFrame);
			contentGrid.Children.Add(cartGrid);

			mainGrid.Children.Add(contentGrid);

			// Footer: client actions, client name, total and charge button
			var footerGrid = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				Margin = new Thickness(0),
				Padding = new Thickness(0)
			};
			Grid.SetRow(footerGrid, 3);
			footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110) });

			var infoGrid = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				Margin = new Thickness(0),
				Padding = new Thickness(0)
			};
			Grid.SetRow(infoGrid, 0);
			Grid.SetColumn(infoGrid, 0);
			infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var actionsFrame = new Frame
			{
				IsClippedToBounds = true,
				Margin = new Thickness(2),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0),
				CornerRadius = 5,
				HasShadow = false
			};
			Grid.SetRow(actionsFrame, 0);

			var actionsGrid = new Grid { Padding = new Thickness(0), BackgroundColor = Color.White };
			actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
			actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
			actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
			actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });

			string[] actionIcons = { "images/svg/svg_user_add.svg", "images/svg/svg_user_search.svg", "images/svg/svg_user_del.svg", "images/svg/svg_nota.svg" };
			string[] actionCommands = { "UserAddCommand", "UserSearchCommand", "UserDeleteCommand", "NoteCommand" };
			for (int column = 0; column < actionIcons.Length; column++)
			{
				var icon = new SvgCachedImage
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					Source = ImageSource.FromFile(actionIcons[column]),
					Aspect = Aspect.AspectFit,
					HeightRequest = 32,
					WidthRequest = 32
				};
				Grid.SetColumn(icon, column);
				var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
				tap.SetBinding(TapGestureRecognizer.CommandProperty, actionCommands[column]);
				icon.GestureRecognizers.Add(tap);
				actionsGrid.Children.Add(icon);
			}

			actionsFrame.Content = actionsGrid;
			infoGrid.Children.Add(actionsFrame);

			var clientFrame = new Frame
			{
				IsClippedToBounds = true,
				Margin = new Thickness(2),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0),
				CornerRadius = 5,
				HasShadow = false
			};
			Grid.SetRow(clientFrame, 1);

			var clientGrid = new Grid { BackgroundColor = Color.White, HeightRequest = 32 };
			clientGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var clientLabel = new Label
			{
				Margin = new Thickness(5, 0, 0, 0),
				TextColor = Color.Black,
				FontSize = 14,
				FontFamily = mediumFont,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start
			};
			Grid.SetColumn(clientLabel, 0);
			clientLabel.SetBinding(Label.TextProperty, "Client.Name");
			clientGrid.Children.Add(clientLabel);

			clientFrame.Content = clientGrid;
			infoGrid.Children.Add(clientFrame);

			var totalFrame = new Frame
			{
				IsClippedToBounds = true,
				Margin = new Thickness(2),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0),
				CornerRadius = 5,
				HasShadow = false
			};
			Grid.SetRow(totalFrame, 2);

			var totalContainer = new Grid { BackgroundColor = Color.White, HeightRequest = 32 };
			var totalGrid = new Grid();
			totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
			totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var totalCaption = new Label
			{
				Margin = new Thickness(10, 0, 5, 0),
				Text = "Total",
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				FontFamily = boldFont
			};
			Grid.SetColumn(totalCaption, 0);
			totalGrid.Children.Add(totalCaption);

			var totalLabel = new Label
			{
				Margin = new Thickness(0, 0, 5, 0),
				TextColor = Color.Red,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontFamily = boldFont,
				FontSize = 18
			};
			Grid.SetColumn(totalLabel, 1);
			totalLabel.SetBinding(Label.TextProperty, new Binding("CurrentTotal", stringFormat: "{0:C}"));
			totalGrid.Children.Add(totalLabel);

			totalContainer.Children.Add(totalGrid);
			totalFrame.Content = totalContainer;
			infoGrid.Children.Add(totalFrame);

			footerGrid.Children.Add(infoGrid);

			var sellButton = new Button
			{
				Margin = new Thickness(2),
				CornerRadius = 8,
				Padding = new Thickness(0),
				Text = "Cobrar",
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.White,
				BackgroundColor = Colors.Blue,
				FontFamily = boldFont,
				FontSize = 16,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(sellButton, 0);
			Grid.SetColumn(sellButton, 1);
			sellButton.Clicked += onSell;
			footerGrid.Children.Add(sellButton);

			mainGrid.Children.Add(footerGrid);

			Content = mainGrid;
		}
	}
}
