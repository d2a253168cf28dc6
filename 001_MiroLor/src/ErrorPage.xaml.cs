/*
 * Error screen that shows either the given page name and error message or fixed Korean
 * no-connection text, chosen by the constructor flag. A missing user id or department falls back
 * to User_Constants. Its button rebuilds the app root as a new LoginPage only when
 * Common_Datas.Network_Check passes, and otherwise shows the no-connection text again. The
 * hardware back button is swallowed.
 */
using MySqlConnector;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorPage : ContentPage
    {
        String Page = String.Empty;
        String ErrMsg = String.Empty;
        String Uid = String.Empty;
        String Depart = String.Empty;
        public ErrorPage(bool p_internetcheck, String p_page, String p_err = null, String p_uid = null, String p_depart = null)
        {
            InitializeComponent();

            Page = p_page;
            ErrMsg = p_err;

            Uid = p_uid;
            if (String.IsNullOrEmpty(Uid)) { Uid = User_Constants.Uid; }

            Depart = p_depart;
            if (String.IsNullOrEmpty(Depart)) { Depart = User_Constants.Udept; }

            if (p_internetcheck) Network_True(); else Network_False();
        }
        public void Network_True()
        {
            L_ErrMsg.Text = Page + "\n  " + ErrMsg;
        }
        public void Network_False()
        {
            L_ErrT.Text = "인터넷 연결을 찾을 수 없습니다.";
            L_ErrMsg.Text = "네트워크 케이블, 모뎀, 라우터 또는 Wi-Fi를 확인하여 인터넷을 연결 하고 다시 시도해주세요.";
            DependencyService.Get<IMessage>().ShortAlert("인터넷을 연결하고 눌러주세요.");
        }
        void B_BeforePage_Clicked(object sender, EventArgs e)
        {
            if (Common_Datas.Network_Check())
            {
                var loginPage = new LoginPage();
                // Replacing MainPage discards the current navigation stack, this page included.
                Application.Current.MainPage = new NavigationPage(loginPage);
            }
            else
            {
                Network_False();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
