/*
 * Shows a camera barcode scanner, looks up the client whose code matches the scanned text and
 * hands that client to the ResultReturn subscriber before closing the modal. OnAppearing sets the
 * static Here flag and restarts the scanner through ScanInit, and OnDisappearing clears both. Scan
 * results run on the main thread, where the isScanning flag lets only the first result through
 * until a miss calls ScanInit again. The back button may ask for confirmation, clear the current
 * sale and rebuild the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;
using POS_FORMS.Views.Phone;
using POS_FORMS.Views.Default;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanClientPage : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every instance; it is true only between OnAppearing and
        /// OnDisappearing.
        /// </summary>
        public static bool Here = false;
        /// <summary>
        /// A scan does nothing unless a handler is attached; the handler receives a null sender and
        /// the found client.
        /// </summary>
        public EventHandler<Clients> ResultReturn;

        private MainPage RootPage { get { return Application.Current.MainPage as MainPage; } }

        private bool isScanning;

        private string _message;
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }


        public ScanClientPage()
        {
            InitializeComponent();
            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Here = true;

            ScanInit();
        }

        void ScanInit()
        {
            // Clearing the flag reopens the gate in Handle_OnScanResult, so the next decoded code
            // is processed.
            isScanning = false;
            _scanView.AutoFocus();
            _scanView.Options = new ZXing.Mobile.MobileBarcodeScanningOptions
            {
                CameraResolutionSelector = onCameraResolution,
            };
            _scanView.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Here = false;

            _scanView.IsScanning = false;
        }

        ZXing.Mobile.CameraResolution onCameraResolution(List<ZXing.Mobile.CameraResolution> availableResolutions)
        {
            // Uses the first resolution the camera lists; an empty list yields null.
            return availableResolutions.FirstOrDefault();
        }

        void Handle_OnScanResult(ZXing.Result result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The decoder can report the same code many times, so later results are dropped
                // while the flag is set.
                if (!isScanning)
                {
                    isScanning = true;
                    if (ResultReturn != null)
                    {
                        DependencyService.Get<POS_FORMS.Interface.IAudio>().PlayAudioFile("beep.wav");

                        Clients client = ManagerDB.GetClientByCode(result.Text);
                        if (client != null)
                        {
                            Message = "Cliente encontrado";
                            ResultReturn?.Invoke(null, client);
                            await Navigation.PopModalAsync();
                        }
                        else
                        {
                            // On a miss the message shows for 250 ms, then it is cleared and the
                            // scanner is reset to accept another code.
                            Message = "Cliente no encontrado";

                            await System.Threading.Tasks.Task.Delay(250);
                            Message = "";
                            ScanInit();
                        }
                    }
                }
            });
        }

        async void onBack(System.Object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Only a sale whose client ID is 1 triggers the confirmation; the client is read
                // from the phone sell page on every device.
                if (SellPagePhone.window.Client.ID == 1)
                {
                    var answer = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea salir de la venta?", "SI", "NO");
                    if (!answer)
                    {
                        return;
                    }
                    else
                    {
                        if (Globals.isPhone())
                        {
                            if (SellPagePhone.window != null)
                            {
                                SellPagePhone.window.ClearVenta();
                            }
                        }
                        else
                        {
                            if (SellPageDefault.window != null)
                            {
                                SellPageDefault.window.ClearVenta();
                            }
                        }
                        // The sale is cleared and MainPage replaced before the modal is popped, so
                        // the pop runs against the new root without animation. The menu pushes its
                        // areas, so it goes back inside a NavigationPage.
                        App.Main.MainPage = new NavigationPage(new MainPage());

                        await Navigation.PopModalAsync(false);

                    }
                }
                else
                {
                    // For any other client the modal just closes with animation and the sale is
                    // kept.
                    await Navigation.PopModalAsync();
                }

            });
        }
    }
}
