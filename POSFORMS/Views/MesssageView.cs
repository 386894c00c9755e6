using System;
using Xamarin.Forms;

namespace POS_FORMS.Views
{
    /// <summary>
    /// Banner across the top of the sale screen; the last one built shows the messages for a
    /// few seconds.
    /// </summary>
    public class MesssageView : ContentView
    {
        public static MesssageView window { get; private set; }

        readonly Label message;

        public MesssageView()
        {
            window = this;
            IsVisible = false;
            message = new Label { TextColor = Color.White, FontSize = 16, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(10) };
            Content = message;
        }

        public string Message => message.Text;

        public void MessageShow(string text, Color color)
        {
            Console.WriteLine("[mensaje] " + text);
            message.Text = text;
            BackgroundColor = color;
            IsVisible = true;
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                IsVisible = false;
                return false;
            });
        }
    }
}
