/*
 * Builds the daily report page in code: font and converter resources, four toolbar commands, four
 * bound amount cards, a column header row, and the Notas list, whose cell template is wired to the
 * page last.
 */
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using POS_FORMS.Dictionary;
using POS_FORMS.Interface;

namespace POS_FORMS.Views.Reports
{
    public partial class ReportDayPage : ContentPage
    {
		/// <summary>
		/// Built in code rather than XAML; its row template, via NoteCellTemplate, receives this list and its
		/// enclosing views as parent values.
		/// </summary>
		private ListView Notas;

		public ReportDayPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Resources must be set before building cards, since the font keys and
		/// ReportColorToConvert are looked up from them.
		/// </summary>
		private void InitializeComponent()
		{
			Color pageBackground = Color.FromRgb(242, 241, 246);
			Color titleColor = Color.FromRgb(167, 167, 171);

			// Kept as the platform's string, so the row template's (string) casts of these resources hold.
			string CreateFont(string android, string uwp, string ios)
			{
				var font = new OnPlatform<string>();
				font.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = android });
				font.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = uwp });
				font.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = ios });
				return font;
			}

			var blackFont = CreateFont("SFProDisplay-Black.ttf", "/Assets/SFProDisplay-Black.ttf#SF Pro Display", "SFProDisplay-Black");
			var heavyFont = CreateFont("SFProDisplay-Heavy.ttf", "/Assets/SFProDisplay-Heavy.ttf#SF Pro Display", "SFProDisplay-Heavy");
			var boldFont = CreateFont("SFProDisplay-Bold.ttf", "/Assets/SFProDisplay-Bold.ttf#SF Pro Display", "SFProDisplay-Bold");
			var mediumFont = CreateFont("SFProDisplay-Medium.ttf", "/Assets/SFProDisplay-Medium.ttf#SF Pro Display", "SFProDisplay-Medium");
			var regularFont = CreateFont("SFProDisplay-Regular.ttf", "/Assets/SFProDisplay-Regular.ttf#SF Pro Display", "SFProDisplay-Regular");
			var semiboldFont = CreateFont("SFProDisplay-Semibold.ttf", "/Assets/SFProDisplay-Semibold.ttf#SF Pro Display", "SFProDisplay-Semibold");
			var lightFont = CreateFont("SFProDisplay-Light.ttf", "/Assets/SFProDisplay-Light.ttf#SF Pro Display", "SFProDisplay-Light");
			var ultralightFont = CreateFont("SFProDisplay-Ultralight.ttf", "/Assets/SFProDisplay-Ultralight.ttf#SF Pro Display", "SFProDisplay-Ultralight");

			Resources = new ResourceDictionary
			{
				{ "BlackFont", blackFont },
				{ "HeavyFont", heavyFont },
				{ "BoldFont", boldFont },
				{ "MediumFont", mediumFont },
				{ "RegularFont", regularFont },
				{ "SemiboldFont", semiboldFont },
				{ "LightFont", lightFont },
				{ "UltralightFont", ultralightFont },
				{ "ReportColorToConvert", new ReportColorToConvert() }
			};

			var reportItem = new ToolbarItem { Text = "Generar Reporte", Priority = 0, Order = ToolbarItemOrder.Secondary };
			reportItem.SetBinding(MenuItem.CommandProperty, new Binding("onGastoCommand"));
			ToolbarItems.Add(reportItem);

			var printItem = new ToolbarItem { Text = "Imprimir", Priority = 1, Order = ToolbarItemOrder.Secondary };
			printItem.SetBinding(MenuItem.CommandProperty, new Binding("onPrintCommand"));
			ToolbarItems.Add(printItem);

			var preferencesItem = new ToolbarItem { Text = "Preferencias", Priority = 2, Order = ToolbarItemOrder.Secondary };
			preferencesItem.SetBinding(MenuItem.CommandProperty, new Binding("onPreferencesCommand"));
			ToolbarItems.Add(preferencesItem);

			var expenseItem = new ToolbarItem { Text = "Agregar Gasto", Priority = 3, Order = ToolbarItemOrder.Secondary };
			expenseItem.SetBinding(MenuItem.CommandProperty, new Binding("onAddGastoCommand"));
			ToolbarItems.Add(expenseItem);

			Grid CreateIcon(string source)
			{
				var iconGrid = new Grid { Padding = new Thickness(0) };
				Grid.SetColumn(iconGrid, 0);
				iconGrid.Children.Add(new SvgCachedImage
				{
					HeightRequest = 42,
					WidthRequest = 42,
					Aspect = Aspect.AspectFit,
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.Start,
					Source = ImageSource.FromFile(source)
				});
				return iconGrid;
			}

			Label CreateTitle(string text, double fontSize)
			{
				var title = new Label
				{
					Text = text,
					FontSize = fontSize,
					FontFamily = boldFont,
					TextColor = titleColor,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start
				};
				Grid.SetRow(title, 0);
				return title;
			}

			Label CreateAmount(string path, Color color)
			{
				var amount = new Label
				{
					FontSize = 16,
					FontFamily = boldFont,
					TextColor = color,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start,
					LineBreakMode = LineBreakMode.WordWrap
				};
				Grid.SetRow(amount, 1);
				amount.SetBinding(Label.TextProperty, new Binding(path, BindingMode.OneWay, stringFormat: "{0:C}"));
				return amount;
			}

			Frame CreateCard(int row, int column, double margin, float cornerRadius, Grid icon, Label title, Label amount)
			{
				var texts = new Grid();
				Grid.SetColumn(texts, 1);
				texts.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				texts.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				texts.Children.Add(title);
				texts.Children.Add(amount);

				var content = new Grid();
				content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
				content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				content.Children.Add(icon);
				content.Children.Add(texts);

				var card = new Frame
				{
					Margin = new Thickness(margin),
					IsClippedToBounds = true,
					HasShadow = false,
					CornerRadius = cornerRadius,
					Content = content
				};
				Grid.SetRow(card, row);
				Grid.SetColumn(card, column);
				return card;
			}

			var salesCard = CreateCard(0, 0, 3, 8f,
				CreateIcon("images/svg/svg_venta_rep.svg"),
				CreateTitle("Ventas", 16),
				CreateAmount("Ventas", Color.FromRgb(48, 208, 88)));

			var profitTitle = CreateTitle("Ganancias", 15);
			profitTitle.HorizontalOptions = LayoutOptions.FillAndExpand;
			profitTitle.LineBreakMode = LineBreakMode.NoWrap;
			var profitCard = CreateCard(1, 0, 1, 5f,
				CreateIcon("images/svg/svg_ganancia_rep.svg"),
				profitTitle,
				CreateAmount("Ganancia", Color.FromRgb(48, 208, 88)));

			var expensesCard = CreateCard(0, 1, 3, 8f,
				CreateIcon("images/svg/svg_gastos_rep.svg"),
				CreateTitle("Gastos", 14),
				CreateAmount("Gastos", Color.FromRgb(255, 59, 48)));

			var taxesCard = CreateCard(1, 1, 3, 8f,
				CreateIcon("images/svg/svg_impuesto_rep.svg"),
				CreateTitle("Impuestos", 14),
				CreateAmount("Impuesto", Color.FromRgb(252, 186, 3)));

			var cardsGrid = new Grid { Margin = new Thickness(5) };
			cardsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			cardsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			cardsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			cardsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
			cardsGrid.Children.Add(salesCard);
			cardsGrid.Children.Add(profitCard);
			cardsGrid.Children.Add(expensesCard);
			cardsGrid.Children.Add(taxesCard);

			var summary = new StackLayout { Spacing = 10, BackgroundColor = pageBackground };
			Grid.SetRow(summary, 0);
			summary.Children.Add(cardsGrid);

			Label CreateHeader(string text, int column, string font)
			{
				var header = new Label
				{
					Text = text,
					TextColor = Color.Black,
					FontFamily = font,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					FontSize = 14
				};
				Grid.SetColumn(header, column);
				return header;
			}

			var headerGrid = new Grid();
			Grid.SetRow(headerGrid, 1);
			for (int i = 0; i < 4; i++)
			{
				headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			}
			headerGrid.Children.Add(CreateHeader("Precio U.", 0, regularFont));
			headerGrid.Children.Add(CreateHeader("Impuesto", 1, regularFont));
			headerGrid.Children.Add(CreateHeader("No. Nota", 2, regularFont));
			headerGrid.Children.Add(CreateHeader("Total", 3, semiboldFont));

			Notas = new ListView(ListViewCachingStrategy.RecycleElement)
			{
				BackgroundColor = pageBackground,
				IsGroupingEnabled = false,
				RowHeight = 50,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None,
				SeparatorColor = Color.Transparent,
				SelectionMode = ListViewSelectionMode.None
			};
			// The list scrolls itself; a ScrollView around it would take its scrolling and virtualization.
			Grid.SetRow(Notas, 2);
			Notas.ItemTapped += onItemCommand;

			var mainGrid = new Grid { BackgroundColor = pageBackground };
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			mainGrid.Children.Add(summary);
			mainGrid.Children.Add(headerGrid);
			mainGrid.Children.Add(Notas);

			var noteTemplateLoader = new NoteCellTemplate { root = this };
			var noteTemplate = new DataTemplate(noteTemplateLoader.LoadDataTemplate);
			noteTemplateLoader.parentValues = new object[] { noteTemplate, Notas, mainGrid, this };
			Notas.ItemTemplate = noteTemplate;

			Content = mainGrid;
		}
    }
}
