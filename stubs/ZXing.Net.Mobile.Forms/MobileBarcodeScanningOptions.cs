// Stand-in for ZXing.Net.Mobile (not served): the scanning options the project sets.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class MobileBarcodeScanningOptions
    {
        /// <summary>Picks the camera resolution from those the camera offers.</summary>
        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
    }

    public class CameraResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
