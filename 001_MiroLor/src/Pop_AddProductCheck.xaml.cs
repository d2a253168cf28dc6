/*
 * Searches active products by a text fragment, lets the user pick one and enter a quantity, then
 * records that quantity against the popup's order and pallet. The search box, search button and
 * scan button all lead into Get_ProductData, which fills SearchList. Add_Clicked then adds the
 * quantity to a matching o_inchecklist row, or else updates or inserts an o_inaddlist row, logs it
 * and dismisses with true. On any database exception, both methods store error details in
 * Common_Datas and dismiss with false. User_Constants.GetBarcode is shared state: the constructor
 * reads it, and both Add_Clicked and the close button clear it.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MiroLor.ModelCS;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pop_AddProductCheck : Popup
    {
        /// <summary>
        /// Backing list for SearchList, cleared and refilled in place by Get_ProductData.
        /// </summary>
        public List<View_SearchList> V_SearchList = new List<View_SearchList>();

        public string OrderNo = string.Empty;
        public string PalletNo = string.Empty;

        /// <summary>
        /// barcode_p only prefills the search box. An automatic search runs only when
        /// User_Constants.GetBarcode is non-empty, and it searches that value, not barcode_p.
        /// Otherwise a non-empty barcode_p focuses the search button so the user confirms the term,
        /// and an empty one focuses the search box.
        /// </summary>
        public Pop_AddProductCheck(string orderno_p, string palletno_p, string barcode_p)
        {
            InitializeComponent();

            OrderNo = orderno_p;
            PalletNo = palletno_p;
            E_SearchStr.Text = barcode_p;

            L_Orderno.Text = OrderNo;

            if (!string.IsNullOrEmpty(User_Constants.GetBarcode))
            {
                Get_ProductData(User_Constants.GetBarcode);
                // The list is already loaded here, so focus goes straight to the quantity entry.
                E_AddQ.Focus();
                E_AddQ.CursorPosition = E_AddQ.MaxLength;
            }
            else
            {
                if (!string.IsNullOrEmpty(barcode_p))
                {
                    DependencyService.Get<IMessage>().ShortAlert($"검색어를 확인하고 검색하세요.");
                    E_SearchStr.Text = barcode_p;
                    B_Search.Focus();
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert($"제품을 검색하세요.");
                    E_SearchStr.Focus();
                    E_SearchStr.CursorPosition = E_SearchStr.MaxLength;
                }                
            }
        }

        private void Search_Clicked(object sender, EventArgs e)
        {
            Get_ProductData(E_SearchStr.Text);
        }

        /// <summary>
        /// Matches str as a substring (wrapped in % wildcards) against barcode, prodcode, prodname
        /// and shape of rows whose gb is 'YES'; for example "12" matches barcode "A1234". An empty
        /// str becomes "%%" and matches every such row. The list is replaced only when rows come
        /// back; with no match the previous results stay on screen and an alert is shown.
        /// </summary>
        public void Get_ProductData(string str)
        {
            string Query = string.Empty;
            string get_barcode = string.Empty;
            string get_prodcode = string.Empty;
            string get_prodname = string.Empty;
            string get_shape = string.Empty;

            MySqlConnection Conn_Check = new MySqlConnection(Common_Datas.connStr);

            try
            {
                Conn_Check.Open();

                Query = "SELECT barcode, prodcode, prodname, shape " +
                        "FROM c_product WHERE gb = 'YES' AND (barcode LIKE @str OR prodcode LIKE @str OR prodname LIKE @str OR shape LIKE @str)";

                MySqlCommand PCmd = new MySqlCommand(Query, Conn_Check);
                // One parameter serves all four LIKE clauses.
                PCmd.Parameters.AddWithValue("@str", $"%{str}%");

                MySqlDataReader PCR = PCmd.ExecuteReader();
                if (PCR.HasRows)
                {
                    // List<T> raises no change notifications, so the view only picks up the new
                    // rows because ItemsSource is detached here and assigned again after the loop.
                    SearchList.ItemsSource = null;
                    V_SearchList.Clear();
                    while (PCR.Read())
                    {
                        get_barcode = PCR["barcode"].ToString();
                        get_prodcode = PCR["prodcode"].ToString();
                        get_prodname = PCR["prodname"].ToString();
                        get_shape = PCR["shape"].ToString();

                        V_SearchList.Add(new View_SearchList(
                            get_barcode,
                            get_prodcode,
                            get_prodname,
                            get_shape
                            ));
                    }
                    SearchList.ItemsSource = V_SearchList;
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert($"해당 품목이 없습니다.");
                }

                Conn_Check.Close();
            }
            catch (Exception ex)
            {
                // Error details are left in Common_Datas for code outside this popup; single
                // quotes in the exception text become spaces.
                Common_Datas.Pop_Network = Common_Datas.Network_Check();
                Common_Datas.Pop_Page = $"{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName}.{System.Reflection.MethodBase.GetCurrentMethod().Name}";
                Common_Datas.Pop_Err = $"{ex}".Replace("'", " ");

                Conn_Check.Close();

                // Dismiss(false) marks failure; the success paths and the close button dismiss
                // with true.
                this.Dismiss(false);
            }

            Conn_Check.Close();
        }

        private void E_SearchStr_Completed(object sender, EventArgs e)
        {
            Get_ProductData(E_SearchStr.Text);
        }

        private MySqlCommand Item_Command(string query, MySqlConnection conn, string barcode)
        {
            MySqlCommand cmd = new MySqlCommand(query, conn);
            cmd.Parameters.AddWithValue("@orderno", OrderNo);
            cmd.Parameters.AddWithValue("@palletno", PalletNo);
            cmd.Parameters.AddWithValue("@barcode", barcode);
            return cmd;
        }

        /// <summary>
        /// Checks run in order: a product is selected, the quantity is non-empty, contains no '.',
        /// and is not a bare '-'. A value such as "-3" passes and is added as -3. E_AddQ is read
        /// directly at each step, so a change between steps is picked up.
        /// </summary>
        private void Add_Clicked(object sender, EventArgs e)
        {
            string Query = string.Empty;
            string get_LogAction = string.Empty;

            MySqlConnection Conn_Check = new MySqlConnection(Common_Datas.connStr);

            if(SearchList.SelectedItem == null)
            {
                DependencyService.Get<IMessage>().ShortAlert($"품목을 선택해 주세요.");
            }
            else if (string.IsNullOrEmpty(E_AddQ.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert($"수량을 입력해 주세요.");
                E_AddQ.Focus();
            }
            else if (E_AddQ.Text.Contains("."))
            {
                DependencyService.Get<IMessage>().ShortAlert($".을 입력할 수 없습니다.");
                E_AddQ.Focus();
            }
            else if (E_AddQ.Text.Equals("-"))
            {
                DependencyService.Get<IMessage>().ShortAlert($"수량을 입력해 주세요.");
                E_AddQ.Focus();
            }
            else
            {
                int get_quantity = 0;
                string set_quantity = string.Empty;
                string get_barcode = ((View_SearchList)SearchList.SelectedItem).Search_Barcode.ToString();

                try
                {
                    Conn_Check.Open();

                    Query = "SELECT barcode FROM o_inchecklist WHERE orderno = @orderno " +
                            "AND palletno = @palletno " +
                            "AND barcode = @barcode";

                    // An o_inchecklist row for the same order, pallet and barcode takes priority;
                    // when it exists, o_inaddlist is not touched.
                    MySqlDataReader Check = Item_Command(Query, Conn_Check, get_barcode).ExecuteReader();
                    if (Check.HasRows)
                    {
                        DependencyService.Get<IMessage>().ShortAlert($"기존 입고검수리스트에 있는 품목입니다.");

                        // Closing the connection also ends the reader still open from the previous
                        // query, so the next command can run; the same close-and-reopen precedes
                        // each later query.
                        Conn_Check.Close();
                        Conn_Check.Open();

                        // IFNULL turns a null quantity into 0. The loop keeps the last value read,
                        // so with stored 5 and entered 3 the update writes 8.
                        Query = "SELECT IFNULL(quantity, 0) AS quantity FROM o_inchecklist " +
                                "WHERE orderno = @orderno AND palletno = @palletno AND barcode = @barcode GROUP BY orderno, palletno, barcode";

                        Check = Item_Command(Query, Conn_Check, get_barcode).ExecuteReader();
                        while (Check.Read())
                        {
                            get_quantity = int.Parse(Check["quantity"].ToString());
                        }

                        // int.Parse throws on text such as "1a", which lands in the catch block
                        // and dismisses with false.
                        get_quantity += int.Parse(E_AddQ.Text);

                        Conn_Check.Close();
                        Conn_Check.Open();

                        // Writes the same total to every row matching the three keys.
                        Query = "UPDATE o_inchecklist SET quantity = @quantity " +
                                "WHERE orderno = @orderno AND palletno = @palletno AND barcode = @barcode ";

                        MySqlCommand CheckCmd = Item_Command(Query, Conn_Check, get_barcode);
                        CheckCmd.Parameters.AddWithValue("@quantity", get_quantity.ToString());

                        Check = CheckCmd.ExecuteReader();

                        Conn_Check.Close();

                        LogActivity.Insert_Log($"{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName}", $"o_inchecklist 수정 / OrderNo : {OrderNo} / PalletNo : {PalletNo} / barcode_p : {get_barcode} / E_AddQ : {E_AddQ.Text}", null, null);

                        this.Dismiss(true);
                    }
                    else
                    {
                        Conn_Check.Close();
                        Conn_Check.Open();

                        // The same read-and-add logic runs for o_inaddlist; when no row exists, a
                        // new one is inserted with the entered quantity and the current
                        // User_Constants.Uid.
                        Query = "SELECT idx, orderno, palletno, barcode, quantity FROM o_inaddlist WHERE orderno = @orderno " +
                                "AND palletno = @palletno AND barcode = @barcode GROUP BY orderno, palletno, barcode";

                        Check = Item_Command(Query, Conn_Check, get_barcode).ExecuteReader();
                        if (Check.HasRows)
                        {
                            while (Check.Read())
                            {
                                get_quantity = int.Parse(Check["quantity"].ToString());
                            }
                            get_quantity += int.Parse(E_AddQ.Text);

                            Query = "UPDATE o_inaddlist SET quantity = @quantity " +
                                    "WHERE orderno = @orderno AND palletno = @palletno AND barcode = @barcode ";
                            set_quantity = get_quantity.ToString();

                            get_LogAction = "o_inaddlist 수정";
                        }
                        else
                        {
                            Query = "INSERT INTO o_inaddlist(orderno, palletno, barcode, quantity, user) " +
                                    "VALUES(@orderno, @palletno, @barcode, @quantity, @user)";
                            // On this path the raw entry text is passed through without int.Parse.
                            set_quantity = E_AddQ.Text;

                            get_LogAction = "o_inaddlist 생성";
                        }

                        Conn_Check.Close();
                        Conn_Check.Open();

                        MySqlCommand AddCmd = Item_Command(Query, Conn_Check, get_barcode);
                        AddCmd.Parameters.AddWithValue("@quantity", set_quantity);
                        // Added on both paths, but only the INSERT statement uses @user.
                        AddCmd.Parameters.AddWithValue("@user", User_Constants.Uid);

                        Check = AddCmd.ExecuteReader();

                        Conn_Check.Close();

                        DependencyService.Get<IMessage>().ShortAlert($"추가 했습니다.");

                        // The log records the entered amount, not the resulting total.
                        LogActivity.Insert_Log($"{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName}", $"{get_LogAction} / OrderNo : {OrderNo} / PalletNo : {PalletNo} / barcode_p : {get_barcode} / E_AddQ : {E_AddQ.Text}", null, null);

                        Conn_Check.Close();

                        this.Dismiss(true);
                    }
                }
                catch (Exception ex)
                {
                    Common_Datas.Pop_Network = Common_Datas.Network_Check();
                    Common_Datas.Pop_Page = $"{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName}.{System.Reflection.MethodBase.GetCurrentMethod().Name}";
                    Common_Datas.Pop_Err = $"{ex}".Replace("'", " ");

                    Conn_Check.Close();

                    this.Dismiss(false);
                }
            }

            // Also reached after a failed validation check, so GetBarcode is cleared on every Add
            // press, whatever the outcome.
            Conn_Check.Close();

            
            User_Constants.GetBarcode = string.Empty;
        }

        private void B_XBtn_Clicked(object sender, EventArgs e)
        {
            // Cleared so the next popup instance does not automatically search a stale barcode;
            // dismisses with true even though nothing was added.
            User_Constants.GetBarcode = string.Empty;

            this.Dismiss(true);
        }

        private void E_AddQ_Completed(object sender, EventArgs e)
        {
            // Pressing Enter in the quantity box runs the same checks and save as the Add button.
            Add_Clicked(sender, e);
        }

        private async void B_BarcodeScan_Clicked(object sender, EventArgs e)
        {
            // Waits for the scanner popup to close, then searches whatever value is left in
            // User_Constants.GetBarcode; an empty value matches every active product.
            await Navigation.ShowPopupAsync(new Pop_BarcodeScanner());
            Get_ProductData(User_Constants.GetBarcode);
        }

        private void LV_Data_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Only moves focus; Add_Clicked reads the chosen product from SearchList.SelectedItem.
            E_AddQ.Focus();
        }

    }
}
