/*
 * Shows the current order number in a popup that runs a barcode scanner. The scanned text goes
 * into a shared static field, and the popup then closes; the close button dismisses it without
 * scanning.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pop_BarcodeScanner : Popup
    {
        public Pop_BarcodeScanner()
        {
            InitializeComponent();

            L_Orderno.Text = User_Constants.g_OrderNo;
        }


        private void ZXingScannerView_OnScanResult(ZXing.Result result)
        {
            User_Constants.GetBarcode = result.Text;
            Device.BeginInvokeOnMainThread(() =>
            {
                // Several results can queue up before scanning stops, so this guard makes only the
                // first one stop the scanner and dismiss the popup.
                if (!Z_Scanner.IsScanning) return;
                Z_Scanner.IsScanning = false;
                Dismiss("");
            });
        }

        private void B_XBtn_Clicked(object sender, EventArgs e)
        {

            Dismiss("");
        }
    }
}
