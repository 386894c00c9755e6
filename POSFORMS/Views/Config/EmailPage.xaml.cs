/*
 * A Xamarin.Forms page that binds the shared Globals.Email object, saves it through
 * ManagerDB.SetEmailConfig and reports the outcome in an alert. The static window property refers
 * to the page only while it is shown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;


namespace POS_FORMS.Views.Config
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailPage : ContentPage
    {
        Email email;
        public static EmailPage window { get; private set; }

        public EmailPage()
        {
            InitializeComponent();
            // Bound edits change the shared Globals.Email instance itself, even if the user never
            // saves.
            email = Globals.Email;
            this.BindingContext = email;
            window = this;
        }

        async void onSave(object sender, EventArgs e) {
            if (ManagerDB.SetEmailConfig(email))
            {
                await DisplayAlert("Guardado", "Se ha guardado la configuracion correctamente", "OK");
            }
            else
            {
                await DisplayAlert("Error", "No se ha podido guardar la configuracion.", "OK");
            }
        }

        async void onInfo(object sender, EventArgs e) {
            // The boolean result of TryOpenAsync is ignored, so a failed launch shows nothing.
            await Launcher.TryOpenAsync("https://support.google.com/accounts/answer/6010255?hl=es-419");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnDisappearing clears window, so this restores it when the page is shown again.
            window = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Callers reading window must handle null whenever the page is hidden.
            window = null;
        }

    }
}
