/*
 * Builds the client-detail page in code. InitializeComponent first registers fonts and converters
 * in Resources, then assembles a header and a scrolling form of eleven rows. CreateFieldRow pairs
 * each caption with an input, CreateEntry makes the bound text boxes, and both read fonts back
 * through FontResource. Entries bind to paths under client on the page's binding context, and the
 * pickers and buttons are wired to handlers of this partial class.
 */
using FFImageLoading.Svg.Forms;
using POS_FORMS.Dictionary;
using System.Collections.Generic;
using Xamarin.Forms;

namespace POS_FORMS.Views.Client {
    public partial class ClientInfoPage : ContentPage {
        /// <summary>
        /// Neither picker gets an ItemsSource or a binding in InitializeComponent, so their items
        /// and selection come only from code that sets them through these fields.
        /// </summary>
        Picker PickerUsoCFDI, PickerRegimen;
        Button BtnAction;

        /// <summary>
        /// Builds the page in code: fonts and converters go into Resources first, because every
        /// later FontResource and CreateEntry call reads them by key and would throw
        /// KeyNotFoundException if they were missing.
        /// </summary>
        private void InitializeComponent() {
            Resources = new ResourceDictionary();
            Resources.Add("BlackFont", CreatePlatformFont("SFProDisplay-Black.ttf", "/Assets/SFProDisplay-Black.ttf#SF Pro Display", "SFProDisplay-Black"));
            Resources.Add("HeavyFont", CreatePlatformFont("SFProDisplay-Heavy.ttf", "/Assets/SFProDisplay-Heavy.ttf#SF Pro Display", "SFProDisplay-Heavy"));
            Resources.Add("BoldFont", CreatePlatformFont("SFProDisplay-Bold.ttf", "/Assets/SFProDisplay-Bold.ttf#SF Pro Display", "SFProDisplay-Bold"));
            Resources.Add("MediumFont", CreatePlatformFont("SFProDisplay-Medium.ttf", "/Assets/SFProDisplay-Medium.ttf#SF Pro Display", "SFProDisplay-Medium"));
            Resources.Add("RegularFont", CreatePlatformFont("SFProDisplay-Regular.ttf", "/Assets/SFProDisplay-Regular.ttf#SF Pro Display", "SFProDisplay-Regular"));
            Resources.Add("SemiboldFont", CreatePlatformFont("SFProDisplay-Semibold.ttf", "/Assets/SFProDisplay-Semibold.ttf#SF Pro Display", "SFProDisplay-Semibold"));
            Resources.Add("LightFont", CreatePlatformFont("SFProDisplay-Light.ttf", "/Assets/SFProDisplay-Light.ttf#SF Pro Display", "SFProDisplay-Light"));
            Resources.Add("UltralightFont", CreatePlatformFont("SFProDisplay-Ultralight.ttf", "/Assets/SFProDisplay-Ultralight.ttf#SF Pro Display", "SFProDisplay-Ultralight"));
            Resources.Add("NoteStatusConverter", new NoteStatusConverter());
            Resources.Add("NoteStatusColorConverter", new NoteStatusColorConverter());
            Resources.Add("cnvInvert", new StringToNullableIntConverter());

            this.SetBinding(TitleProperty, "client.Name");

            var toolbarItem = new ToolbarItem {
                Priority = 0,
                IconImageSource = "images/toolbar/toolbar_eye.png",
                Order = ToolbarItemOrder.Primary
            };
            toolbarItem.SetBinding(MenuItem.CommandProperty, "onShowNotesCommand");
            ToolbarItems.Add(toolbarItem);

            var root = new Grid();
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var header = new Grid { Margin = new Thickness(5) };
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Grid.SetRow(header, 0);

            var userIcon = new SvgCachedImage {
                Margin = new Thickness(0),
                HeightRequest = 42,
                WidthRequest = 42,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("images/svg/svg_user_ico.svg")
            };
            Grid.SetColumn(userIcon, 0);
            header.Children.Add(userIcon);

            var headerLabel = new Label {
                Text = "Información del cliente",
                TextColor = Color.Black,
                FontSize = 20,
                FontFamily = FontResource("HeavyFont"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(headerLabel, 1);
            header.Children.Add(headerLabel);
            root.Children.Add(header);

            var scroll = new ScrollView();
            Grid.SetRow(scroll, 1);

            var form = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            for (int i = 0; i < 11; i++) {
                form.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            form.Children.Add(CreateFieldRow(0, new Thickness(10, 15, 10, 5), "Cliente", CreateEntry("client.Name", "Nombre", null, false), null));
            form.Children.Add(CreateFieldRow(1, new Thickness(10, 10, 10, 5), "Razón Social", CreateEntry("client.RazonSocial", "Razón Social", null, false), 16));
            form.Children.Add(CreateFieldRow(2, new Thickness(10, 10, 10, 5), "R.F.C.", CreateEntry("client.RFC", "R.F.C", null, false), null));
            form.Children.Add(CreateFieldRow(3, new Thickness(10, 10, 10, 5), "Cliente ID", CreateEntry("client.ClientID", "Cliente ID", Keyboard.Numeric, true), null));
            form.Children.Add(CreateFieldRow(4, new Thickness(10, 10, 10, 5), "Dirección", CreateEntry("client.Direcction", "Dirección", null, false), null));
            form.Children.Add(CreateFieldRow(5, new Thickness(10, 10, 10, 5), "Teléfono", CreateEntry("client.Phone", "Teléfono", Keyboard.Numeric, true), null));
            form.Children.Add(CreateFieldRow(6, new Thickness(10, 10, 10, 5), "Email", CreateEntry("client.Email", "Correo electrónico", Keyboard.Email, false), null));

            PickerUsoCFDI = new Picker {
                ItemDisplayBinding = new Binding("Descripcion"),
                FontFamily = FontResource("RegularFont")
            };
            PickerUsoCFDI.SelectedIndexChanged += onUsoCFDIChanged;
            form.Children.Add(CreateFieldRow(7, new Thickness(10, 10, 10, 5), "Uso CFDI", PickerUsoCFDI, null));

            PickerRegimen = new Picker {
                ItemDisplayBinding = new Binding("Descripcion"),
                FontFamily = FontResource("RegularFont")
            };
            PickerRegimen.SelectedIndexChanged += onRegimenChanged;
            form.Children.Add(CreateFieldRow(8, new Thickness(10, 10, 10, 5), "Régimen", PickerRegimen, null));

            form.Children.Add(CreateFieldRow(9, new Thickness(10, 10, 10, 5), "C.P.", CreateEntry("client.CodeZip", "Código postal", Keyboard.Numeric, true), null));

            var buttons = new Grid {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(5, 15, 5, 0)
            };
            buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            Grid.SetRow(buttons, 10);

            var deleteButton = new Button {
                Margin = new Thickness(10, 0, 5, 5),
                CornerRadius = 5,
                Text = "Eliminar",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#FF3B30"),
                TextColor = Color.White,
                FontFamily = FontResource("SemiboldFont"),
                FontSize = 16
            };
            deleteButton.Clicked += onDelete;
            Grid.SetColumn(deleteButton, 0);
            buttons.Children.Add(deleteButton);

            BtnAction = new Button {
                Margin = new Thickness(5, 0, 10, 5),
                CornerRadius = 5,
                Text = "Actualizar",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#007AFE"),
                TextColor = Color.White,
                FontFamily = FontResource("SemiboldFont"),
                FontSize = 16
            };
            BtnAction.Clicked += onAction;
            Grid.SetColumn(BtnAction, 1);
            buttons.Children.Add(BtnAction);
            form.Children.Add(buttons);

            scroll.Content = form;
            root.Children.Add(scroll);
            Content = root;
        }

        /// <summary>
        /// The three arguments pass through unchanged, so each caller must give the full
        /// per-platform form: a file name, an asset path with #family, or a bare name.
        /// </summary>
        private static OnPlatform<string> CreatePlatformFont(string android, string uwp, string ios) {
            var font = new OnPlatform<string>();
            font.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = android });
            font.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = uwp });
            font.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = ios });
            return font;
        }

        private string FontResource(string key) {
            // The cast returns the OnPlatform value for the running platform through its implicit
            // conversion; a platform with no matching entry yields its default, null.
            return (OnPlatform<string>)Resources[key];
        }

        /// <summary>
        /// A null keyboard leaves the Entry's default keyboard. For example, Teléfono passes
        /// Keyboard.Numeric and true, which gives a two-way binding to client.Phone through the
        /// cnvInvert converter.
        /// </summary>
        private Entry CreateEntry(string path, string placeholder, Keyboard keyboard, bool useNullableIntConverter) {
            var entry = new Entry {
                Placeholder = placeholder,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontFamily = FontResource("RegularFont")
            };
            if (keyboard != null) {
                entry.Keyboard = keyboard;
            }
            // Only numeric fields use the two-way nullable-int converter, so an empty box binds
            // null instead of failing to parse.
            if (useNullableIntConverter) {
                entry.SetBinding(Entry.TextProperty, path, BindingMode.TwoWay, (IValueConverter)Resources["cnvInvert"]);
            } else {
                // Entry.Text binds two-way by default, so edits in plain text fields still flow
                // back to the client object.
                entry.SetBinding(Entry.TextProperty, path);
            }
            return entry;
        }

        /// <summary>
        /// captionFontSize null keeps the label's default size; only Razón Social passes 16.
        /// </summary>
        private Grid CreateFieldRow(int row, Thickness margin, string caption, View input, double? captionFontSize) {
            var grid = new Grid { Margin = margin };
            // The caption column is fixed at 100 units so every input starts at the same x across
            // rows.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // This row index is the grid's position in the outer form, which is why it is set
            // before the form adds the grid.
            Grid.SetRow(grid, row);
            Grid.SetColumn(grid, 0);

            var label = new Label {
                Text = caption,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = FontResource("SemiboldFont")
            };
            if (captionFontSize.HasValue) {
                label.FontSize = captionFontSize.Value;
            }
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 0);
            grid.Children.Add(label);

            // Row 0 and column 1 here are positions inside this small grid, not in the form.
            Grid.SetRow(input, 0);
            Grid.SetColumn(input, 1);
            grid.Children.Add(input);
            return grid;
        }
    }
}
