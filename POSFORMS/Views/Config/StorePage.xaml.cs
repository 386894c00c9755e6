/*
 * Store screen for buying or restoring the full-access purchase. The constructor sets up the
 * platform purchase manager and subscribes to its Return event, so each reported outcome re-runs
 * the full-access check. The buy and restore handlers show a loading dialog and pass the request
 * to that manager. The Android buy handler opens a web page instead.
 */
using Acr.UserDialogs;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Config
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StorePage : ContentPage
    {
        POS_FORMS.API.Service service;
        public StorePage()
        {
            InitializeComponent();
            service = new API.Service();
            // Init runs before the Return handler is attached and before any Buy or Restore call
            // from the buttons.
            DependencyService.Get<Interface.IPurshaseManager>().Init();
            DependencyService.Get<Interface.IPurshaseManager>().Return += onReturn;
            // Checked at construction so an already-unlocked app shows both buttons as purchased.
            isFullAccess();
        }

        protected override void OnAppearing()
        {
            // Android shows only the Android grid, while iOS leaves both grids visible.
            if (Globals.Platform == PLATFORM.ANDROID)
            {
                gridiOS.IsVisible = false;
                gridDroid.IsVisible = true;
            }
            else if (Globals.Platform == PLATFORM.IOS)
            {
                gridiOS.IsVisible = true;
                gridDroid.IsVisible = true;
            }
            base.OnAppearing();
        }


        private void onReturn(object sender, object e)
        {
            isFullAccess();
        }

        /// <summary>
        /// This only disables and relabels the buttons; when FullAccess is false they are left
        /// unchanged.
        /// </summary>
        private void isFullAccess()
        {

            if (Globals.FullAccess)
            {
                BtnBuyIOS.IsEnabled = false;
                BtnBuyIOS.Text = "Adquirido";
                BtnBuyIOS.TextColor = Color.White;
                BtnBuyDroid.IsEnabled = false;
                BtnBuyDroid.Text = "Adquirido";
                BtnBuyDroid.TextColor = Color.White;

            }
        }

        private async void onBuy(object sender, EventArgs e)
        {
            Globals.Dialog.ShowLoading("Verificando compra...");
            // The outcome comes back through the Return event rather than from this call.
            DependencyService.Get<Interface.IPurshaseManager>().Buy();
        }

        private async void onRestore(object sender, EventArgs e)
        {
            Globals.Dialog.ShowLoading("Restaurando compra...");
            DependencyService.Get<Interface.IPurshaseManager>().Restore();
        }

        private async void onBuyDroid(object sender, EventArgs e)
        {
            Globals.Dialog.ShowLoading("Redirigiendo...");
            await Launcher.OpenAsync("https://shop.example/pos-pro");
            // The loading dialog is hidden once the launcher call completes.
            Globals.Dialog.HideLoading();
        }

    }
}
