/*
 * Shows a camera barcode scanner, passes each decoded result to the ResultReturn subscriber, then
 * either pops the modal page or restarts scanning after a short pause. OnAppearing and
 * OnDisappearing set the static Here flag and start or stop the camera. The isScanning flag, set
 * in the result handler, drops later results until ScanInit clears it.
 */
using POS_FORMS.Interface;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScannerPage : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// True only between OnAppearing and OnDisappearing of any ScannerPage instance.
        /// </summary>
        public static bool Here = false;

        public EventHandler<Result> ResultReturn;

        private MainPage RootPage => Application.Current.MainPage as MainPage;
        private bool isScanning;
        private bool AutoClose;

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
                OnPropertyChanged("Message");
            }
        }

        public ScannerPage(bool autoclose = true)
        {
            InitializeComponent();
            AutoClose = autoclose;
            BindingContext = this;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Here = true;
            ScanInit();
        }
        private void ScanInit()
        {
            isScanning = false;
            _scanView.AutoFocus();
            _scanView.Options = new MobileBarcodeScanningOptions
            {
                CameraResolutionSelector = onCameraResolution
            };
            _scanView.IsScanning = true;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Here = false;
            _scanView.IsScanning = false;
        }

        /// <summary>
        /// Takes the first resolution the camera reports; an empty list gives null.
        /// </summary>
        ZXing.Mobile.CameraResolution onCameraResolution(System.Collections.Generic.List<ZXing.Mobile.CameraResolution> availableResolutions)
        {
            return availableResolutions.FirstOrDefault();
        }

        void Handle_OnScanResult(Result result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Results that arrive while one is being handled are ignored, because isScanning
                // stays true until ScanInit resets it.
                if (!isScanning)
                {
                    isScanning = true;
                    if (ResultReturn != null)
                    {
                        // The beep and the message happen only when a handler is attached; without
                        // one, the result is dropped but the page still closes or rearms.
                        DependencyService.Get<IAudio>().PlayAudioFile("beep.wav");
                        Message = "Código: " + result.Text;
                        ResultReturn(null, result);
                    }
                    if (AutoClose)
                    {
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        // Keeps the scanned code visible for 200 ms before clearing it and
                        // rearming the scanner.
                        await Task.Delay(200);
                        Message = "";
                        ScanInit();
                    }
                }
            });
        }

        async void onBack(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => {
                await Navigation.PopModalAsync();
            });
        }
    }
}
