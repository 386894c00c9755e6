/*
 * Supplies the row cells for the sale page's lists, where each loader class has a LoadDataTemplate
 * that returns one new cell per call. The category and cart loaders ask the page, through root,
 * for a DataTemplate and instantiate it. The article loader builds its cell in code: a white,
 * rounded Frame of height 60 holding a two-row grid, with the description on top and the units and
 * price side by side below. Every loader reads root, so root must be set before the list first
 * asks for a cell.
 */
using Xamarin.Forms;

namespace POS_FORMS.Views.Phone
{
    public partial class SellPagePhone
    {
        // Built by the code UI in SellPagePhone.Layout.
        ListView Categorias, Articulos, Carrito;
        Grid ItemsContent;

        /// <summary>
        /// The row templates of the code UI: each call builds one new cell (a category tile).
        /// </summary>
        class CategoryTemplateLoader
        {
            /// <summary>
            /// The owning page: LoadDataTemplate reaches the resources and the template factories
            /// through it, so a null root fails on the first cell.
            /// </summary>
            public SellPagePhone root;
            public object[] parentValues;

            public object LoadDataTemplate()
            {
                // A new DataTemplate is made on every call and then instantiated, so each row gets
                // its own view tree.
                return root.CreateNameCellTemplate().CreateContent();
            }
        }

        /// <summary>
        /// A cart line, with its "Eliminar" action.
        /// </summary>
        class CartTemplateLoader
        {
            public SellPagePhone root;
            public object[] parentValues;

            public object LoadDataTemplate()
            {
                return root.CreateCartCellTemplate().CreateContent();
            }
        }

        /// <summary>
        /// An article of the chosen category: description, stock and price (the row of
        /// SellPagePhone.xaml).
        /// </summary>
        class ArticleTemplateLoader
        {
            public SellPagePhone root;
            public object[] parentValues;

            public object LoadDataTemplate()
            {
                // Each FindResource result is cast to OnPlatform<string> and implicitly converted
                // to the current platform's string, so the resource under that key must be of
                // exactly that type.
                var description = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    FontSize = 15,
                    FontFamily = (OnPlatform<string>)root.FindResource("RegularFont"),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.Black,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // A plain path, resolved against each row's item once the cell gets its
                // BindingContext.
                description.SetBinding(Label.TextProperty, "Description");
                var descriptionGrid = new Grid { Margin = new Thickness(0), Padding = new Thickness(0), RowSpacing = 0, ColumnSpacing = 0 };
                descriptionGrid.Children.Add(description);

                var txtUnit = new Label
                {
                    StyleId = "TxtUnit",
                    Margin = new Thickness(10, 5, 0, 0),
                    FontSize = 16,
                    FontFamily = (OnPlatform<string>)root.FindResource("SemiboldFont"),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.Black,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                // The label itself is passed as the converter parameter, so ArticleUnitsConvert
                // receives both the Units value and the target label.
                txtUnit.SetBinding(Label.TextProperty, new Binding("Units", converter: (IValueConverter)root.FindResource("ArticleUnitsConvert"), converterParameter: txtUnit));

                var txtPrice = new Label
                {
                    StyleId = "TxtPrice",
                    Margin = new Thickness(0, 0, 10, 0),
                    FontSize = 14,
                    FontFamily = (OnPlatform<string>)root.FindResource("SemiboldFont"),
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.FromHex("#FF3B30"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Same pattern as the units label: ItemPriceConvert gets Price and the price
                // label.
                txtPrice.SetBinding(Label.TextProperty, new Binding("Price", converter: (IValueConverter)root.FindResource("ItemPriceConvert"), converterParameter: txtPrice));

                var unitsGrid = new Grid { Margin = new Thickness(0), Padding = new Thickness(0), RowSpacing = 0, ColumnSpacing = 0 };
                // Two equal star columns: the units fill the left half and the price the right
                // half, aligned to its end with a right margin of 10.
                unitsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                unitsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                unitsGrid.Children.Add(new Grid { Margin = new Thickness(0), Padding = new Thickness(0), Children = { txtUnit } }, 0, 0);
                unitsGrid.Children.Add(new Grid { Margin = new Thickness(0), Padding = new Thickness(0), Children = { txtPrice } }, 1, 0);

                // Two star rows share the frame's requested height of 60 about evenly, roughly 30
                // each, with the description above and the units and price below.
                var grid = new Grid { Margin = new Thickness(0), Padding = new Thickness(0), VerticalOptions = LayoutOptions.FillAndExpand, RowSpacing = 0, ColumnSpacing = 0 };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.Children.Add(descriptionGrid, 0, 0);
                grid.Children.Add(unitsGrid, 0, 1);

                // The frame has zero padding, so only the labels' own margins set the gaps between
                // the text and the tile's rounded edge.
                return new ViewCell
                {
                    View = new Frame
                    {
                        IsClippedToBounds = true,
                        HasShadow = false,
                        Margin = new Thickness(2),
                        Padding = new Thickness(0),
                        HeightRequest = 60,
                        BackgroundColor = Color.White,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        CornerRadius = 5,
                        Content = grid
                    }
                };
            }
        }
    }
}
