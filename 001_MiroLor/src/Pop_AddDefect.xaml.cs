/*
 * Popup that records a defect or other-handling entry for one order. Products come from c_product
 * by a substring search, and the search can be started three ways: by scanner, by the search
 * button, or by the entry's Completed event. The user picks a product from SearchList, a handling
 * type from the radio buttons (stored in D_gb) and a quantity in E_AddDQ. Add_Clicked then inserts
 * one o_defectlist row. Both database methods close the popup with false on an error and leave the
 * error details in Common_Datas for the caller.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using MiroLor.ModelCS;
using MySqlConnector;
using Xamarin.Forms.Xaml;
using System.Data.Common;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pop_AddDefect : Popup
    {
        /// <summary>
        /// Order number written into every inserted row and shown in L_Orderno.
        /// </summary>
        public string OrderNo = string.Empty;
        /// <summary>
        /// Handling type taken from the checked radio button's Value; Add_Clicked refuses to insert
        /// while it is empty.
        /// </summary>
        public string D_gb = string.Empty;
        /// <summary>
        /// Backing list for SearchList, rebuilt only when a search returns rows.
        /// </summary>
        public List<View_SearchList> V_SearchList = new List<View_SearchList>();

        public Pop_AddDefect(string orderno, string barcode_p)
        {
            InitializeComponent();
            OrderNo = orderno;
            // 바코드 스캔을 통해 팝업을 호출했을 경우
            if (!string.IsNullOrEmpty(User_Constants.GetBarcode))
            {
                // A non-empty User_Constants.GetBarcode takes priority over barcode_p, so a
                // scanned code is searched at once.
                Get_ProductData(User_Constants.GetBarcode);
            }
            // 돋보기를 클릭
            else if (!string.IsNullOrEmpty(barcode_p))
            {
                DependencyService.Get<IMessage>().ShortAlert("검색어를 확인하고 검색하세요.");
                // The passed text is only placed in the entry and not searched, so the user can
                // edit it before pressing search.
                E_SearchStr.Text = barcode_p;
                B_Search.Focus();
            }
            // 그냥 버튼
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("제품을 검색하세요");
                E_SearchStr.Focus();
                E_SearchStr.CursorPosition = E_SearchStr.MaxLength;
            }
            L_Orderno.Text = OrderNo;
        }

        /**
        * <summary>
        * <para></para>
        * 기능 : 검색어 기준으로 제품 목록 가져오기
        * <para></para>
        * 프로시저 : N/A
        * </summary>
        */
        public void Get_ProductData(string str)
        {
            string barcode = string.Empty;
            string prodcode = string.Empty;
            string prodname = string.Empty;
            string shape = string.Empty;

            // MySql 커넥터 정의
            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            // 오류 검사했을떄 호출됬을 경우 엔트리 뷰 채우기
            if (!string.IsNullOrEmpty(User_Constants.GetBarcode))
            {
                E_SearchStr.Text = User_Constants.GetBarcode;
            }

            try
            {
                conn.Open();
                MySqlDataReader MyReader;
                string cmd = "SELECT barcode, prodcode, prodname, shape FROM c_product WHERE gb = 'YES' " +
                "AND (barcode LIKE @str OR prodcode LIKE @str OR prodname LIKE @str OR shape LIKE @str)";
                MySqlCommand Mycmd = new MySqlCommand(cmd, conn);
                // The term is wrapped as %term% for all four columns, so "12" matches "A123"; an
                // empty term gives "%%" and returns every product with gb = 'YES'.
                Mycmd.Parameters.AddWithValue("@str", "%" + str + "%");
                MyReader = Mycmd.ExecuteReader();


                // With no rows the previous list and selection stay as they were, and only an
                // alert is shown.
                if (MyReader.HasRows)
                {
                    // ItemsSource is detached before the shared list is cleared and refilled, then
                    // reattached so the view reloads it.
                    SearchList.ItemsSource = null;
                    V_SearchList.Clear();
                    while (MyReader.Read())
                    {
                        barcode = MyReader["barcode"].ToString();
                        prodcode = MyReader["prodcode"].ToString();
                        prodname = MyReader["prodname"].ToString();
                        shape = MyReader["shape"].ToString();

                        V_SearchList.Add(new View_SearchList(barcode, prodcode, prodname, shape));
                    }
                    SearchList.ItemsSource = V_SearchList;
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert("해당 품목이 없습니다.");
                }
                conn.Close();
            }
            catch (Exception e)
            {
                //오류 발생시 로그값넣고 오류값 넣기
                Common_Datas.Pop_Network = Common_Datas.Network_Check();
                // Stores the full class and method name for the caller to report.
                Common_Datas.Pop_Page = MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
                // Single quotes in the error text are replaced with spaces before it is stored.
                Common_Datas.Pop_Err = e.ToString().Replace("'", " ");

                conn.Close();
                // Dismiss(false) tells the code awaiting this popup that the search failed.
                Dismiss(false);
            }
            // GetBarcode is cleared after every search, whether or not it failed, so a later
            // manual search or a reopened popup does not reuse an old scan.
            User_Constants.GetBarcode = string.Empty;
            conn.Close();
        }
        private void B_XBtn_Clicked(object sender, EventArgs e)
        {
            // Dismiss(true) is the same result a successful insert returns.
            Dismiss(true);
        }
        private void E_SearchStr_Completed(object sender, EventArgs e)
        {
            // Focus moves to the quantity box so the user can enter the amount next.
            Get_ProductData(E_SearchStr.Text);
            E_AddDQ.Focus();
        }
        private void Search_Clicked(object sender, EventArgs e)
        {
            Get_ProductData(E_SearchStr.Text);
            E_AddDQ.Focus();
        }
        private void Add_Clicked(object sender, EventArgs e)
        {
            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            // Checks run in order, and only the first failing one shows its alert: product,
            // handling type, empty quantity, a ".", then a lone "-".
            if (SearchList.SelectedItem == null)
            {
                DependencyService.Get<IMessage>().ShortAlert("품목을 선택해 주세요.");
            }
            else if (string.IsNullOrEmpty(D_gb))
            {
                DependencyService.Get<IMessage>().ShortAlert("기타 처리 종류를 선택해 주세요");
            }
            else if (E_AddDQ.Text == string.Empty || E_AddDQ.Text == null)
            {
                DependencyService.Get<IMessage>().ShortAlert("수량을 입력해 주세요.");
                E_AddDQ.Focus();
            }
            else if (E_AddDQ.Text.Contains("."))
            {
                DependencyService.Get<IMessage>().ShortAlert(".을 입력할 수 없습니다.");
                E_AddDQ.Focus();
            }
            else if (E_AddDQ.Text.Equals("-"))
            {
                // A lone minus sign is rejected, but the quantity text is otherwise sent as typed,
                // so "-3" gets past these checks.
                DependencyService.Get<IMessage>().ShortAlert("수량을 입력해 주세요.");
                E_AddDQ.Focus();
            }
            else
            {
                try
                {
                    conn.Open();

                    MySqlCommand cmd1 = new MySqlCommand("INSERT INTO o_defectlist(orderno, defect_gb, barcode, quantity, user) " +
                    "VALUES(@orderno, @defect_gb, @barcode, @quantity, @user)", conn);
                    cmd1.Parameters.AddWithValue("@orderno", OrderNo);
                    cmd1.Parameters.AddWithValue("@defect_gb", D_gb);
                    // The row's barcode comes from the selected search result, not from the entry
                    // text.
                    cmd1.Parameters.AddWithValue("@barcode", ((View_SearchList)SearchList.SelectedItem).Search_Barcode.ToString());
                    cmd1.Parameters.AddWithValue("@quantity", E_AddDQ.Text);
                    cmd1.Parameters.AddWithValue("@user", User_Constants.Uid);
                    cmd1.ExecuteReader();

                    conn.Close();

                    DependencyService.Get<IMessage>().ShortAlert("추가 했습니다.");
                    // The log entry is written only after the insert runs without an exception,
                    // and records the barcode, quantity and handling type.
                    LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName, "o_defectlist 생성 / Search_Barcode : " + ((View_SearchList)SearchList.SelectedItem).Search_Barcode.ToString() + " / E_AddDQ : " + E_AddDQ.Text + " / D_gb : " + D_gb, null, null);
                    Dismiss(true);
                }
                catch (Exception ex)
                {
                    //오류 발생시 로그값넣고 오류값 넣기
                    Common_Datas.Pop_Network = Common_Datas.Network_Check();
                    Common_Datas.Pop_Page = MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
                    Common_Datas.Pop_Err = ex.ToString().Replace("'", " ");

                    conn.Close();
                    // On an insert failure the popup closes with false, and the error details are
                    // left in Common_Datas as in Get_ProductData.
                    Dismiss(false);
                }
            }
            conn.Close();
        }
        private void E_AddDQ_Completed(object sender, EventArgs e)
        {
            // Pressing Enter in the quantity box runs the same checks and insert as the add
            // button.
            Add_Clicked(sender, e);
        }
        private void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            // The last radio button to change wins, and its Value is stored as text.
            D_gb = radioButton.Value.ToString();
        }
        private async void B_BarcodeScan_Clicked(object sender, EventArgs e)
        {
            // The search runs only after the scanner popup closes, using whatever GetBarcode then
            // holds; Get_ProductData copies that value into the search entry when it is not empty.
            await Navigation.ShowPopupAsync(new Pop_BarcodeScanner());
            Get_ProductData(User_Constants.GetBarcode);
        }
    }
}
