using MySqlConnector;
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Restores the id saved after the last successful login, or an empty string on first
            // run.
            Uid.Text = Preferences.Get("LoginID", "");
            User_Constants.Uid = Uid.Text;

            Upw.Focus();

        }

        /// <summary>
        /// Returns 0 when the init record could not be read, 1 when the installed version matches,
        /// and 2 when the update page was pushed; OnAppearing treats 0 as failure.
        /// </summary>
        public async Task<int> Set_VersionSTR()
        {
            int rtn = 0;

            var assemblyName = typeof(LoginPage).Assembly.GetName();
            var ver = assemblyName.Version;

            LAppName.Text = assemblyName.Name.ToString();
            LFileVersion.Text = ver.ToString();
            LCopyright.Text = AssemblyCopyright();

            Common_Datas.GetAppName = LAppName.Text;

            // Only when the active connection string equals the test one is the app name suffixed
            // and coloured red.
            if (Common_Datas.connStr.Equals(Common_Datas.Tconn.ToString()))
            {
                LAppName.Text = LAppName.Text + "-TEST Server(t_web)";
                LAppName.TextColor = Color.Red;
            }

            if (Check_app_init().Equals(true))
            {
                rtn = 1; 
                if (!LFileVersion.Text.Contains(Common_Datas.INI_Version.Substring(0,3)))
                {
                    await DisplayAlert(Common_Datas.GetAppName, "업그레이드를 시작합니다.." + "\r\n" + "설치 버전 : " + LFileVersion.Text + " \r\n" + "최신 버전 : " + Common_Datas.INI_Version,  "OK");
                    var updateView = new AutoUpdateView();
                    await Application.Current.MainPage.Navigation.PushModalAsync(updateView); rtn = 2;
                }
               
            }
            return rtn;
        }

        /// <summary>
        /// True only when the network check passes, the query succeeds and at least one row
        /// returns; with several rows, the last row's values remain in Common_Datas.
        /// </summary>
        public bool Check_app_init()
        {
            bool rtn = false;

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

            if (Common_Datas.Network_Check().Equals(true))
            {
                try
                {
                    conn.Open();
                    MySqlCommand query = new MySqlCommand("SELECT * FROM 0_app_init WHERE AppName = 'MiroLor' "
                                                       , conn);
                    MySqlDataReader table = query.ExecuteReader();
                    if (table.HasRows)
                    {
                        while (table.Read())
                        {
                            Common_Datas.INI_ServerName = table["ServerName"].ToString();
                            Common_Datas.INI_Version = table["Version"].ToString();
                            Common_Datas.INI_OTAURL = table["OTAURL"].ToString();
                            Common_Datas.INI_ExtStr = table["ExtStr"].ToString();
                        }
                        rtn = true;
                    }
                    conn.Close();
                }
                catch (Exception ex) { Console.WriteLine("[[[[Check_app_init]]]] " + ex.ToString()); conn.Close(); }
            }
            return rtn;
        }

        public string AssemblyCopyright()
        {
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if (attributes.Length == 0) { return ""; }
            return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
        }

        public void Get_Focused()
        {
            Uid.Focus();
        }

        void Uid_Completed(object sender, System.EventArgs e)
        {
            Upw.Focus();
        }

        [Obsolete]
        void Upw_Completed(object sender, System.EventArgs e)
        {
            // Pressing Enter in the password field follows the same path as the login button.
            LoginBtn_Clicked(sender, e);
        }

        void LoginBtn_Clicked(object sender, System.EventArgs e)
        {
            string p_uid = Uid.Text;
            string p_pw = Upw.Text;
            // Blank id or password never reaches the database; only a short alert is shown.
            if (String.IsNullOrEmpty(p_uid) || String.IsNullOrEmpty(p_pw))
            { DependencyService.Get<IMessage>().ShortAlert("아이디 또는 비밀번호 오류입니다."); }
            else { Get_Login(p_uid, p_pw); }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; every exception is handled inside and
        /// routed to ErrorPage.
        /// </summary>
        public async void Get_Login(string uid, string upw)
        {
            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                conn.Open();
                // The id and password are bound as parameters; an empty result set means the
                // credentials did not match.
                MySqlCommand query = new MySqlCommand("CALL `App_Login`('Login', @uid, @upw, '', '')"
                                                     , conn);
                query.Parameters.AddWithValue("@uid", uid);
                query.Parameters.AddWithValue("@upw", upw);
                MySqlDataReader table = query.ExecuteReader();
                if (table.HasRows)
                {
                    while (table.Read())
                    {
                         
                        User_Constants.Uid = table["user"].ToString();
                        User_Constants.Uphone = table["phone"].ToString();
                        User_Constants.Upw = table["pw"].ToString();
                        User_Constants.Udept = table["department"].ToString();
                        User_Constants.Ugb = table["pw"].ToString();
                        User_Constants.Uchange = table["check_pw"].ToString();
                    }
                    // Only the exact text "TRUE" forces a password change, and in that case
                    // nothing is saved to preferences or secure storage.
                    if (User_Constants.Uchange.Equals("TRUE"))
                    {
                        await Navigation.PushAsync(new ChangePW());
                    }
                    else
                    {
                        Preferences.Set("LoginID", User_Constants.Uid);
                        await SecureStorage.SetAsync("LoginPW", User_Constants.Upw);                        
                        string p_url = "http://userimages.example/UserImage/" + User_Constants.Uid + ".JPG";
                        using (HttpClient client = new HttpClient())
                        {
                            // A non-success status falls back to the bundled image, while a thrown
                            // network error goes to the catch block instead.
                            if (!(await client.GetAsync(p_url)).IsSuccessStatusCode)
                            { User_BindingData.uUserImgURL = "userinterface.png"; }
                            else { User_BindingData.uUserImgURL = p_url; }
                          }

                        conn.Close();
                        LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName, "로그인 성공", null, null);
                        // Replacing MainPage drops the login page from the navigation stack.
                        Application.Current.MainPage = new NavigationPage(new MainPage());
                    }
                }
                else { DependencyService.Get<IMessage>().ShortAlert("아이디 또는 비밀번호 오류입니다."); }
                conn.Close();
            }
            catch (Exception ex)
            {
                bool sta = false;
                sta = Common_Datas.Network_Check();
                // Single quotes in the exception text become spaces before it is handed to
                // ErrorPage.
                await Navigation.PushAsync(new ErrorPage(sta, typeof(LoginPage).FullName + "." + nameof(Get_Login), ex.ToString().Replace("'", " "), uid, null));
            }
            conn.Close();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // A result of 0 means the init check failed, so the whole app root is swapped for an
            // error page.
            if ((await Set_VersionSTR()).Equals(0))
            {
                bool sta = false;
                sta = Common_Datas.Network_Check();
                Application.Current.MainPage = new NavigationPage(
                    new ErrorPage(sta, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, "버전 확인에 실패 했습니다." , User_Constants.Uid , null));
            }
            // Focus returns to the id field every time the page appears.
            Uid.Focus();
        }


    }
}
