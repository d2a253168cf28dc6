// Stand-in for ZXing.Net.Mobile.Forms (not served here): there is no camera; the host hands a grayscale frame to
// the scanner view, ZXing.Net decodes it, and OnScanResult is raised with its Result on the scanner's own thread,
// not the UI thread, for each frame while IsScanning.
using System;
using System.Threading;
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
            var scanner = new ScannerThread();
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(scanner);
                scanner.Post(_ => OnScanResult?.Invoke(result), null);
            });
            thread.Start();
            thread.Join();
            if (scanner.Error != null) throw scanner.Error;
            return true;
        }

        // What a handler throws there ends the app; the host is told of it.
        sealed class ScannerThread : SynchronizationContext
        {
            public Exception Error;
            public override void Post(SendOrPostCallback d, object state) { try { d(state); } catch (Exception e) { Error = e; } }
        }
    }

    /// <summary>
    /// Empty in this stub; the ZXing.Net.Mobile.Forms overlay shows top and bottom text and a flash
    /// button.
    /// </summary>
    public class ZXingDefaultOverlay : Grid { }
}
