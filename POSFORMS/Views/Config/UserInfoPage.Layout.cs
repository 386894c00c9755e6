/*
 * Builds the user-detail page in code. InitializeComponent registers per-platform fonts and a
 * color converter, then fills a form with rows from CreateFieldRow, CreateFieldLabel and
 * CreateFieldEntry, plus an action row from CreateActionButton. Name, User, Access, Code, Email,
 * DeviceID and Remote bind to same-named properties on the binding context. The password boxes
 * have no binding and are kept as fields, like PickerLevel, PreviousPasswordRow and BtnAction, so
 * other members of this partial class can reach their text and visibility.
 */
using Acr.UserDialogs;
using FFImageLoading.Svg.Forms;
using POS_FORMS.Models;
using POS_FORMS.Services;
using Rg.Plugins.Popup.Services;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Config
{
    public partial class UserInfoPage : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// These fields are assigned in InitializeComponent rather than generated from markup; they
        /// stay null until it runs.
        /// </summary>
        private Picker PickerLevel;
        private Grid PreviousPasswordRow;
        /// <summary>
        /// No password entry is bound, so their text reaches the model only through code that reads
        /// these fields.
        /// </summary>
        private Entry TxtPreviousPassword;
        private Entry TxtNewPassword;
        private Entry TxtRepeatPassword;
        private Button BtnAction;

        /// <summary>
        /// Builds the page in code: a 12-row grid where rows 0-10 size to content and row 11 takes
        /// the remaining height, wrapped in a ScrollView.
        /// </summary>
        private void InitializeComponent()
        {
            var heavyFont = CreateFont("SFProDisplay-Heavy");
            var boldFont = CreateFont("SFProDisplay-Bold");
            var mediumFont = CreateFont("SFProDisplay-Medium");
            var regularFont = CreateFont("SFProDisplay-Regular");
            var semiboldFont = CreateFont("SFProDisplay-Semibold");
            var ultralightFont = CreateFont("SFProDisplay-Ultralight");

            var fonts = new ResourceDictionary
            {
                { "BoldFont", boldFont },
                { "MediumFont", mediumFont },
                { "RegularFont", regularFont },
                { "SemiboldFont", semiboldFont },
                { "UltralightFont", ultralightFont },
                { "ColorHexConvert", new POS_FORMS.Dictionary.ColorHexConvert() }
            };
            Resources.Add("HeavyFont", heavyFont);
            Resources.Add(fonts);

            string heavy = heavyFont;
            string regular = regularFont;
            string semibold = semiboldFont;

            var form = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            for (int i = 0; i < 11; i++)
            {
                form.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            form.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Header
            var header = new Grid { Margin = new Thickness(5) };
            Grid.SetRow(header, 0);
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var icon = new SvgCachedImage
            {
                Margin = new Thickness(0),
                HeightRequest = 42,
                WidthRequest = 42,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("images/svg/svg_id_negocio.svg")
            };
            Grid.SetColumn(icon, 0);
            header.Children.Add(icon);

            var title = new Label
            {
                Text = "Datos de Usuario",
                TextColor = Color.Black,
                FontSize = 20,
                FontFamily = heavy,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(title, 1);
            header.Children.Add(title);
            form.Children.Add(header);

            var defaultMargin = new Thickness(10, 5, 10, 5);

            // Name
            var nameRow = CreateFieldRow(1, defaultMargin);
            nameRow.Children.Add(CreateFieldLabel("Nombre", regular));
            var nameEntry = CreateFieldEntry(regular);
            nameEntry.SetBinding(Entry.TextProperty, "Name");
            nameRow.Children.Add(nameEntry);
            form.Children.Add(nameRow);

            // User
            var userRow = CreateFieldRow(2, defaultMargin);
            userRow.Children.Add(CreateFieldLabel("Usuario", regular));
            var userEntry = CreateFieldEntry(regular);
            userEntry.SetBinding(Entry.TextProperty, "User");
            userRow.Children.Add(userEntry);
            form.Children.Add(userRow);

            // Access level
            var accessRow = CreateFieldRow(3, defaultMargin);
            accessRow.Children.Add(CreateFieldLabel("Acceso", regular));
            PickerLevel = new Picker
            {
                StyleId = "PickerLevel",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(PickerLevel, 0);
            Grid.SetColumn(PickerLevel, 1);
            PickerLevel.SetBinding(Picker.SelectedIndexProperty, "Access");
            PickerLevel.Items.Add("Ventas");
            PickerLevel.Items.Add("Usuario");
            PickerLevel.Items.Add("Supervisor");
            PickerLevel.Items.Add("Administrador");
            accessRow.Children.Add(PickerLevel);
            form.Children.Add(accessRow);

            // Previous password
            PreviousPasswordRow = CreateFieldRow(4, defaultMargin);
            PreviousPasswordRow.StyleId = "PreviousPasswordRow";
            PreviousPasswordRow.Children.Add(CreateFieldLabel("Contraseña anterior", regular));
            TxtPreviousPassword = CreateFieldEntry(regular);
            TxtPreviousPassword.StyleId = "TxtPreviousPassword";
            TxtPreviousPassword.IsPassword = true;
            TxtPreviousPassword.Text = "";
            PreviousPasswordRow.Children.Add(TxtPreviousPassword);
            form.Children.Add(PreviousPasswordRow);

            // New password
            var newPasswordRow = CreateFieldRow(5, new Thickness(10, 15, 10, 5));
            newPasswordRow.Children.Add(CreateFieldLabel("Nueva contraseña", regular));
            TxtNewPassword = CreateFieldEntry(regular);
            TxtNewPassword.StyleId = "TxtNewPassword";
            TxtNewPassword.IsPassword = true;
            newPasswordRow.Children.Add(TxtNewPassword);
            form.Children.Add(newPasswordRow);

            // Repeat password
            var repeatPasswordRow = CreateFieldRow(6, defaultMargin);
            repeatPasswordRow.Children.Add(CreateFieldLabel("Repetir contraseña", regular));
            TxtRepeatPassword = CreateFieldEntry(regular);
            TxtRepeatPassword.StyleId = "TxtRepeatPassword";
            TxtRepeatPassword.IsPassword = true;
            repeatPasswordRow.Children.Add(TxtRepeatPassword);
            form.Children.Add(repeatPasswordRow);

            // Code
            var codeRow = CreateFieldRow(7, defaultMargin);
            codeRow.Children.Add(CreateFieldLabel("Código", semibold));
            var codeEntry = CreateFieldEntry(regular);
            codeEntry.SetBinding(Entry.TextProperty, "Code");
            codeEntry.TextChanged += onCodeChange;
            codeEntry.Keyboard = Keyboard.Numeric;
            codeRow.Children.Add(codeEntry);
            form.Children.Add(codeRow);

            // Email
            var emailRow = CreateFieldRow(8, defaultMargin);
            emailRow.Children.Add(CreateFieldLabel("Correo", regular));
            var emailEntry = CreateFieldEntry(regular);
            emailEntry.SetBinding(Entry.TextProperty, "Email");
            emailRow.Children.Add(emailEntry);
            form.Children.Add(emailRow);

            // Device ID
            var deviceRow = CreateFieldRow(9, defaultMargin);
            deviceRow.Children.Add(CreateFieldLabel("ID del dispositivo", regular));
            var deviceEntry = CreateFieldEntry(regular);
            deviceEntry.SetBinding(Entry.TextProperty, "DeviceID");
            deviceRow.Children.Add(deviceEntry);
            form.Children.Add(deviceRow);

            // Remote point
            var remoteRow = new Grid { Margin = defaultMargin };
            Grid.SetRow(remoteRow, 10);
            Grid.SetColumn(remoteRow, 0);
            remoteRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            remoteRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            remoteRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            remoteRow.Children.Add(CreateFieldLabel("Punto Remoto", semibold));

            var remoteSwitch = new Switch
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(remoteSwitch, 0);
            Grid.SetColumn(remoteSwitch, 1);
            remoteSwitch.SetBinding(Switch.IsToggledProperty, "Remote");
            remoteRow.Children.Add(remoteSwitch);

            var removeButton = new Button
            {
                CornerRadius = 8,
                Text = "Eliminar",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = regular,
                FontSize = 16
            };
            Grid.SetRow(removeButton, 0);
            Grid.SetColumn(removeButton, 2);
            remoteRow.Children.Add(removeButton);
            form.Children.Add(remoteRow);

            // Actions
            var actionRow = new Grid { Margin = defaultMargin };
            Grid.SetRow(actionRow, 11);
            Grid.SetColumn(actionRow, 0);
            actionRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            actionRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            var deleteButton = CreateActionButton("Borrar Usuario", semibold, Color.FromRgb(250, 58, 57));
            deleteButton.Clicked += onDelete;
            Grid.SetColumn(deleteButton, 0);
            actionRow.Children.Add(deleteButton);

            BtnAction = CreateActionButton("Actualizar", semibold, Color.FromRgb(38, 121, 251));
            BtnAction.StyleId = "BtnAction";
            BtnAction.Clicked += onAction;
            Grid.SetColumn(BtnAction, 1);
            actionRow.Children.Add(BtnAction);
            form.Children.Add(actionRow);

            var scroll = new ScrollView { Content = form };
            var root = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            root.Children.Add(scroll);
            Content = root;
        }

        /// <summary>
        /// Turns one base name into three platform strings. For example, SFProDisplay-Bold yields
        /// SFProDisplay-Bold.ttf on Android, /Assets/SFProDisplay-Bold.ttf#SF Pro Display on UWP,
        /// and SFProDisplay-Bold on iOS.
        /// </summary>
        private static OnPlatform<string> CreateFont(string name)
        {
            // Each platform needs a different font reference: Android the file name, UWP an asset
            // path plus the family after '#', iOS the bare name.
            var font = new OnPlatform<string>();
            font.Platforms.Add(new On { Platform = new[] { "Android" }, Value = name + ".ttf" });
            font.Platforms.Add(new On { Platform = new[] { "UWP" }, Value = "/Assets/" + name + ".ttf#SF Pro Display" });
            font.Platforms.Add(new On { Platform = new[] { "iOS" }, Value = name });
            return font;
        }

        /// <summary>
        /// Every field row shares a fixed 150-unit label column so labels align across rows;
        /// children go in row 0 of the returned grid.
        /// </summary>
        private static Grid CreateFieldRow(int row, Thickness margin)
        {
            // The row argument sets the grid's place in the outer form; InitializeComponent uses
            // rows 1 through 9 for these field rows.
            var grid = new Grid { Margin = margin };
            Grid.SetRow(grid, row);
            Grid.SetColumn(grid, 0);
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            return grid;
        }

        /// <summary>
        /// The label is end-aligned in column 0, so its text sits against the input column. A long
        /// caption such as Contraseña anterior must fit within the 150-unit column.
        /// </summary>
        private static Label CreateFieldLabel(string text, string fontFamily)
        {
            var label = new Label
            {
                Text = text,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                FontFamily = fontFamily
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 0);
            return label;
        }

        /// <summary>
        /// Placed at row 0, column 1 of a field row; the caller adds the binding, IsPassword,
        /// Keyboard or handlers afterwards.
        /// </summary>
        private static Entry CreateFieldEntry(string fontFamily)
        {
            var entry = new Entry
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontFamily = fontFamily
            };
            Grid.SetRow(entry, 0);
            Grid.SetColumn(entry, 1);
            return entry;
        }

        /// <summary>
        /// Only the row is set here; callers must set the column themselves, or the button stays in
        /// column 0.
        /// </summary>
        private static Button CreateActionButton(string text, string fontFamily, Color background)
        {
            // HeightRequest 42 and the symmetric 10-unit margins give both action buttons the same
            // size in their equal star columns.
            var button = new Button
            {
                CornerRadius = 5,
                Text = text,
                HeightRequest = 42,
                Margin = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontFamily = fontFamily,
                FontSize = 16,
                BackgroundColor = background,
                TextColor = Color.White
            };
            Grid.SetRow(button, 0);
            return button;
        }
    }
}
