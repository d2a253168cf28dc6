/*
 * Shows a short message in a popup that closes itself after a given number of seconds, with its
 * width derived from the screen. Static helpers hold popup sizes computed from the main display,
 * and a number formatter. Another static class holds shared user and order strings. The size
 * fields are mutable statics shared by every caller and change only when a setter is called.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiroLor
{
    [XamlFilePath("Pop_ToastString.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pop_ToastString : Popup
    {
        public Pop_ToastString(string t_str, double t_sec)
        {
            // Runs before InitializeComponent, so the toast size is already updated when the
            // markup loads.
            User_BindingData.uSetPopupToastSize();
            InitializeComponent();
            L_Msg.Text = t_str;

            // Returning false makes the timer fire once; true is passed to Dismiss as the popup
            // result.
            Device.StartTimer(TimeSpan.FromSeconds(t_sec), () => {
                Dismiss(true);
                return false;
            });
        }
    }

    public static class User_BindingData
    {
        public static Size uPopupSize = new Size(0, 0);
        public static double uPopupSize_W = 0;
        public static double uPopupSize_H = 0;
        public static double uPopupNoteESize = 0;

        public static Size uPopupToastSize = new Size(0, 0);
        public static double uPopupToastSize_W = 0;
        public static double uPopupToastSize_H = 0;
        public static double uPopupToastTime_3sec = 3d;

        public static double uPopupAlertSize_W = 400;
        public static double uPopupAlertSize_H = 200;
        /// <summary>
        /// Computed once when the class is initialised (420 by 220); later changes to the width and
        /// height fields do not update it.
        /// </summary>
        public static Size uPopupAlertSize = new Size((uPopupAlertSize_W + 20), (uPopupAlertSize_H + 20));

        public static string uUserImgURL = "userinterface.png";

        public static void uSetPopupToastSize()
        {
            // Pixels divided by density give device-independent units: 1080 px at density 3 gives
            // 360, so the toast is 216 wide.
            double d_x = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;

            uPopupToastSize.Width = d_x * 0.6;
            uPopupToastSize.Height = 80;
            uPopupToastSize_W = uPopupToastSize.Width;
            uPopupToastSize_H = uPopupToastSize.Height;
        }
        public static void uSetPopupSize(double l_multiple)
        {
            // A multiple of 0.9 gives 90% of the screen in each dimension.
            uPopupSize = new Size((l_multiple * (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density)),
                                      (l_multiple * (DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density)));
            uPopupSize_W = uPopupSize.Width;
            uPopupSize_H = uPopupSize.Height;
            // The note area height is the popup height minus 110.
            uPopupNoteESize = uPopupSize_H - 110;
        }

        public static string uSTR2INTSTR(string in_str)
        {
            string str = string.Empty;
            int n_data = 0;

            // Null, empty, non-numeric or out-of-range input is returned unchanged; "1234567"
            // becomes "1,234,567" where the culture uses commas.
            if (!string.IsNullOrEmpty(in_str) && int.TryParse(in_str, out n_data))
            {
                str = string.Format("{0:N0}", Convert.ToInt32(in_str));
            }
            else
            {
                str = in_str;
            }
            return str;
        }
    }

    public static class User_Constants
    {
        /// <summary>
        /// Each field starts empty.
        /// </summary>
        public static string Uid = string.Empty;
        public static string Uphone = string.Empty;
        public static string Upw = string.Empty;
        public static string Udept = string.Empty;
        public static string Ugb = string.Empty;
        public static string Uchange = string.Empty;

        public static string GetBarcode = string.Empty;

        public static string g_OrderNo = string.Empty;
    }

}
