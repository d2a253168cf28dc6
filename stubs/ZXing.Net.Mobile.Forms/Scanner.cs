// Stand-in for ZXing.Net.Mobile.Forms (not served here): there is no camera; the host hands a grayscale frame to
// the scanner view, ZXing.Net decodes it, and OnScanResult is raised with its Result.
using Xamarin.Forms;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; } = true;
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);
        public event ScanResultDelegate OnScanResult;
        public bool IsScanning { get; set; }

        // A frame from the camera: one luminance byte per pixel, row by row.
        public bool SendFrame(byte[] luminance, int width, int height)
        {
            var result = new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(luminance, width, height, RGBLuminanceSource.BitmapFormat.Gray8));
            if (!IsScanning || result == null) return false;
            OnScanResult?.Invoke(result);
            return true;
        }
    }

    public class ZXingDefaultOverlay : Grid { }
}
