/*
 * Shows how much defect quantity one order has, per barcode and split into three defect
 * categories, and lets the user sort that list and record or edit entries through popups. The
 * constructor sets the header labels and the pull-to-refresh command, then loads the list with
 * Make_Defect. A barcode can come from the entry, from the camera page through the shared
 * User_Constants.GetBarcode (read in OnAppearing), or from tapping a row. In each case
 * Select_Defect decides between Pop_SaveDefect, for a barcode the order already has, and
 * Pop_AddDefect, for a new one. A popup that returns true triggers a full reload; false opens
 * ErrorPage with the values held in Common_Datas.Pop_*.
 */
using MiroLor.ModelCS;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class View_Defect : ContentPage
    {
        //변수
        public string OrderNo = string.Empty;

        /// <summary>
        /// Filled by Select_Defect from the last matching row and read straight after it to build
        /// Pop_SaveDefect; when no row matches, the values from the previous lookup stay in place.
        /// </summary>
        public string ProdName = string.Empty;
        public string Shape = string.Empty;

        /// <summary>
        /// Rows in query order, rebuilt by Make_Defect; the sort handler binds new ordered copies,
        /// so this list itself is never reordered.
        /// </summary>
        public List<View_InDefectList> V_InDefectList = new List<View_InDefectList>();

        [Obsolete]
        public View_Defect(string orderno)
        {
            InitializeComponent();

            OrderNo = orderno;

            L_Id.Text = User_Constants.Uid;
            I_UserImg.Source = User_BindingData.uUserImgURL;

            L_Logout.GestureRecognizers.Add(new TapGestureRecognizer((view) =>
            {
                LogOut();
            }));

            L_OrderPalletno.Text = OrderNo + " - 기타처리";

            // Make_Defect is async void, but its only await sits in the catch block, so on success
            // the whole query runs before IsRefreshing is set back to false.
            LV_Indefect_Data.RefreshCommand = new Command(() =>
            {
                LV_Indefect_Data.IsRefreshing = true;
                // ItemsSource is set back to the same list instance afterwards, and assigning an
                // equal reference does not count as a change, so clearing it first makes the
                // ListView rebind to the reloaded rows.
                LV_Indefect_Data.ItemsSource = null;
                Make_Defect();
                LV_Indefect_Data.IsRefreshing = false;
            });

            // Starts with no ▲/▼ on any header button, matching the unsorted query order.
            Text_Replace();

            Make_Defect();
            // Clears any barcode left in the shared field by another page, so OnAppearing does not
            // treat it as a fresh scan.
            User_Constants.GetBarcode = string.Empty;
        }

        //입고품목 불러오기
        public async void Make_Defect()
        {
            //변수
            string inBarcode = string.Empty;
            string inProdname = string.Empty;
            string inDefect_0 = string.Empty;
            string inDefect_1 = string.Empty;
            string inDefect_2 = string.Empty;

            int inListCount = 0;
            int inDeSum = 0;
            int inD0 = 0;
            int inD1 = 0;
            int inD2 = 0;

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                conn.Open();
                MySqlCommand cmd;
                string sql;
                MySqlDataReader rdr;

                //주문품목에 코드가 없는 품목이나 기타처리에 기입된 품목의 순정 값을 가져옴
                //group by
                sql = "SELECT a.barcode, b.prodname, b.shape, " +
                    "SUM(if(a.defect_gb = 0, a.quantity, 0)) AS defect_0," +
                    "SUM(if(a.defect_gb = 1, a.quantity, 0)) AS defect_1," +
                    "SUM(if(a.defect_gb = 2, a.quantity, 0)) AS defect_2 " +
                    "FROM o_defectlist a LEFT JOIN c_product b ON a.barcode = b.barcode WHERE orderno = @orderno GROUP BY barcode";

                cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                rdr = cmd.ExecuteReader();

                // Emptied before reading so repeated loads (refresh, after popups) do not
                // duplicate rows.
                V_InDefectList.Clear();
                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        inBarcode = rdr["barcode"].ToString();
                        inProdname = rdr["prodname"].ToString();
                        // The three values are parsed back below with AllowThousands, so a grouped
                        // string such as "1,200" still converts to 1200.
                        inDefect_0 = User_BindingData.uSTR2INTSTR(rdr["defect_0"].ToString());
                        inDefect_1 = User_BindingData.uSTR2INTSTR(rdr["defect_1"].ToString());
                        inDefect_2 = User_BindingData.uSTR2INTSTR(rdr["defect_2"].ToString());

                        V_InDefectList.Add(new View_InDefectList(inBarcode, inProdname, inDefect_0, inDefect_1, inDefect_2));
                        inListCount += 1;
                        // Running totals: a row with 3, 0, 5 adds 8 to the overall sum and 3, 0
                        // and 5 to the per-category sums, while inListCount counts grouped
                        // barcodes, not individual defect rows.
                        inDeSum += (int.Parse(inDefect_0, System.Globalization.NumberStyles.AllowThousands) + int.Parse(inDefect_1, System.Globalization.NumberStyles.AllowThousands) + int.Parse(inDefect_2, System.Globalization.NumberStyles.AllowThousands));
                        inD0 += int.Parse(inDefect_0, System.Globalization.NumberStyles.AllowThousands);
                        inD1 += int.Parse(inDefect_1, System.Globalization.NumberStyles.AllowThousands);
                        inD2 += int.Parse(inDefect_2, System.Globalization.NumberStyles.AllowThousands);
                    }
                }
                // With no rows every summary label shows 0 and the list binds empty.
                L_Count.Text = inListCount.ToString();
                L_Defect.Text = inDeSum.ToString();
                L_Defect_0.Text = inD0.ToString();
                L_Defect_1.Text = inD1.ToString();
                L_Defect_2.Text = inD2.ToString();

                LV_Indefect_Data.ItemsSource = V_InDefectList;

                conn.Close();
            }
            catch (Exception e)
            {
                // Reports the network state, this method's full name and the exception text with
                // single quotes turned into spaces to ErrorPage.
                bool network = Common_Datas.Network_Check();
                await Navigation.PushAsync(new ErrorPage(network, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, e.ToString().Replace("'", " ")));
            }
            // Runs on both the success and the error path, so the connection is closed even when
            // the query throws.
            conn.Close();
        }

        //버튼 정렬용
        private void ListView_Sorting_Clicked(object sender, EventArgs e)
        {
            // The text is captured before Text_Replace, so it still holds the clicked button's
            // arrow, while every other header loses its arrow; only the clicked column ends up
            // marked.
            string ClickType = ((Button)sender).Text;
            Text_Replace();
            //if문이 3번씩 반복되는데, 이게 하나의 버튼에만 ㅇ 이 붙어서 다 입력해줌
            if (ClickType.Contains("바코드"))
            {
                if (ClickType.Contains("▲"))
                {
                    ClickType = ClickType.Replace("▲", "▼");
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderByDescending(x => x.InBarcode).ToList();
                }
                else if (ClickType.Contains("▼"))
                {
                    ClickType = ClickType.Replace("▼", "▲");
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderBy(x => x.InBarcode).ToList();
                }
                else
                {
                    ClickType += " ▲";
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderBy(x => x.InBarcode).ToList();
                }
                B_Barcode.Text = ClickType;
            }
            else if (ClickType.Contains("품목명"))
            {
                if (ClickType.Contains("▲"))
                {
                    ClickType = ClickType.Replace("▲", "▼");
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderByDescending(x => x.InProdname).ToList();
                }
                else if (ClickType.Contains("▼"))
                {
                    ClickType = ClickType.Replace("▼", "▲");
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderBy(x => x.InProdname).ToList();
                }
                else
                {
                    ClickType += " ▲";
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderBy(x => x.InProdname).ToList();
                }
                B_Prodname.Text = ClickType;
            }
            else if (ClickType.Contains("불량"))
            {
                if (ClickType.Contains("▲"))
                {
                    ClickType = ClickType.Replace("▲", "▼");
                    // Defect counts are stored as strings, so they are parsed to int for the key;
                    // this makes 10 sort after 9 rather than before it.
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderByDescending(x => int.Parse(x.InDefect_0, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                else if (ClickType.Contains("▼"))
                {
                    ClickType = ClickType.Replace("▼", "▲");
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderBy(x => int.Parse(x.InDefect_0, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                else
                {
                    ClickType += " ▲";
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderBy(x => int.Parse(x.InDefect_0, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                B_Defect_0.Text = ClickType;
            }
            else if (ClickType.Contains("파손"))
            {
                if (ClickType.Contains("▲"))
                {
                    ClickType = ClickType.Replace("▲", "▼");
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderByDescending(x => int.Parse(x.InDefect_1, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                else if (ClickType.Contains("▼"))
                {
                    ClickType = ClickType.Replace("▼", "▲");
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderBy(x => int.Parse(x.InDefect_1, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                else
                {
                    ClickType += " ▲";
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderBy(x => int.Parse(x.InDefect_1, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                B_Defect_1.Text = ClickType;
            }
            else if (ClickType.Contains("식검"))
            {
                if (ClickType.Contains("▲"))
                {
                    ClickType = ClickType.Replace("▲", "▼");
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderByDescending(x => int.Parse(x.InDefect_2, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                else if (ClickType.Contains("▼"))
                {
                    ClickType = ClickType.Replace("▼", "▲");
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderBy(x => int.Parse(x.InDefect_2, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                else
                {
                    ClickType += " ▲";
                    LV_Indefect_Data.ItemsSource = V_InDefectList.OrderBy(x => int.Parse(x.InDefect_2, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                B_Defect_2.Text = ClickType;
            }

            // Called for all five header buttons, because any of their texts may have just
            // changed.
            C_FontCalc.set_calcFont(B_Barcode, null);
            C_FontCalc.set_calcFont(B_Prodname, null);
            C_FontCalc.set_calcFont(B_Defect_0, null);
            C_FontCalc.set_calcFont(B_Defect_1, null);
            C_FontCalc.set_calcFont(B_Defect_2, null);
        }

        //버튼 텍스트 ▲▼ 제거
        public void Text_Replace()
        {
            // Strips both arrow characters from every header; the space added before the arrow is
            // left in place.
            B_Barcode.Text = B_Barcode.Text.Replace("▲", "");
            B_Barcode.Text = B_Barcode.Text.Replace("▼", "");
            B_Prodname.Text = B_Prodname.Text.Replace("▲", "");
            B_Prodname.Text = B_Prodname.Text.Replace("▼", "");
            B_Defect_0.Text = B_Defect_0.Text.Replace("▲", "");
            B_Defect_0.Text = B_Defect_0.Text.Replace("▼", "");
            B_Defect_1.Text = B_Defect_1.Text.Replace("▲", "");
            B_Defect_1.Text = B_Defect_1.Text.Replace("▼", "");
            B_Defect_2.Text = B_Defect_2.Text.Replace("▲", "");
            B_Defect_2.Text = B_Defect_2.Text.Replace("▼", "");
        }

        /// <summary>
        /// Opens View_Pallet for the same order and returns true, which cancels the default back
        /// navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Navigation.PushAsync(new View_Pallet(OrderNo));
            return true;
        }
        #region 행클릭이벤트

        //추가 버튼 클릭시 팝업출력
        private async void B_Check_Add_Clicked(object sender, EventArgs e)
        {
            // The popup receives whatever is in the entry, even an empty string; IsRefreshing is
            // reset only on the success path.
            LV_Indefect_Data.IsRefreshing = true;

            bool network = (bool)await Navigation.ShowPopupAsync<Object>(new Pop_AddDefect(OrderNo, E_InputBarcode.Text));
            if (network)
            {
                Text_Replace();

                LV_Indefect_Data.ItemsSource = null;

                Make_Defect();
                LV_Indefect_Data.IsRefreshing = false;
            }
            else
            {
                await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Network, Common_Datas.Pop_Page, Common_Datas.Pop_Err));
            }
        }

        #endregion 행클릭이벤트

        #region 바코드스캔

        private async void B_BarcodeScan_Clicked(object sender, EventArgs e)
        {
            //스캐너 시작
            User_Constants.GetBarcode = string.Empty;
            // The field is cleared before the scanner opens, so when this page appears again
            // OnAppearing only acts on a value set while the scanner was showing.
            await Navigation.PushModalAsync(new View_BarCodeCam());
        }

        #endregion 바코드스캔

        #region 엔트리스캔

        [Obsolete]
        private async void B_Check_Clicked(object sender, EventArgs e)
        {
            LV_Indefect_Data.IsRefreshing = true;

            bool network = false;
            // True means the order already has defect rows for this barcode, so the edit popup
            // gets the product name and shape just read; otherwise the add popup is shown. The
            // entry is cleared only on the edit path.
            if (Select_Defect(E_InputBarcode.Text))
            {
                network = (bool)await Navigation.ShowPopupAsync<Object>(new Pop_SaveDefect(OrderNo, E_InputBarcode.Text, ProdName, Shape));
                E_InputBarcode.Text = "";
            }
            else
            {
                network = (bool)await Navigation.ShowPopupAsync<Object>(new Pop_AddDefect(OrderNo, E_InputBarcode.Text));
            }

            if (network)
            {
                Text_Replace();

                LV_Indefect_Data.ItemsSource = null;

                Make_Defect();
                LV_Indefect_Data.IsRefreshing = false;
            }
            else
            {
                await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Network, Common_Datas.Pop_Page, Common_Datas.Pop_Err));
            }
        }

        //바코드로 품명 찾기
        public bool Select_Defect(string barcode_p)
        {
            //변수
            string sql = string.Empty;
            // Reports whether the order already has defect rows for the barcode, and stores the
            // product name and shape as a side effect.
            bool found = false;

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                conn.Open();
                MySqlCommand cmd;
                MySqlDataReader rdr;

                //주문품목에 코드가 없는 품목이나 기타처리에 기입된 품목의 순정 값을 가져옴
                //group by
                sql = "SELECT b.prodname, b.shape FROM o_defectlist a LEFT JOIN c_product b ON a.barcode = b.barcode " +
                    "WHERE orderno = @orderno AND a.barcode = @barcode GROUP BY orderno, a.barcode";
                cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                cmd.Parameters.AddWithValue("@barcode", barcode_p);
                rdr = cmd.ExecuteReader();

                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        // prodname is empty when the barcode has no product record, because of the
                        // LEFT JOIN.
                        ProdName = rdr["prodname"].ToString();
                        Shape = rdr["shape"].ToString();
                    }
                    found = true;
                }

                conn.Close();
            }
            catch (Exception e)
            {
                bool network = Common_Datas.Network_Check();
                // On failure the ErrorPage push is not awaited and found stays false, so callers
                // continue down their "new barcode" path.
                Navigation.PushAsync(new ErrorPage(network, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, e.ToString().Replace("'", " ")));
            }
            conn.Close();
            return found;
        }

        [Obsolete]
        private async void LV_Indefect_Data_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The handler also fires when the selection is cleared, with a null item.
            if (e.SelectedItem == null) return;
            string barcode = ((View_InDefectList)e.SelectedItem).InBarcode.ToString();
            string prodname = ((View_InDefectList)e.SelectedItem).InProdname.ToString();

            LV_Indefect_Data.IsRefreshing = true;

            // Called only to refresh Shape; the return value is ignored and the name comes from
            // the selected row rather than from ProdName.
            Select_Defect(barcode);
            bool network = (bool)await Navigation.ShowPopupAsync<Object>(new Pop_SaveDefect(OrderNo, barcode, prodname, Shape));

            if (network)
            {
                Text_Replace();

                LV_Indefect_Data.ItemsSource = null;

                Make_Defect();
                LV_Indefect_Data.IsRefreshing = false;
            }
            else
            {
                await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Network, Common_Datas.Pop_Page, Common_Datas.Pop_Err));
            }
        }

        //엔트리 엔터시 실행
        private void E_InputBarcode_Completed(object sender, EventArgs e)
        {
            // B_Check_Clicked is async void and returns at its first await, so this field is
            // cleared while the popup is still open; that handler reads the entry text, not this
            // field.
            User_Constants.GetBarcode = E_InputBarcode.Text;
            B_Check_Clicked(sender, e);
            User_Constants.GetBarcode = string.Empty;
        }

        //포커스 들어올때마다 검사
        protected override void OnAppearing()
        {
            // A non-empty value here, such as one left while the scanner page was showing, is
            // copied into the entry and processed once, then cleared so a later appearance does
            // not process it again.
            if (!string.IsNullOrEmpty(User_Constants.GetBarcode))
            {
                E_InputBarcode.Text = User_Constants.GetBarcode;
                // B_Check_Run runs synchronously up to its popup await, so it reads GetBarcode
                // before the clear on the next line. In the add case it passes the entry text,
                // which was just set to the same value.
                B_Check_Run();
                User_Constants.GetBarcode = string.Empty;
            }
        }

        [Obsolete]
        public async void B_Check_Run()
        {
            bool network = false;

            // Guards against an empty shared barcode, since this method can be called outside
            // OnAppearing.
            if (!string.IsNullOrEmpty(User_Constants.GetBarcode))
            {
                {
                    LV_Indefect_Data.IsRefreshing = true;

                    if (Select_Defect(User_Constants.GetBarcode))
                    {
                        network = (bool)await Navigation.ShowPopupAsync<Object>(new Pop_SaveDefect(OrderNo, User_Constants.GetBarcode, ProdName, Shape));
                        User_Constants.GetBarcode = string.Empty;
                    }
                    else
                    {
                        network = (bool)await Navigation.ShowPopupAsync<Object>(new Pop_AddDefect(OrderNo, E_InputBarcode.Text));
                    }

                    if (network)
                    {
                        Text_Replace();

                        LV_Indefect_Data.ItemsSource = null;

                        Make_Defect();
                        LV_Indefect_Data.IsRefreshing = false;
                    }
                    else
                    {
                        await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Network, Common_Datas.Pop_Page, Common_Datas.Pop_Err));
                    }
                }
            }
        }

        #endregion 엔트리스캔

        #region 공통 로그아웃, 팝업 구간

        //이미지 팝업
        public void Image_Pop()
        {
            // Shows Pop_Image with the current user's image URL.
            Navigation.ShowPopup(new Pop_Image(User_BindingData.uUserImgURL));
        }

        //로그아웃
        public async void LogOut()
        {
            // LogoutActivity.Logout runs only when the user confirms with "예"; cancelling leaves
            // the page unchanged.
            bool answer = await DisplayAlert("로그아웃", "로그아웃을 하시겠습니까?", "예", "아니요");

            if (answer == true)
            {
                LogoutActivity.Logout();
            }
        }

        #endregion 공통 로그아웃, 팝업 구간
    }
}
