/*
 * Builds, in code, the cell template for a category list. Each cell is a 64-by-64 rounded frame.
 * Its background comes from the item's "Color" value through a converter, and it holds a centered
 * white bold label bound to "Name". Resources are looked up in the view first, then in the
 * application.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Default
{
    public partial class SellPageDefault : ContentView,INotifyPropertyChanged
    {
        public static List<Inventario> Items = new List<Inventario>();
        /// <summary>
        /// Both collections are static, so every SellPageDefault instance shares them. Being
        /// observable, SellItems notifies bound views when items are added or removed.
        /// </summary>
        public static ObservableCollection<Inventario> SellItems = new ObservableCollection<Inventario>();

        private DataTemplate CrearPlantillaCategoria()
        {
            // The factory runs for each cell created, so no two cells share controls.
            return new DataTemplate(() =>
            {
                var nombre = new Label
                {
                    TextColor = Color.White,
                    FontFamily = (string)BuscarRecurso("BoldFont"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16
                };
                nombre.SetBinding(Label.TextProperty, "Name");

                var contenido = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    VerticalOptions = LayoutOptions.Center
                };
                contenido.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contenido.Children.Add(nombre);

                var marco = new Frame
                {
                    HasShadow = false,
                    IsClippedToBounds = true,
                    Margin = new Thickness(2),
                    Padding = new Thickness(0),
                    HeightRequest = 64,
                    WidthRequest = 64,
                    CornerRadius = 8,
                    Content = contenido
                };
                // If "ColorHexConvert" is not found, the cast gives null and the binding applies
                // Color without conversion.
                marco.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Color", converter: (IValueConverter)BuscarRecurso("ColorHexConvert")));

                return new ViewCell { View = marco };
            });
        }

        private object BuscarRecurso(string clave)
        {
            // A key in the view's resources overrides an app-wide key with the same name. A
            // missing key returns null, which both callers' casts accept.
            if (Resources != null && Resources.TryGetValue(clave, out var valor))
                return valor;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(clave, out valor))
                return valor;
            return null;
        }
    }
}
