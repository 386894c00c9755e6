/*
 * Builds the payment page in code, from top to bottom: a total bar, two payment-method tiles for
 * cash and card, a list whose rows come from CreatePayTemplate, and a keypad with a display, digit
 * keys and three colored action tiles. Small factories create the fonts, tiles, keys, key rows and
 * action tiles, and InitializeComponent stacks them in a four-row grid whose third row takes the
 * remaining height. Taps on the method tiles and the keys go to instance event handlers. The
 * action tiles bind their commands by name, so they respond only once a BindingContext exposing
 * those commands is set.
 */
using Acr.UserDialogs;
using FFImageLoading.Svg.Forms;
using POS_FORMS.Dictionary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views {
    public partial class SelectPayPage : ContentPage, INotifyPropertyChanged {

        /// <summary>
        /// Uses RecycleElement, so rows are reused as the list scrolls, and the template's cells
        /// must take all their data from bindings.
        /// </summary>
        ListView Data;
        /// <summary>
        /// Set by createPayFrame inside InitializeComponent and held as fields, so code outside the
        /// builder can reach the cash and card tiles.
        /// </summary>
        Frame barEfectivo, barTarjeta;
        /// <summary>
        /// The text labels of those tiles, returned through createPayFrame's out parameter.
        /// </summary>
        Label labelEfectivo, labelTarjeta;

        #region Methods

        /// <summary>
        /// Builds the whole page in code. The bindings below ("CurrentTotal", "Numbers" and the
        /// command names) are only paths, so they resolve against whatever BindingContext the page
        /// gets later. A misspelt path shows nothing and throws no exception.
        /// </summary>
        private void
            InitializeComponent() {
            #region Variables

            ResourceDictionary
                resources;
            ToolbarItem
                toolbarAdd;
            Grid
                mainGrid,
                totalGrid,
                payGrid,
                listGrid,
                displayGrid,
                zeroRow,
                actionsGrid,
                keypadGrid;
            Label
                totalLabel,
                totalValue,
                numbers;
            Button
                zero;
            ScrollView
                keypadScroll;
            String
                semiboldFont,
                boldFont;

            #endregion

            #region Resources

            resources = new ResourceDictionary {
                { "BoldFont", createFont("SFProDisplay-Bold") },
                { "MediumFont", createFont("SFProDisplay-Medium") },
                { "RegularFont", createFont("SFProDisplay-Regular") },
                { "SemiboldFont", createFont("SFProDisplay-Semibold") },
                { "LightFont", createFont("SFProDisplay-Light") },
                { "UltralightFont", createFont("SFProDisplay-Ultralight") },
                { "PayToStringConvert", new PayToStringConvert() }
            };
            Resources = resources;

            semiboldFont = (OnPlatform<String>)resources["SemiboldFont"];
            boldFont = (OnPlatform<String>)resources["BoldFont"];

            #endregion

            #region Toolbar

            toolbarAdd = new ToolbarItem {
                Icon = "images/toolbar/toolbar_add.png",
                Priority = 0,
                Order = ToolbarItemOrder.Primary
            };
            toolbarAdd.Clicked += onAddTax;
            ToolbarItems.Add(toolbarAdd);

            #endregion

            #region Total

            totalGrid = new Grid {
                BackgroundColor = Color.FromHex("#D8DBE0"),
                HeightRequest = 40,
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(80) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            totalLabel = new Label {
                Text = "Total",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 18,
                TextColor = Color.Gray,
                FontFamily = semiboldFont
            };

            totalValue = new Label {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 32,
                TextColor = Color.Black,
                FontFamily = boldFont
            };
            totalValue.SetBinding(Label.TextProperty, "CurrentTotal", stringFormat: "{0:C}");

            totalGrid.Children.Add(totalLabel, 0, 0);
            totalGrid.Children.Add(totalValue, 1, 0);

            #endregion

            #region Pay Methods

            payGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            barEfectivo = createPayFrame("images/svg/svg_cash_btn.svg", "Efectivo", semiboldFont, onEfectivo, out labelEfectivo);
            barTarjeta = createPayFrame("images/svg/svg_card_btn.svg", "Tarjeta", semiboldFont, onTarjeta, out labelTarjeta);

            payGrid.Children.Add(barEfectivo, 0, 0);
            payGrid.Children.Add(barTarjeta, 1, 0);

            #endregion

            #region List

            listGrid = new Grid {
                Margin = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            Data = new ListView(ListViewCachingStrategy.RecycleElement) {
                IsGroupingEnabled = false,
                BackgroundColor = Color.FromHex("#F2F1F6"),
                RowHeight = 42,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.FromHex("#D0D3D9"),
                SelectionMode = ListViewSelectionMode.None
            };
            Data.ItemTemplate = CreatePayTemplate();

            listGrid.Children.Add(Data);

            #endregion

            #region Keypad

            numbers = new Label {
                Margin = new Thickness(2),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Black,
                FontSize = 42,
                FontFamily = semiboldFont
            };
            numbers.SetBinding(Label.TextProperty, "Numbers");

            displayGrid = new Grid {
                IsClippedToBounds = true
            };
            displayGrid.Children.Add(new Frame {
                HasShadow = false,
                BackgroundColor = Color.White,
                Margin = new Thickness(5),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = numbers
            });

            zeroRow = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(60) }
                }
            };
            zero = createKeyButton("0", semiboldFont, onNumber);
            zeroRow.Children.Add(zero, 0, 2, 0, 1);
            zeroRow.Children.Add(createKeyButton(".", semiboldFont, onDot), 2, 0);

            actionsGrid = new Grid {
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = new GridLength(120) },
                    new RowDefinition { Height = new GridLength(120) }
                }
            };
            actionsGrid.Children.Add(createActionFrame("#FF3B30", "images/svg/svg_delete_ico.svg", "onDeleteCommand"), 0, 0);
            actionsGrid.Children.Add(createActionFrame("#FFD507", "images/svg/svg_pend_btn.svg", "onPendingCommand"), 0, 1);
            actionsGrid.Children.Add(createActionFrame("#30D058", "images/svg/svg_ok_btn.svg", "onAcceptCommand"), 0, 2);

            keypadGrid = new Grid {
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                }
            };
            keypadGrid.Children.Add(displayGrid, 0, 0);
            keypadGrid.Children.Add(createKeyRow("7", "8", "9", semiboldFont), 0, 1);
            keypadGrid.Children.Add(createKeyRow("4", "5", "6", semiboldFont), 0, 2);
            keypadGrid.Children.Add(createKeyRow("1", "2", "3", semiboldFont), 0, 3);
            keypadGrid.Children.Add(zeroRow, 0, 4);
            keypadGrid.Children.Add(actionsGrid, 1, 2, 0, 5);

            keypadScroll = new ScrollView {
                Content = new Frame {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex("#D8DBE0"),
                    Margin = new Thickness(5, 0, 5, 0),
                    Content = keypadGrid
                }
            };

            #endregion

            #region Page

            mainGrid = new Grid {
                BackgroundColor = Color.FromHex("#F2F1F6"),
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            mainGrid.Children.Add(totalGrid, 0, 0);
            mainGrid.Children.Add(payGrid, 0, 1);
            mainGrid.Children.Add(listGrid, 0, 2);
            mainGrid.Children.Add(keypadScroll, 0, 3);

            Content = mainGrid;

            #endregion
        }

        /// <summary>
        /// Returns the font file or family name that each platform's loader expects. A platform not
        /// listed gets the default value, so the label falls back to the system font.
        /// </summary>
        private static OnPlatform<String> /// Font by platform
            createFont(String name) {
            /*Declare Variables*/
            OnPlatform<String> font = new OnPlatform<String>();
            /*Filling Variables*/
            font.Platforms.Add(new On { Platform = new List<String> { "Android" }, Value = name + ".ttf" });
            // UWP needs the asset path plus a "#family" suffix naming the family inside the file.
            // A bare file name does not resolve there.
            font.Platforms.Add(new On { Platform = new List<String> { "UWP" }, Value = "/Assets/" + name + ".ttf#SF Pro Display" });
            // iOS looks fonts up by family name, so no extension is added.
            font.Platforms.Add(new On { Platform = new List<String> { "iOS" }, Value = name });
            // For the name SFProDisplay-Bold this yields SFProDisplay-Bold.ttf on Android,
            // /Assets/SFProDisplay-Bold.ttf#SF Pro Display on UWP and SFProDisplay-Bold on iOS.
            // InitializeComponent casts the result to String, which picks the running platform's
            // value.
            return font;
        }

        /// <summary>
        /// The label is handed back through out so the caller can keep a reference and restyle the
        /// chosen option later.
        /// </summary>
        private static Frame /// Pay method option
            createPayFrame(String image, String text, String font, EventHandler onTapped, out Label label) {
            /*Declare Variables*/
            Frame frame = new Frame {
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                Margin = new Thickness(5),
                HeightRequest = 60,
                IsClippedToBounds = true,
                HasShadow = false,
                Visual = VisualMarker.Material
            };
            // The tap is attached to the frame, so a tap on the icon or the text also triggers it.
            TapGestureRecognizer tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // Column 0 is a fixed 70 wide for the icon, and the label takes the rest of the tile's
            // width.
            Grid content = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(70) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };
            /*Filling Variables*/
            tap.Tapped += onTapped;
            // A single tap is enough, so onTapped fires once for each tap on the tile.
            frame.GestureRecognizers.Add(tap);

            // The image asks for a height of 64 inside a 60-high frame. IsClippedToBounds on the
            // frame trims the overflow.
            content.Children.Add(new SvgCachedImage {
                Margin = new Thickness(0),
                HeightRequest = 64,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile(image)
            }, 0, 0);

            // The out parameter is assigned before the method returns, as C# requires on every
            // path.
            label = new Label {
                Text = text,
                Margin = new Thickness(5, 0, 0, 5),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                FontSize = 16,
                FontFamily = font
            };
            content.Children.Add(label, 1, 0);

            frame.Content = content;
            return frame;
        }

        /// <summary>
        /// The handler is attached before the button is returned, so a key is never live without
        /// it.
        /// </summary>
        private static Button /// Keypad button
            createKeyButton(String text, String font, EventHandler onClicked) {
            /*Declare Variables*/
            Button button = new Button {
                Visual = VisualMarker.Material,
                Margin = new Thickness(5),
                Text = text,
                CornerRadius = 5,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                FontFamily = font,
                FontSize = 18
            };
            /*Filling Variables*/
            button.Clicked += onClicked;
            return button;
        }

        /// <summary>
        /// Not static, because every key is wired to the instance handler onNumber. The three equal
        /// star columns split the 8-star keypad width evenly.
        /// </summary>
        private Grid /// Keypad row
            createKeyRow(String first, String second, String third, String font) {
            /*Declare Variables*/
            Grid row = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(60) }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                }
            };
            /*Filling Variables*/
            row.Children.Add(createKeyButton(first, font, onNumber), 0, 0);
            row.Children.Add(createKeyButton(second, font, onNumber), 1, 0);
            row.Children.Add(createKeyButton(third, font, onNumber), 2, 0);
            // Each row has one fixed row 60 high, so the three digit rows and the zero row stack
            // to 240 below the display. The action column beside them asks for 60 + 120 + 120 =
            // 300.
            return row;
        }

        /// <summary>
        /// Builds one colored action tile for the keypad's right column, used for delete, pending
        /// and accept. The color is a hex string read by Color.FromHex, and the image is the file
        /// path of an SVG.
        /// </summary>
        private static Frame /// Keypad action
            createActionFrame(String color, String image, String command) {
            /*Declare Variables*/
            Frame frame = new Frame {
                Visual = VisualMarker.Material,
                Margin = new Thickness(5),
                Padding = new Thickness(5),
                IsClippedToBounds = true,
                HasShadow = false,
                BackgroundColor = Color.FromHex(color),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The command is bound by property name on the recognizer, which inherits the frame's
            // BindingContext. The string passed in must match a command property exactly.
            TapGestureRecognizer tap = new TapGestureRecognizer();
            /*Filling Variables*/
            tap.SetBinding(TapGestureRecognizer.CommandProperty, command);
            frame.GestureRecognizers.Add(tap);
            // The icon is the frame's only content, and AspectFit scales it to fit inside the
            // padding of 5 without distortion.
            frame.Content = new SvgCachedImage {
                Source = ImageSource.FromFile(image),
                Aspect = Aspect.AspectFit
            };
            return frame;
        }

        #endregion
    }
}
