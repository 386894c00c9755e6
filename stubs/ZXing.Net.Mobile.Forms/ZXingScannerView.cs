// Stand-in for ZXing.Net.Mobile.Forms (not served): the scanner view; the camera is a device, so scans come in through RaiseScanResult.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        /// <summary>While true the camera runs and decoded codes are reported.</summary>
        public bool IsScanning
        {
            get { return (bool)GetValue(IsScanningProperty); }
            set { SetValue(IsScanningProperty, value); }
        }

        public MobileBarcodeScanningOptions Options { get; set; }

        public void AutoFocus()
        {
            // Focusing is the camera's.
        }

        /// <summary>
        /// The camera's part: a code decoded from the picture is reported through OnScanResult,
        /// only while IsScanning.
        /// </summary>
        public void RaiseScanResult(Result result)
        {
            if (IsScanning)
                OnScanResult?.Invoke(result);
        }
    }
}
