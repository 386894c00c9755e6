/*
 * Builds the sell screen in code: it registers per-platform fonts and converters as resources,
 * then lays out a header, a cart list beside a catalog list, and a footer with customer actions,
 * total and a charge button, wiring taps to handlers and bound commands.
 */
using Plugin.Settings;

using POS_FORMS.Dictionary;
using POS_FORMS.Models;
using POS_FORMS.Services;

using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Default
{
    public partial class SellPageDefault : ContentView, INotifyPropertyChanged
    {
        /// <summary>
        /// Categorias and ItemsContent share catalog row 1; ItemsContent starts hidden, so the
        /// category list shows first.
        /// </summary>
        private void InitializeComponent()
        {
            var boldFont = new OnPlatform<string>();
            boldFont.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "SFProDisplay-Bold.ttf" });
            boldFont.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "/Assets/SFProDisplay-Bold.ttf#SF Pro Display" });
            boldFont.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "SFProDisplay-Bold" });

            var mediumFont = new OnPlatform<string>();
            mediumFont.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "SFProDisplay-Medium.ttf" });
            mediumFont.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "/Assets/SFProDisplay-Medium.ttf#SF Pro Display" });
            mediumFont.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "SFProDisplay-Medium" });

            var regularFont = new OnPlatform<string>();
            regularFont.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "SFProDisplay-Regular.ttf" });
            regularFont.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "/Assets/SFProDisplay-Regular.ttf#SF Pro Display" });
            regularFont.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "SFProDisplay-Regular" });

            var semiboldFont = new OnPlatform<string>();
            semiboldFont.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "SFProDisplay-Semibold.ttf" });
            semiboldFont.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "/Assets/SFProDisplay-Semibold.ttf#SF Pro Display" });
            semiboldFont.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "SFProDisplay-Semibold" });

            var lightFont = new OnPlatform<string>();
            lightFont.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "SFProDisplay-Light.ttf" });
            lightFont.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "/Assets/SFProDisplay-Light.ttf#SF Pro Display" });
            lightFont.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "SFProDisplay-Light" });

            var ultralightFont = new OnPlatform<string>();
            ultralightFont.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "SFProDisplay-Ultralight.ttf" });
            ultralightFont.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "/Assets/SFProDisplay-Ultralight.ttf#SF Pro Display" });
            ultralightFont.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "SFProDisplay-Ultralight" });

            var resourceDictionary = new ResourceDictionary();
            resourceDictionary.Add("BoldFont", boldFont);
            resourceDictionary.Add("MediumFont", mediumFont);
            resourceDictionary.Add("RegularFont", regularFont);
            resourceDictionary.Add("SemiboldFont", semiboldFont);
            resourceDictionary.Add("LightFont", lightFont);
            resourceDictionary.Add("UltralightFont", ultralightFont);
            resourceDictionary.Add("ColorHexConvert", new ColorHexConvert());
            resourceDictionary.Add("ArticleUnitsConvert", new ArticleUnitsConvert());
            resourceDictionary.Add("ItemPriceConvert", new ItemPriceConvert());
            Resources = resourceDictionary;

            var rootGrid = new Grid
            {
                BackgroundColor = new Color(0.9490196108818054, 0.9490196108818054, 0.9490196108818054, 1),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            rootGrid.Children.Add(new MesssageView());

            var headerGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Colors.Main,
                HeightRequest = 30
            };
            Grid.SetRow(headerGrid, 1);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var lbl_user = new Label
            {
                Text = "Empleado:",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                FontFamily = semiboldFont,
                TextColor = Color.White
            };
            Grid.SetColumn(lbl_user, 0);
            headerGrid.Children.Add(lbl_user);

            var lbl_name = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontFamily = regularFont,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };
            Grid.SetColumn(lbl_name, 1);
            lbl_name.SetBinding(Label.TextProperty, "Employed");
            headerGrid.Children.Add(lbl_name);

            var lbl_note = new Label
            {
                Margin = new Thickness(0, 0, 10, 0),
                FontFamily = mediumFont,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                TextColor = Color.White
            };
            Grid.SetColumn(lbl_note, 1);
            lbl_note.SetBinding(Label.TextProperty, "CurrentNote");
            headerGrid.Children.Add(lbl_note);
            rootGrid.Children.Add(headerGrid);

            var contentGrid = new Grid
            {
                Margin = new Thickness(0, 1, 0, 1),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetRow(contentGrid, 2);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            var catalogGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetRow(catalogGrid, 0);
            Grid.SetColumn(catalogGrid, 1);
            catalogGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(32) });
            catalogGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var categoriesHeader = new Grid
            {
                BackgroundColor = Colors.Main
            };
            Grid.SetRow(categoriesHeader, 0);
            var categoriesTitle = new Label
            {
                Text = "Categorías",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = semiboldFont,
                TextColor = Color.White
            };
            Grid.SetColumn(categoriesTitle, 0);
            categoriesHeader.Children.Add(categoriesTitle);
            catalogGrid.Children.Add(categoriesHeader);

            Categorias = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = new Color(0.9490196108818054, 0.9490196108818054, 0.9490196108818054, 1),
                IsGroupingEnabled = false,
                RowHeight = 70,
                IsPullToRefreshEnabled = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                SelectionMode = ListViewSelectionMode.None
            };
            Grid.SetRow(Categorias, 1);
            Categorias.ItemTapped += onCategoryCommand;
            Categorias.ItemTemplate = new DataTemplate(new CategoriesTemplateLoader { root = this }.LoadDataTemplate);
            catalogGrid.Children.Add(Categorias);

            ItemsContent = new Grid
            {
                IsVisible = false,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Grid.SetRow(ItemsContent, 1);
            ItemsContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ItemsContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var button = new Button
            {
                Margin = new Thickness(10, 2, 10, 0),
                CornerRadius = 5,
                Text = "Regresar",
                HeightRequest = 42,
                FontSize = 16,
                FontFamily = semiboldFont,
                TextColor = Color.White,
                BackgroundColor = Colors.Red,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(button, 0);
            button.Clicked += onItemBack;
            ItemsContent.Children.Add(button);

            Articulos = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Colors.Gray,
                IsGroupingEnabled = false,
                RowHeight = 70,
                IsPullToRefreshEnabled = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                SelectionMode = ListViewSelectionMode.None
            };
            Grid.SetRow(Articulos, 1);
            Articulos.ItemTapped += onItemCommand;
            Articulos.ItemTemplate = new DataTemplate(new ArticlesTemplateLoader { root = this }.LoadDataTemplate);
            ItemsContent.Children.Add(Articulos);
            catalogGrid.Children.Add(ItemsContent);
            contentGrid.Children.Add(catalogGrid);

            var cartGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetRow(cartGrid, 0);
            Grid.SetColumn(cartGrid, 0);
            cartGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(32) });
            cartGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var articlesHeader = new Grid
            {
                BackgroundColor = Colors.Main
            };
            Grid.SetRow(articlesHeader, 0);
            var articlesTitle = new Label
            {
                Text = "Artículos",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = semiboldFont,
                TextColor = Color.White
            };
            articlesHeader.Children.Add(articlesTitle);
            cartGrid.Children.Add(articlesHeader);

            Carrito = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = new Color(0.9490196108818054, 0.9490196108818054, 0.9490196108818054, 1),
                IsGroupingEnabled = false,
                RowHeight = 70,
                IsPullToRefreshEnabled = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                SelectionMode = ListViewSelectionMode.None
            };
            Grid.SetRow(Carrito, 1);
            Carrito.ItemTapped += onCarritoCommand;
            Carrito.ItemTemplate = new DataTemplate(new CartTemplateLoader { root = this }.LoadDataTemplate);
            cartGrid.Children.Add(Carrito);
            contentGrid.Children.Add(cartGrid);
            rootGrid.Children.Add(contentGrid);

            var footerGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Grid.SetRow(footerGrid, 3);
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

            var summaryGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetRow(summaryGrid, 0);
            Grid.SetColumn(summaryGrid, 0);
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var actionsGrid = new Grid
            {
                Margin = new Thickness(2, 0, 0, 2),
                Padding = new Thickness(5),
                BackgroundColor = Color.White
            };
            Grid.SetRow(actionsGrid, 0);
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });

            var userAddImage = new Image
            {
                Source = ImageSource.FromFile("images/icons/user_add.png"),
                Aspect = Aspect.AspectFit,
                HeightRequest = 32,
                WidthRequest = 32,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(userAddImage, 0);
            var userAddTap = new TapGestureRecognizer();
            userAddTap.SetBinding(TapGestureRecognizer.CommandProperty, "UserAddCommand");
            userAddImage.GestureRecognizers.Add(userAddTap);
            actionsGrid.Children.Add(userAddImage);

            var userSearchImage = new Image
            {
                Source = ImageSource.FromFile("images/icons/user_search.png"),
                Aspect = Aspect.AspectFit,
                HeightRequest = 32,
                WidthRequest = 32,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(userSearchImage, 1);
            var userSearchTap = new TapGestureRecognizer();
            userSearchTap.SetBinding(TapGestureRecognizer.CommandProperty, "UserSearchCommand");
            userSearchImage.GestureRecognizers.Add(userSearchTap);
            actionsGrid.Children.Add(userSearchImage);

            var userDeleteImage = new Image
            {
                Source = ImageSource.FromFile("images/icons/user_del.png"),
                Aspect = Aspect.AspectFit,
                HeightRequest = 32,
                WidthRequest = 32,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(userDeleteImage, 2);
            var userDeleteTap = new TapGestureRecognizer();
            userDeleteTap.SetBinding(TapGestureRecognizer.CommandProperty, "UserDeleteCommand");
            userDeleteImage.GestureRecognizers.Add(userDeleteTap);
            actionsGrid.Children.Add(userDeleteImage);

            var noteImage = new Image
            {
                Source = ImageSource.FromFile("images/icons/nota.png"),
                Aspect = Aspect.AspectFit,
                HeightRequest = 32,
                WidthRequest = 32,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(noteImage, 3);
            var noteTap = new TapGestureRecognizer();
            noteTap.SetBinding(TapGestureRecognizer.CommandProperty, "NoteCommand");
            noteImage.GestureRecognizers.Add(noteTap);
            actionsGrid.Children.Add(noteImage);
            summaryGrid.Children.Add(actionsGrid);

            var totalGrid = new Grid
            {
                Margin = new Thickness(2, 0, 0, 2),
                BackgroundColor = Color.White,
                HeightRequest = 32
            };
            Grid.SetRow(totalGrid, 1);
            totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            var lbl_curtotal = new Label
            {
                Margin = new Thickness(10, 0, 10, 0),
                Text = "Total",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = boldFont
            };
            Grid.SetColumn(lbl_curtotal, 0);
            totalGrid.Children.Add(lbl_curtotal);

            var totalValue = new Label
            {
                Margin = new Thickness(0, 0, 10, 0),
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                FontFamily = boldFont,
                FontSize = 18
            };
            Grid.SetColumn(totalValue, 1);
            totalValue.SetBinding(Label.TextProperty, new Binding("CurrentTotal", stringFormat: "{0:C}"));
            totalGrid.Children.Add(totalValue);
            summaryGrid.Children.Add(totalGrid);

            var customerGrid = new Grid
            {
                Margin = new Thickness(2, 0, 0, 0),
                BackgroundColor = Color.White,
                HeightRequest = 32
            };
            Grid.SetRow(customerGrid, 2);
            customerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            customerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            var lbl_customer = new Label
            {
                Margin = new Thickness(10, 0, 10, 0),
                Text = "Cliente",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = boldFont
            };
            Grid.SetColumn(lbl_customer, 0);
            customerGrid.Children.Add(lbl_customer);

            var lbl_customer_name = new Label
            {
                Margin = new Thickness(0, 0, 10, 0),
                TextColor = Color.Black,
                FontFamily = regularFont,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(lbl_customer_name, 1);
            lbl_customer_name.SetBinding(Label.TextProperty, "Client.Name");
            customerGrid.Children.Add(lbl_customer_name);
            summaryGrid.Children.Add(customerGrid);
            footerGrid.Children.Add(summaryGrid);

            var bt_process = new Button
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                CornerRadius = 0,
                Text = "Cobrar",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Colors.Blue,
                FontFamily = boldFont,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(bt_process, 0);
            Grid.SetColumn(bt_process, 1);
            bt_process.Clicked += onSell;
            footerGrid.Children.Add(bt_process);
            rootGrid.Children.Add(footerGrid);

            Content = rootGrid;
        }
    }
}
