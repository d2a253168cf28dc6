/*
 * Shows the order number, user id and profile image taken from shared static values, wires a
 * logout tap and hosts a barcode scanner. Each scan result's text is stored in
 * User_Constants.GetBarcode, then on the main thread scanning stops and the page closes with
 * PopModalAsync.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using Xamarin.CommunityToolkit.Extensions;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class View_BarCodeCam : ContentPage
    {
        [Obsolete]
        public View_BarCodeCam()
        {
            InitializeComponent();

            this.L_Orderno.Text = User_Constants.g_OrderNo;
            this.L_Id.Text = User_Constants.Uid;
            this.I_UserImg.Source = User_BindingData.uUserImgURL;

            // 로그아웃
            L_Logout.GestureRecognizers.Add(new TapGestureRecognizer(view =>
            {
                LogoutActivity.Logout();
            }));

            var Options = new MobileBarcodeScanningOptions();
            Options.AutoRotate = false;

            // 클라이언트가 상품의 바코드를 찍으면 바코드가 텍스트로 변환되서 User_Constants.GetBarcode 안으로 들어간다.
        }

        public void ZXingScannerView_OnScanResult(Result result)
        {
            User_Constants.GetBarcode = result.Text;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Results can arrive again before scanning stops, so only the first result that
                // finds scanning still on stops it and pops the page.
                if (!Z_Scanner.IsScanning) return;
                Z_Scanner.IsScanning = false;
                await this.Navigation.PopModalAsync();
            });
        }

        // 이미지 팝업
        public void Image_Pop()
        {
            this.Navigation.ShowPopup(new Pop_Image(User_BindingData.uUserImgURL));
        }
    }
}
