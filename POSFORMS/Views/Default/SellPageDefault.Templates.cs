/*
 * Builds the row cells for the sale page's category, article and cart lists in code. Each loader
 * keeps a reference to the page in root and asks it for resources or templates. Its
 * LoadDataTemplate fits the Func<object> factory that a DataTemplate takes, so each call returns a
 * new cell.
 */
using Xamarin.Forms;

namespace POS_FORMS.Views.Default
{
    public partial class SellPageDefault
    {
        // Built by the code UI in SellPageDefault.Layout.
        ListView Categorias, Articulos, Carrito;
        Grid ItemsContent;

        /// <summary>
        /// The row templates of the code UI: each call builds one new cell (a category tile).
        /// </summary>
        class CategoriesTemplateLoader
        {
            /// <summary>
            /// Must be set before LoadDataTemplate runs, because every call goes through it.
            /// </summary>
            public SellPageDefault root;

            public object LoadDataTemplate()
            {
                // Creates new content from the page's category template on each call, so the rows
                // never share one view.
                return root.CrearPlantillaCategoria().CreateContent();
            }
        }

        /// <summary>
        /// A cart line, with its "Eliminar" action.
        /// </summary>
        class CartTemplateLoader
        {
            public SellPageDefault root;

            public object LoadDataTemplate()
            {
                // The page builds the whole cart cell, and it is returned unchanged.
                return root.LoadItemTemplate();
            }
        }

        /// <summary>
        /// An article of the chosen category: stock, description and price.
        /// </summary>
        class ArticlesTemplateLoader
        {
            public SellPageDefault root;

            public object LoadDataTemplate()
            {
                var units = new Label { FontSize = 16, TextColor = Color.Black, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.NoWrap };
                // The page's ArticleUnitsConvert resource formats the units, and the label itself
                // goes along as the converter parameter.
                units.SetBinding(Label.TextProperty, new Binding("Units", converter: (IValueConverter)root.BuscarRecurso("ArticleUnitsConvert"), converterParameter: units));

                var description = new Label { Margin = new Thickness(10, 0, 0, 0), FontSize = 16, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center };
                description.SetBinding(Label.TextProperty, "Description");

                var price = new Label { FontSize = 14, TextColor = Color.White };
                // The "C" format shows the price as currency in the current culture, e.g. 12.5
                // becomes "$12.50" under en-US.
                price.SetBinding(Label.TextProperty, "Price", stringFormat: "{0:C}");

                var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0, VerticalOptions = LayoutOptions.Center };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // The units fill the 60-wide first column across both rows (columns 0–1, rows
                // 0–2). The description sits in row 0 and the price badge in row 1 of the second
                // column.
                grid.Children.Add(units, 0, 1, 0, 2);
                grid.Children.Add(description, 1, 0);
                grid.Children.Add(new StackLayout
                {
                    Margin = new Thickness(2),
                    HorizontalOptions = LayoutOptions.Start,
                    HeightRequest = 20,
                    Children = { new Frame { HasShadow = false, BackgroundColor = Color.FromHex("#2679FB"), CornerRadius = 5, Padding = new Thickness(10, 2, 10, 2), Content = price } }
                }, 1, 1);

                // The frame clips its content to the rounded corners.
                return new ViewCell
                {
                    View = new Frame { IsClippedToBounds = true, HasShadow = false, Margin = new Thickness(10, 2, 10, 2), Padding = new Thickness(0, 5, 0, 5), BackgroundColor = Color.White, HeightRequest = 55, CornerRadius = 5, Content = grid }
                };
            }
        }
    }
}
