/*
 * Lets a signed-in user replace an initial password. The page shows the stored user name and phone
 * and checks the new entry. It then calls the App_Login stored procedure with the 'ChangePW'
 * action. On success it saves the ID in preferences and the password in secure storage, logs the
 * event and makes MainPage the app's main page. Any exception shows an ErrorPage instead, carrying
 * the network status, the method name and the error text. Pressing Enter in the password field
 * takes the same path as the button.
 */
using System;
using System.Reflection;
using MySqlConnector;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePW : ContentPage
    {
        public ChangePW()
        {
            InitializeComponent();
            L_Name.Text = User_Constants.Uid;
            L_Phone.Text = User_Constants.Uphone;
        }

        /// <summary>
        /// Highlights the password label in red while the field has focus; Upw_Unfocused sets it
        /// back to white.
        /// </summary>
        void Upw_Focused(object sender, FocusEventArgs e)
        {
            L_Upw.TextColor = Color.Red;
        }

        void Upw_Unfocused(object sender, FocusEventArgs e)
        {
            L_Upw.TextColor = Color.White;
        }

        [Obsolete]
        void E_Upw_Completed(object sender, System.EventArgs e)
        {
            ChangePwBtn_Clicked(sender, e);
        }

        [Obsolete]
        void ChangePwBtn_Clicked(object sender, System.EventArgs e)
        {
            // The database is touched only when ValidityCheck passes, and that method has already
            // shown its own alert otherwise.
            if (ValidityCheck())
            {
                MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

                try
                {
                    conn.Open();
                    MySqlCommand comm = new MySqlCommand("CALL `App_Login`('ChangePW', @Upw, @Uid, '', '')", conn);
                    comm.Parameters.AddWithValue("@Upw", E_Upw.Text);
                    comm.Parameters.AddWithValue("@Uid", User_Constants.Uid);
                    MySqlDataReader rd = comm.ExecuteReader();

                    // The credentials are stored only after the procedure call runs without
                    // throwing, so a failed change does not overwrite them.
                    Preferences.Set("LoginID", User_Constants.Uid);
                    SecureStorage.SetAsync("LoginPW", E_Upw.Text);

                    conn.Close();
                    LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, "로그인 성공 - 초기 비밀번호 변경", User_Constants.Uid, User_Constants.Udept);
                    Application.Current.MainPage = new NavigationPage(new MainPage());
                }
                catch (Exception ex)
                {
                    bool isConnected = Common_Datas.Network_Check();

                    // Single quotes in the exception text are replaced with spaces before the text
                    // is handed to ErrorPage.
                    Application.Current.MainPage = new NavigationPage(new ErrorPage(isConnected, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, ex.ToString().Replace("'", " ")));
                }

                conn.Close();
            }
            
        }

        public bool ValidityCheck()
        {
            Boolean isVal = false;

            if (String.IsNullOrEmpty(E_Upw.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("비밀번호를 작성해주세요.");
                E_Upw.Focus();
            }
            //비밀번호 체크
            else if (E_Upw.Text.Length < 4)
            {
                DependencyService.Get<IMessage>().ShortAlert("4자리 비밀번호를 작성해주세요.");
                E_Upw.Focus();
            }
            else if (E_Upw.Text.Equals(L_Phone.Text.Substring(9, 4)))
            {
                // This branch runs when the entry equals the four characters starting at index 9
                // of the phone label, e.g. "010-1234-5678" gives "5678". The phone text must
                // therefore be at least 13 characters long, or Substring throws.
                DependencyService.Get<IMessage>().ShortAlert("초기 비밀번호와 다르게 작성해주세요.");
                E_Upw.Text = "";
                E_Upw.Focus();
            }
            else
            {
                isVal = true;
            }

            return isVal;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            E_Upw.Focus();
        }
    }
}
