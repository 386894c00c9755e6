/*
 * Shows a popup where the user builds an RGB color with three sliders, then hands it back as a hex
 * string. The page is its own binding context, and every property setter raises a change
 * notification, so bound views follow each change. Each slider handler stores one channel and
 * rebuilds CurrentColor from all three channels. Choosing a color calls the callback once, clears
 * it, and then closes the popup.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorPickerPage : PopupPage, INotifyPropertyChanged
    {
        /// <summary>
        /// The receiver gets a null sender and the hex string as its second argument.
        /// </summary>
        public EventHandler<object> CallBack;

        Color _currentColor;
        public Color CurrentColor
        {
            get
            {
                return _currentColor;
            }
            set
            {
                _currentColor = value;
                OnPropertyChanged();
            }
        }

        int _red;
        public int Red
        {
            get
            {
                return _red;
            }
            set
            {
                _red = value;
                OnPropertyChanged();
            }
        }

        int _green;
        public int Green
        {
            get
            {
                return _green;
            }
            set
            {
                _green = value;
                OnPropertyChanged();
            }
        }

        int _blue;
        public int Blue
        {
            get
            {
                return _blue;
            }
            set
            {
                _blue = value;
                OnPropertyChanged();
            }
        }

        public ColorPickerPage()
        {
            InitializeComponent();

            // The channels are filled before BindingContext is assigned, so the first binding
            // already reads them.
            onColorRandom();

            BindingContext = this;
        }

        public ColorPickerPage(Color color)
        {
            InitializeComponent();

            CurrentColor = color;
            // Color channels run from 0 to 1, so they are scaled to 0–255 and truncated. For
            // example, R = 0.5 gives 127.5, which becomes 127.
            Red = (int)(CurrentColor.R * 255);
            Green = (int)(CurrentColor.G * 255);
            Blue = (int)(CurrentColor.B * 255);

            sRed.Value = Red;
            sGreen.Value = Green;
            sBlue.Value = Blue;

            BindingContext = this;
        }


        private void onColorRandom()
        {
            Random rnd = new Random();
            // Random.Next excludes its upper bound, so each channel here falls in 0–254.
            Red = rnd.Next(0, 255);
            Green = rnd.Next(0, 255);
            Blue = rnd.Next(0, 255);

            // Dividing by 255d gives the 0–1 doubles that Color expects. Integer division would
            // give 0 for every channel below 255.
            CurrentColor = new Color(Red / 255d, Green / 255d, Blue / 255d);
        }

        private void onRedValueChange(object sender, ValueChangedEventArgs e)
        {
            // NewValue is a double, and the cast truncates it. For example, 200.7 becomes 200.
            Red = (int)e.NewValue;
            CurrentColor = new Color(Red / 255d, Green / 255d, Blue / 255d);
        }

        private void onGreenValueChange(object sender, ValueChangedEventArgs e)
        {
            Green = (int)e.NewValue;
            CurrentColor = new Color(Red / 255d, Green / 255d, Blue / 255d);
        }

        private void onBlueValueChange(object sender, ValueChangedEventArgs e)
        {
            Blue = (int)e.NewValue;
            CurrentColor = new Color(Red / 255d, Green / 255d, Blue / 255d);
        }

        async void onColorSelect(object sender, EventArgs e)
        {
            var hex = CurrentColor.ToHexString();

            if (CallBack != null)
            {
                CallBack(null, hex);
                // Clearing the callback means a second tap cannot deliver the color again.
                CallBack = null;
            }

            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
