/*
 * Shows and then hides a waiting overlay. OnParentSet hides it and starts a one-second timer, and
 * each tick either counts while the view is visible, hides it after enough ticks, or stops when it
 * is already hidden.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitPage : ContentView
    {
        static int ticks = 0;

        /// <summary>
        /// Points to the most recently constructed instance.
        /// </summary>
        public static ContentView layout { get; private set; }

        bool ret = true;
        public WaitPage()
        {
            InitializeComponent();

            layout = this;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            ticks = 1;
            layout.IsVisible = false;

            ret = true;

            Device.StartTimer(TimeSpan.FromSeconds(1), onTimer);
        }

        bool onTimer()
        {
            // Starting at 1, four visible ticks raise ticks to 5, so the fifth hides the view and
            // stops the timer.
            if (ticks >= 5 && layout.IsVisible == true)
            {
                ticks = 1;
                layout.IsVisible = false;

                ret = false;

                return false;
            }
            else if (layout.IsVisible == false)
            {
                // Returning false ends this timer.
                ticks = 1;
                ret = false;

                return false;
            }
            else
            {
                layout.IsVisible = true;

                ticks++;
            }

            return ret;
        }
    }
}
