/*
 * Code-behind for the product check page that resets a pallet's inbound state, shows its
 * completion rate, and handles back navigation, the image popup, font resizing and logout. Both
 * database methods use the page's OrderNo and PalletNo to match the same order and pallet. Each
 * opens its own MySQL connection inside a using block. Any exception sends the user to an
 * ErrorPage with a network check result, the failing method's name and the exception text.
 */
using MySqlConnector;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiroLor
{
    public partial class View_ProductCheck : ContentPage
    {
        //상태변경
        private async void B_Check_St_Clicked(object sender, System.EventArgs e)
        {
            using (var conn = new MySqlConnection(Common_Datas.connStr))
            {
                // Open the connection
                try
                {
                    conn.Open();
                    // Sets state_gb to 0 on every o_inlist row that matches both the order number
                    // and the pallet number.
                    var sql_code = "UPDATE o_inlist SET state_gb = 0 WHERE orderno = @orderno AND palletno = @palletno";
                    var cmd = new MySqlCommand(sql_code, conn);
                    cmd.Parameters.AddWithValue("@orderno", OrderNo);
                    cmd.Parameters.AddWithValue("@palletno", PalletNo);
                    var rdr = cmd.ExecuteReader();
                    conn.Close(); //커넥션 종료

                    // The log entry and the navigation below run only if the update did not throw;
                    // an exception skips both and goes to the catch block.
                    LogActivity.Insert_Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, "o_inlist 작업 / OrderNo : " + OrderNo + " / PalletNo : " + PalletNo, null, null);
                    // Once the state is reset, the page moves to the pallet view for the same
                    // order.
                    await Navigation.PushAsync(new View_Pallet(OrderNo));
                }
                catch (System.Exception ex)
                {
                    bool network = Common_Datas.Network_Check();
                    // Single quotes in the exception text are replaced with spaces before the text
                    // is handed to ErrorPage.
                    await Navigation.PushAsync(new ErrorPage(network, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString().Replace("'", " "), null, null));
                }
                // This second Close also runs when the catch branch was taken, so the connection
                // is closed on the error path as well.
                conn.Close(); //커넥션 종료
            }
        }

        //완료율표현
        public async void Get_Rate()
        {
            using (var conn = new MySqlConnection(Common_Datas.connStr))
            {
                // Open the connection
                try
                {
                    conn.Open();
                    // The inner query builds one row from the pallet's checklist, with the latest
                    // worker, the planned quantity (palletq), the checked quantity and the summed
                    // state. UNION ALL adds a row holding the o_inaddlist quantity. The outer SUM
                    // adds both checked amounts. For example, palletq 100 with 80 checked and 10
                    // added gives 90, shown as '작업(90%)' when state is 0 and a worker exists, or
                    // '완료(90%)' when state is above 0. State 0 with no worker gives '미작업'.
                    var sql_code = "SELECT " +
                                    "case when state_gb = 0 " +
                                    "AND USER IS NOT NULL " +
                                    "then CONCAT('작업(',ROUND(SUM(checkq)/palletq*100),'%)') " +
                                    "when state_gb = 0 " +
                                    "AND USER IS NULL " +
                                    "then '미작업' " +
                                    "when state_gb > 0 " +
                                    "then CONCAT('완료(',ROUND(SUM(checkq)/palletq*100),'%)') " +
                                    "END AS rate " +
                                    "FROM( " +
                                    "SELECT MAX(a.worker) AS user," +
                                    "SUM(b.quantity) AS palletq, " +
                                    "SUM(IFNULL(a.quantity, 0)) AS checkq, " +
                                    "SUM(b.state_gb) AS state_gb " +
                                    "FROM o_inchecklist a " +
                                    "LEFT JOIN o_inlist b " +
                                    "ON a.idx = b.idx " +
                                    "WHERE a.orderno = @orderno AND a.palletno = @palletno " +
                                    "GROUP BY a.palletno " +
                                    "UNION ALL " +
                                    "SELECT NULL as USER, " +
                                    "NULL AS palletq, " +
                                    "SUM(quantity) AS checkq, " +
                                    "NULL AS state_gb " +
                                    "FROM o_inaddlist WHERE orderno = @orderno AND palletno = @palletno " +
                                    ")a";
                    var cmd = new MySqlCommand(sql_code, conn);
                    cmd.Parameters.AddWithValue("@orderno", OrderNo);
                    cmd.Parameters.AddWithValue("@palletno", PalletNo);
                    var rdr = cmd.ExecuteReader();
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            // Each row read overwrites the label, so the last row returned is the
                            // text that stays.
                            L_Status.Text = rdr["rate"].ToString();
                        }
                    }
                    conn.Close(); //커넥션 종료
                }
                catch (System.Exception ex)
                {
                    bool network = Common_Datas.Network_Check();
                    await Navigation.PushAsync(new ErrorPage(network, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString().Replace("'", " "), null, null));
                }
                conn.Close(); //커넥션 종료
            }
        }

        //뒤로가기 막음
        protected override bool OnBackButtonPressed()
        {
            // The pallet page is pushed as a new page rather than popping back to an earlier one.
            Navigation.PushAsync(new View_Pallet(OrderNo));
            // Returning true cancels the platform's default back navigation, so only the push
            // above takes effect.
            return true;
        }

        //이미지 크게보기
        public void Image_Pop()
        {
            // The URL comes from the logged-in user's binding data, not from the product being
            // checked.
            var image_url = User_BindingData.uUserImgURL;
            Navigation.ShowPopup(new Pop_Image(image_url));
        }

        //글자 사이즈 재설정
        protected override void OnSizeAllocated(double width, double height)
        {
            // The base size allocation runs first, and the font recalculation uses the new size
            // after it.
            base.OnSizeAllocated(width, height);

            // Buttons are passed as the first argument and the label as the second, with null in
            // the unused slot.
            C_FontCalc.set_calcFont(B_Barcode, null);
            C_FontCalc.set_calcFont(B_Prodname, null);
            C_FontCalc.set_calcFont(B_In_Q, null);
            C_FontCalc.set_calcFont(B_Check_Q, null);
            C_FontCalc.set_calcFont(B_Main_Q, null);
            C_FontCalc.set_calcFont(B_Carton, null);
            C_FontCalc.set_calcFont(null, L_OrderPalletno);

            //키보드 객체 맨앞으로 불러오기
            E_InputBarcode.Focus();
            //커서 위치 지정
            E_InputBarcode.CursorPosition = E_InputBarcode.Text.Length;
        }

        //로그아웃
        public async void LogOut()
        {
            //confirm창
            var answer = await DisplayAlert("로그아웃", "로그아웃을 하시겠습니까?", "예", "아니요");
            // The logout call runs only when the user taps "예", the accept button; "아니요" leaves
            // the user on the page.
            if (answer)
            {
                LogoutActivity.Logout();
            }
        }
    }
}
