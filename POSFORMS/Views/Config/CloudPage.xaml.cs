/*
 * Backs up and restores the local database through a cloud service, and exposes bindable size,
 * date, destination, email and auto-backup values to the page's XAML. Each time the page appears
 * it logs in with a stored token and enables the restore and backup controls only for premium
 * accounts. Restore asks for confirmation and opens an auth popup, whose Return event starts a
 * download to a temporary zip. When the download finishes, the zip is extracted and the extracted
 * file is copied over the live database between ManagerDB.Close and Open. Backup uploads and, on
 * success, stamps BackupDate into Globals.Config and saves it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using POS_FORMS.API;
using POS_FORMS.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using POS_FORMS.Popups;
using Rg.Plugins.Popup.Services;

namespace POS_FORMS.Views.Config
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CloudPage : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the bound properties; each setter raises OnPropertyChanged with its
        /// name, so bindings on this page refresh.
        /// </summary>
        string _DBSize, _Date, _Destino, _Email;
        bool _UseAutoBackup;
        /// <summary>
        /// Set in OnAppearing; onAutoBackupChange ignores switch events until then, so changes
        /// raised before the page first appears are not saved to the config.
        /// </summary>
        bool isLoaded;

        Service service;
        UserAuth auth;

        /// <summary>
        /// Set in the constructor and on every OnAppearing, and cleared in OnDisappearing, so it is
        /// null while the page is not shown.
        /// </summary>
        public static CloudPage window { get; private set; }
        public string DBSize
        {
            get => _DBSize;
            set
            {
                _DBSize = value;
                OnPropertyChanged("DBSize");
            }
        }

        public string Date
        {
            get => _Date;
            set
            {
                _Date = value;
                OnPropertyChanged("Date");
            }
        }

        public string Destino
        {
            get => _Destino;
            set
            {
                _Destino = value;
                OnPropertyChanged("Destino");
            }
        }

        public string Email
        {
            get => _Email;
            set
            {
                _Email = value;
                OnPropertyChanged("Email");
            }
        }

        public bool UseAutoBackup
        {
            get => _UseAutoBackup;
            set
            {
                _UseAutoBackup = value;
                OnPropertyChanged("UseAutoBackup");
            }
        }

        public CloudPage()
        {
            InitializeComponent();

            service = new Service();

            Email = Helpers.Settings.Account;
            Init();

            BindingContext = this;
            window = this;
        }

        private void Init()
        {
            // Placeholder kept when the database file does not exist, because READ_DBSize only
            // overwrites it when the file is found.
            DBSize = "0 Kb";
            Date = Globals.Config.BackupDate; 
            UseAutoBackup = Globals.Config.UseBackup;

            READ_DBSize();
        }

        /// <summary>
        /// Formats the byte length of Preferences.DBFile with Globals.ReadSize. It is called again
        /// after a restore, so the label shows the size of the replaced file.
        /// </summary>
        private void READ_DBSize()
        {
            if (File.Exists(Preferences.DBFile))
            {
                FileInfo info = new FileInfo(Preferences.DBFile);
                if(info != null)
                {
                    DBSize = Globals.ReadSize(info.Length);
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            isLoaded = true;
            // Runs on every appearance, so the premium check and control enabling repeat each time
            // the page is shown.
            Login();
            window = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            window = null;
        }

        private async void Login()
        {
            Globals.Dialog.ShowLoading("Autentificando");
            auth = await service.LoginWithToken();
            Globals.Dialog.HideLoading();
            await Task.Delay(100);

            // A null or failed auth shows nothing and leaves the restore and backup controls in
            // their XAML state.
            if (auth != null && auth.status)
            {
                if (auth.premium)
                {
                    TxtRestaurar.IsEnabled = true;
                    TxtRespaldar.IsEnabled = true;
                    // For example, a token "abc" gives a destination of "abc_db.sqlite".
                    Destino = auth.token + "_db.sqlite";
                }
                else
                {
                    await DisplayAlert("Denegado","Solo usuarios premmium pueden usar el servicio de la nube teltelin.", "Contactanos", "OK");
                }
            }
        }
       
        /* RESTAURACION DEL RESPALDO */
        async void onRestaurar(object sender, EventArgs e)
        {
            bool resp = await DisplayAlert("Confirmar", "¿Esta seguro que desea restaurar la base de datos de sus sistema?","SI","NO");
            if (resp)
            {
                AuthServicePage authPage = new AuthServicePage();
                // Restore proceeds only if the popup raises Return; the ApiLogin it carries is
                // passed to Restore_DataBase.
                authPage.Return += onRestaurarBack;
                await PopupNavigation.Instance.PushAsync(authPage);
            }
        }

        private void onRestaurarBack(object sender, ApiLogin e)
        {
            Globals.Dialog.ShowLoading("Restaurando...");
            // Removing any earlier extracted backup means onComplete's existence check can succeed
            // only if the new zip actually produced the file.
            if (File.Exists(Preferences.BackupDBFile))
            {
                File.Delete(Preferences.BackupDBFile);
            }
            // onProcess receives download progress and onComplete runs once the download ends.
            service.Restore_DataBase(e, Preferences.TempZipFile, onProcess, onComplete);
        }

        async void onComplete(object sender, AsyncCompletedEventArgs e)
        {
            // The bar is set to full whether or not the restore then succeeds.
            ProgressBar.Progress = 1;
            if (File.Exists(Preferences.TempZipFile))
            {
                FileCompress zip = new FileCompress();
                // Extracts into RootPath, where the backup database file is expected to appear.
                if (zip.Uncompress(Preferences.TempZipFile, Preferences.RootPath))
                {
                    if (File.Exists(Preferences.BackupDBFile))
                    {
                        try
                        {
                            // The open database connection is closed before the file is
                            // overwritten and reopened afterwards; if the copy throws, the catch
                            // reopens it and the failure is shown below.
                            ManagerDB.Close();
                            File.Copy(Preferences.BackupDBFile, Preferences.DBFile, true);
                            ManagerDB.Open();

                            await Task.Delay(100);
                            READ_DBSize();

                            Globals.Dialog.HideLoading();

                            await DisplayAlert("Restauracion", "Es nesesario reiniciar la APP para que los cambios funcionen", "OK");
                            return;
                        }
                        catch (Exception)
                        {
                            ManagerDB.Open();
                        }
                    }
                    
                }
            }
            // This is reached on every failed branch: no zip, failed unzip, no extracted file, or
            // a copy error. The loading dialog is dismissed and the user is told.
            Globals.Dialog.HideLoading();
            await DisplayAlert("Restauracion", "No fue posible restaurar la base de datos.", "OK");
        }
        void onProcess(object sender, DownloadProgressChangedEventArgs e)
        {
            // Maps the 0–100 percentage to the bar's 0–1 range; for example, 45 becomes 0.45.
            ProgressBar.Progress = e.ProgressPercentage / 100d;
        }

        /// <summary>
        /// Takes progress on a 0–100 scale; only an exact value of 100 refreshes the size and shows
        /// the restart notice.
        /// </summary>
        private void Restaurar_Progress(object sender, double e)
        {
            ProgressBar.Progress = e/100;
            if(e == 100)
            {
                READ_DBSize();
                DisplayAlert("Restauracion", "Es nesesario reiniciar la APP para que los cambios funcionen", "OK");
            }
        }

        async void onRespaldar(object sender, EventArgs e)
        {
            bool resp = await DisplayAlert("Confirmar", "¿Esta seguro que desea respaldar la base de datos de sus sistema?", "SI", "NO");
            if (resp)
            {
                Globals.Dialog.ShowLoading("Respaldando...");
                // The completion callback receives the server response as a JSON string, which is
                // parsed in Respaldar_Complete.
                service.Upload(Respaldar_Progress, Respaldar_Complete);
            }
        }

        private async void Respaldar_Complete(object sender, string e)
        {
            Globals.Dialog.HideLoading();
            await Task.Delay(100);

            // If parsing yields null, the dialog is already hidden and no message is shown.
            UserAuth res = JsonConvert.DeserializeObject<UserAuth>(e);
            if(res != null)
            {
                if (res.status)
                {
                    ProgressBar.Progress = 1;
                    // The stamp joins Globals.FormatDate and Globals.FormatValidTime with a space.
                    Globals.Config.BackupDate = DateTime.Now.ToString(Globals.FormatDate +" "+ Globals.FormatValidTime);

                    // The Date label changes only when the config save succeeds. If the save
                    // fails, the code falls through and still shows the server message.
                    if (ManagerDB.ConfigSave(Globals.Config))
                    {
                        Date = Globals.Config.BackupDate;
                        await DisplayAlert("Respaldo", res.message, "OK");
                        return;
                    }
                }
                
                await DisplayAlert("Respaldo", res.message, "OK");
            }
        }

        private void Respaldar_Progress(object sender, double e)
        {
            // Same 0–100 to 0–1 mapping as the download progress.
            ProgressBar.Progress = e / 100;
        }

        void onAutoBackupChange(object sender, PropertyChangedEventArgs e)
        {
            if (isLoaded)
            {
                // The switch's state is written into the shared config before saving, so
                // Globals.Config changes even if ConfigSave fails.
                Globals.Config.UseBackup = (sender as Switch).IsToggled;
                UseAutoBackup = Globals.Config.UseBackup;

                if (ManagerDB.ConfigSave(Globals.Config))
                {
                    // Date is reloaded from the config only after a successful save.
                    Date = Globals.Config.BackupDate;
                }
            }
        }

        async void onInfocloud(object sender, object e)
        {
            await DisplayAlert("Información adicional", "La copia de seguridad de la base de datos se guarda con tu cuenta de Teltelin POS. Si la información o este dispositivo se pierden puedes recuperar tus datos guardados en otro dispositivo o reinstalando la app.", "Entendido");
        }
    }
}
