/*
 * A popup that shows an editable note prefilled with the given text, hands the edited text to a
 * one-shot callback on close, then pops itself from the popup stack.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace POS_FORMS.Popups
{
    public partial class NotePage : PopupPage
    {
        /// <summary>
        /// Holds the shown instance, or null after it disappears.
        /// </summary>
        public static NotePage window { get; private set; }

        public EventHandler<Object> CallBack;
        string Anotacion;

        public NotePage(string anotacion)
        {
            InitializeComponent();

            Anotacion = anotacion;

            TxtAnotacion.Text = Anotacion;

            window = this;
        }

        #region Platform methods

        protected override void OnAppearing()
        {
            base.OnAppearing();

            window = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            window = null;
        }

        #endregion

        #region Control Methods

        async void onClose(System.Object sender, System.EventArgs e)
        {
            Anotacion = TxtAnotacion.Text;

            if (CallBack != null)
            {
                // Sender is null and the edited text is the argument; clearing it afterwards makes
                // a repeated close skip the callback.
                CallBack(null, Anotacion);
                CallBack = null;
            }

            await PopupNavigation.Instance.PopAsync(true);
        }

        #endregion
    }
}
