/*
 * Restores the account licence. Init must run before Restore, because Restore uses the static
 * Service that Init creates. Restore logs in with the stored token and hides the loading dialog.
 * It shows an alert and stops if there is no response or the status is false. Otherwise it removes
 * the licence file and, for premium accounts, builds it again and confirms this to the user.
 */
using POS_FORMS.API;
using POS_FORMS.Interface;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using POS_FORMS.Models;
using Android.App;
using Android.Content;
using Android.OS;

namespace POS_FORMS.Droid.Interface
{
    public class PushaseManager:IPurshaseManager
    {
        /// <summary>
        /// The handler is static, so every instance reads and writes the same Return handler.
        /// </summary>
        static private EventHandler<object> _return;
        public EventHandler<object> Return
        {
            get { return _return; }
            set { _return = value; }
        }

        private bool isConnect;

        static Service service { get; set; }

        public void Init()
        {
            service = new Service();
        }

        public void Buy()
        {
            
        }

        public async void Restore()
        {
            var auth = await service.LoginWithToken();
            Globals.Dialog.HideLoading();

            await Task.Delay(100);
            if (auth == null)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", "No es posible verificar tu cuenta, si es nesesario vuelve a iniciar sesion.", "Ok");
                return;
            }

            if (!auth.status)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Licencia", auth.message, "Ok");
                return;
            }

            // The old licence is deleted before the premium check, so an account with a valid
            // status that is not premium is left with no licence file.
            if (File.Exists(Preferences.LicenceFile))
            {
                File.Delete(Preferences.LicenceFile);
            }

            if (auth.premium)
            {
                if (Globals.GenerateLicence())
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Licencia", "Se ha actualizado tu cuenta a premium, ahora puedes usar todas las funcioines de TeltelinPOS", "Ok");
                }
            }
        }
    }
}
