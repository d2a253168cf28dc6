/*
 * Shows the pallets of one inbound order and lets the user open a pallet, the defect list or the
 * order note. The constructor stores the order number, wires the header taps and pull-to-refresh,
 * then calls Make_InPallet. Make_InPallet loads the order note into Note_Editor and binds a
 * per-pallet summary to LV_Inpallet_Data, and it runs again after the note or add-defect popup
 * returns true. Selecting a row pushes the defect page for the '기타처리' row and the product check
 * page for any other row. Database exceptions and popups that return false lead to ErrorPage.
 */
using System;
using Xamarin.Forms;
using MySqlConnector;
using System.Collections.Generic;
using MiroLor.ModelCS;
using MiroLor.CustomCS;
using Xamarin.CommunityToolkit.Extensions;

namespace MiroLor
{
    public partial class View_Pallet : ContentPage
    {
        /// <summary>
        /// Reused on every reload: Make_InPallet clears and refills this same instance, then binds
        /// it again. Because it is the same reference, callers null ItemsSource first so the new
        /// assignment counts as a changed value and the rows redraw.
        /// </summary>
        public List<View_InList> V_InPalletList = new List<View_InList>();
        /// <summary>
        /// Scopes every query on this page and is passed to each page or popup opened from here.
        /// </summary>
        public string OrderNo = string.Empty;

        [Obsolete]
        public View_Pallet(string orderno_p)
        {
            InitializeComponent();

            this.OrderNo = orderno_p;
			// Kept in the shared User_Constants as well as on this page.
			User_Constants.g_OrderNo = orderno_p;

            L_Id.Text = User_Constants.Uid;
            I_UserImg.Source = User_BindingData.uUserImgURL;
            L_Logout.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => LogOut()) });
            Note_Click.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Note_Write()) });
            this.L_Orderno.Text = OrderNo;
            // Make_InPallet has no await on its success path, so it finishes before this command
            // returns; the spinner is stopped first and ItemsSource is nulled so rebinding the
            // same list takes effect.
            this.LV_Inpallet_Data.RefreshCommand = new Command(() =>
            {
                LV_Inpallet_Data.IsRefreshing = false;
                LV_Inpallet_Data.ItemsSource = null;
                Make_InPallet();
            });
            Make_InPallet();
        }
        public async void Note_Write()
        {
            // A true result reloads the page, which also reads the note text back into
            // Note_Editor.
            if ((bool)await Navigation.ShowPopupAsync(new Pop_Note(this.OrderNo)))
            {
                Make_InPallet();
            }
            else
            {
                await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Network, Common_Datas.Pop_Page, Common_Datas.Pop_Err));
            }
        }
        /// <summary>
        /// Runs two queries, opening and closing the connection around each. There is no await in
        /// the try block, so all database work runs on the caller's thread and the list is bound
        /// before the method returns.
        /// </summary>
        public async void Make_InPallet()
        {
            string s_InPalletNo;
            string s_InPalletQ;
            string s_InCheckQ;
            string s_InCarton;
            string s_InRate;
            string s_SearchQuery;

            s_InPalletNo = string.Empty;
            s_InPalletQ = string.Empty;
            s_InCheckQ = string.Empty;
            s_InCarton = string.Empty;
            s_InRate = string.Empty;
            s_SearchQuery = string.Empty;

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                //-- 입고 Notes ----------------------------------------------------------
                conn.Open();

                s_SearchQuery = string.Empty;
                s_SearchQuery += " SELECT ";
                s_SearchQuery += "  notes ";
                s_SearchQuery += " FROM ";
                s_SearchQuery += "  o_innotes ";
                s_SearchQuery += " WHERE ";
                s_SearchQuery += "  orderno = @orderno ";

                MySqlCommand cmd1 = new MySqlCommand(s_SearchQuery, conn);
                cmd1.Parameters.AddWithValue("@orderno", OrderNo);
                MySqlDataReader rdr1 = cmd1.ExecuteReader();

                // If the order has several note rows, the loop leaves the last one read in the
                // editor; with none, the editor is cleared.
                if (rdr1.HasRows)
                {
                    while (rdr1.Read())
                    {
                        Note_Editor.Text = rdr1["notes"].ToString();
                    }
                }
                else
                {
                    Note_Editor.Text = "";
                }
                // Closing the connection also ends rdr1, so the connection can be reopened for the
                // second query.
                conn.Close();
                //-- 입고 Notes ----------------------------------------------------------

                //-- 팔렛트 리스트 ----------------------------------------------------------
                conn.Open();

                s_SearchQuery = string.Empty;

                // The innermost branch sums each pallet from o_inchecklist left-joined to
                // o_inlist: expected quantity, checked quantity, cartons, summed state_gb and one
                // worker. The o_inaddlist branch adds per-pallet quantities with the other columns
                // NULL, and the middle GROUP BY merges both, so checkq is the checked plus added
                // quantity.
                s_SearchQuery += "SELECT palletno, palletq, checkq, carton, rate ";
                s_SearchQuery += "FROM( ";
                s_SearchQuery += "SELECT palletno, palletq, SUM(checkq) AS checkq, carton, ";
                // Example: palletq 40, checkq 30, state_gb 0 gives ROUND(30/40*100) = 75, so
                // '작업(75%)'; the same numbers with state_gb above 0 give '완료(75%)'. State 0 with
                // no counted quantity and no worker gives '미작업'. Otherwise no branch matches and
                // rate is NULL, which reads back as an empty string.
                s_SearchQuery += "case ";
                s_SearchQuery += "when state_gb = 0 AND SUM(checkq) > 0 then CONCAT('작업(',ROUND(SUM(checkq)/palletq*100),'%)') ";
                s_SearchQuery += "when state_gb = 0 AND USER IS NULL then '미작업' ";
                s_SearchQuery += "when state_gb > 0 then CONCAT('완료(',ROUND(SUM(checkq)/palletq*100),'%)') ";
                s_SearchQuery += "END AS rate ";
                s_SearchQuery += "FROM( ";
                s_SearchQuery += "SELECT MAX(a.worker) AS user, ";
                s_SearchQuery += "a.palletno, ";
                s_SearchQuery += "SUM(b.quantity) AS palletq, ";
                s_SearchQuery += "SUM(IFNULL(a.quantity, 0)) AS checkq, ";
                s_SearchQuery += "SUM(ifnull(b.carton,0)) AS carton, ";
                s_SearchQuery += "SUM(b.state_gb) AS state_gb ";
                s_SearchQuery += "FROM o_inchecklist a ";
                s_SearchQuery += "LEFT JOIN o_inlist b ";
                s_SearchQuery += "ON a.idx = b.idx ";
                s_SearchQuery += "WHERE a.orderno = @orderno ";
                s_SearchQuery += "GROUP BY a.palletno ";
                s_SearchQuery += "UNION ALL ";
                s_SearchQuery += "SELECT NULL AS USER, palletno, NULL AS palletq, ";
                s_SearchQuery += "SUM(quantity) AS checkq, NULL AS carton, NULL AS state_gb ";
                s_SearchQuery += "FROM o_inaddlist ";
                s_SearchQuery += "WHERE orderno = @orderno ";
                s_SearchQuery += "GROUP BY palletno ";
                s_SearchQuery += ")a GROUP BY palletno ";
                s_SearchQuery += "UNION ALL ";
                // An aggregate with no GROUP BY always returns one row. When the order has no
                // defects, checkq is NULL, and with palletq also NULL, both comparisons in the
                // outer filter are NULL, so the row is dropped.
                s_SearchQuery += "SELECT '기타처리', NULL AS palletq, SUM(quantity) AS checkq, NULL AS carton, '완료' AS rate ";
                s_SearchQuery += "FROM o_defectlist ";
                s_SearchQuery += "WHERE orderno = @orderno ";
                // Drops rows where both expected and counted quantities are zero. A NULL side
                // never passes its comparison, so the other side decides.
                s_SearchQuery += ")a WHERE(palletq <> 0 OR checkq <> 0) ";
                s_SearchQuery += "GROUP BY palletno ";

                MySqlCommand cmd = new MySqlCommand(s_SearchQuery, conn);
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                MySqlDataReader rdr = cmd.ExecuteReader();

                V_InPalletList.Clear();

                while (rdr.Read())
                {
                    // A NULL column arrives as DBNull, whose ToString is an empty string, before
                    // uSTR2INTSTR sees it. The rate text is used as returned.
                    s_InPalletNo = User_BindingData.uSTR2INTSTR(rdr["palletno"].ToString());
                    s_InPalletQ = User_BindingData.uSTR2INTSTR(rdr["palletq"].ToString());
                    s_InCheckQ = User_BindingData.uSTR2INTSTR(rdr["checkq"].ToString());
                    s_InCarton = User_BindingData.uSTR2INTSTR(rdr["carton"].ToString());
                    s_InRate = rdr["rate"].ToString();

                    // Only the pallet fields are filled; the first four constructor arguments are
                    // left empty.
                    V_InPalletList.Add(new View_InList("", "", "", "", s_InPalletNo, s_InPalletQ, s_InCheckQ, s_InCarton, s_InRate));
                }

                LV_Inpallet_Data.ItemsSource = V_InPalletList;

                conn.Close();
            }
            catch (Exception e)
            {
                // The network state and the exception text, with single quotes turned into spaces,
                // go to ErrorPage.
                bool network = Common_Datas.Network_Check();

                await Navigation.PushAsync(new ErrorPage(network, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, e.ToString().Replace("'", " ")));
            }
            // Reached on both paths; after an exception it is the only Close that runs.
            conn.Close();
        }
        [Obsolete]
        private void LV_Inpallet_Data_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            string s_InPalletNo;
            string s_InRate;

            s_InPalletNo = string.Empty;

            // Clearing SelectedItem below raises this handler again with no selection. This check
            // makes that second call do nothing and lets the same row be tapped again.
            if (((ListView)sender).SelectedItem != null)
            {
                s_InPalletNo = ((View_InList)e.SelectedItem).InPalletNo.ToString();
                ((ListView)sender).SelectedItem = null;

                // The defect summary row carries this label as its palletno, so it opens the
                // defect page instead of a pallet.
                if (s_InPalletNo.Equals("기타처리"))
                {
                    Navigation.PushAsync(new View_Defect(OrderNo));
                }
                else
                {
                    // e.SelectedItem still holds the tapped row even though the list selection was
                    // cleared above.
                    s_InRate = ((View_InList)e.SelectedItem).InRate.ToString();
                    Navigation.PushAsync(new View_ProductCheck(OrderNo, s_InPalletNo, s_InRate));
                }
            }
        }
        [Obsolete]
        protected override bool OnBackButtonPressed()
        {
            // Replaces the whole navigation stack with a new main page; returning true stops the
            // default back navigation.
            Application.Current.MainPage = new NavigationPage(new MainPage());
            return true;
        }
        private async void B_DefectList_Clicked(object sender, EventArgs e)
        {
            string s_SearchQuery;
            s_SearchQuery = string.Empty;

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                conn.Open();

                // Only tests whether the order has any defect rows. If it has, the defect list
                // opens; if not, the add-defect popup opens directly.
                s_SearchQuery = "SELECT * FROM o_defectlist WHERE orderno = @orderno";
                MySqlCommand cmd = new MySqlCommand(s_SearchQuery, conn);
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                MySqlDataReader rdr = cmd.ExecuteReader();

                if (rdr.HasRows)
                {
                    Go_View_Defect();
                }
                else
                {
                    Go_Pop_AddDefect();
                }

                conn.Close();
            }
            catch (Exception d)
            {
                bool network = Common_Datas.Network_Check();
                await Navigation.PushAsync(new ErrorPage(network, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, d.ToString().Replace("'", " ")));
            }
            conn.Close();
        }
        public async void Go_View_Defect()
        {
            await Navigation.PushAsync(new View_Defect(OrderNo));
        }
        public async void Go_Pop_AddDefect()
        {
            // Shows the list's spinner while the popup is open. The success branch clears it after
            // reloading.
            LV_Inpallet_Data.IsRefreshing = true;

            // A true result nulls ItemsSource and reloads the list. Any other result opens
            // ErrorPage with the shared Pop_ values.
            if ((bool)await Navigation.ShowPopupAsync(new Pop_AddDefect(OrderNo, "")))
            {
                LV_Inpallet_Data.ItemsSource = null;
                Make_InPallet();
                LV_Inpallet_Data.IsRefreshing = false;
            }
            else
            {
                await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Network, Common_Datas.Pop_Page, Common_Datas.Pop_Err));
            }
        }
        public void Image_Pop()
        {
            Navigation.ShowPopup(new Pop_Image(User_BindingData.uUserImgURL));
        }
        public async void LogOut()
        {
            // Only the confirming button calls Logout; declining leaves the page as it is.
            if (await DisplayAlert("로그아웃", "로그아웃을 하시겠습니까?", "예", "아니요"))
            {
                LogoutActivity.Logout();
            }
        }
    }
}
