/*
 * Shows the product check list for one order and pallet and lets the user check items by typed or
 * scanned barcode. Make_Check calls the ONi_Cal stored procedure, rebuilds V_InProductList and the
 * count and total labels, and binds the list to LV_Inproduct_Data. Every action that can change
 * data (barcode entry, list tap, add button, pull to refresh) opens a popup and, on a true result,
 * reloads through Make_Check. Barcodes from other pages arrive through the shared
 * User_Constants.GetBarcode, which this page reads and then clears. Header buttons sort a copy of
 * the loaded list, and B_Check_End_Clicked marks the pallet finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiroLor.ModelCS;
using Xamarin.CommunityToolkit.Extensions;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class View_ProductCheck : ContentPage
    {
        /// <summary>
        /// OrderNo and PalletNo are the key for every query and update on this page and are passed
        /// to each popup; they are set once in the constructor.
        /// </summary>
        public string OrderNo = string.Empty;
        public string PalletNo = string.Empty;
        /// <summary>
        /// Rate is only written to L_Status at construction; later Get_Rate calls do not go through
        /// this field.
        /// </summary>
        public string Rate = string.Empty;

        /// <summary>
        /// V_InProductList holds the rows in stored procedure order; Make_Check rebuilds it and
        /// B_Check_Gb searches it, while sorting binds new sorted lists and leaves this one
        /// unchanged.
        /// </summary>
        public List<View_InProductList> V_InProductList = new List<View_InProductList>();

        [Obsolete]
        public View_ProductCheck(string orderno_p, string palletno_p, string rate_p)
        {
            InitializeComponent();

            OrderNo = orderno_p;
            PalletNo = palletno_p;
            Rate = rate_p;

            L_Id.Text = User_Constants.Uid;

            I_UserImg.Source = User_BindingData.uUserImgURL;

            // A barcode left by another page is only placed in the entry box; GetBarcode is
            // cleared a few lines below, before OnAppearing runs, so it is not checked until the
            // user presses check or completes the entry.
            E_InputBarcode.Text = User_Constants.GetBarcode;

            // Tapping the logout label calls LogOut, which is not defined in this class.
            L_Logout.GestureRecognizers.Add(new TapGestureRecognizer((view) => {
                LogOut();
            }));

            L_OrderPalletno.Text = OrderNo + " - " + PalletNo;
            L_PalletNo.Text = PalletNo;
            L_Status.Text = Rate;

            // Pull to refresh clears the binding and reloads. Make_Check does no await before
            // binding its data, so the list is already filled when IsRefreshing is reset.
            LV_Inproduct_Data.RefreshCommand = new Command(() => {
                LV_Inproduct_Data.ItemsSource = null;
                Make_Check(); //상품 재목록
                LV_Inproduct_Data.IsRefreshing = false;
            });

            // Header arrows are stripped before the first load, so no header claims a sort order
            // that the unsorted list does not have.
            Text_Replace();
            Make_Check();

            User_Constants.GetBarcode = string.Empty;
            E_InputBarcode.Focus();
            // The cursor goes after any prefilled barcode so the user can extend it or press enter
            // on it.
            E_InputBarcode.CursorPosition = E_InputBarcode.Text.Length;
        }
        /// <summary>
        /// Reads one row per product from ONi_Cal(orderno, palletno) and sums in_q and check_q over
        /// all rows. With rows in_q 10 and 5 and check_q 4 and 0, L_Count shows 2, the in total is
        /// built from 15 and the check total from 4. On any exception it pushes ErrorPage with a
        /// network check result, the method name and the exception text.
        /// </summary>
        public async void Make_Check()
        {
            string shape = string.Empty;
            string barcode = string.Empty;
            string prodname = string.Empty;
            string in_q = string.Empty;
            string check_q = string.Empty;
            string main_q = string.Empty;
            string carton = string.Empty;
            string tname = string.Empty;

            int q = 0;
            int in_q_sum = 0;
            int check_q_sum = 0;

            MySqlConnector.MySqlConnection conn = new MySqlConnector.MySqlConnection(Common_Datas.connStr);
            try
            {
                conn.Open();
                MySqlConnector.MySqlCommand cmd = new MySqlConnector.MySqlCommand("CALL `ONi_Cal`(@orderno, @palletno)", conn);
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                cmd.Parameters.AddWithValue("@palletno", PalletNo);
                MySqlConnector.MySqlDataReader rdr = cmd.ExecuteReader();
                // The list is cleared only after ExecuteReader succeeds, so a failure while
                // opening or calling keeps the previous rows in memory.
                V_InProductList.Clear();
                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        shape = rdr["shape"].ToString();
                        barcode = rdr["barcode"].ToString();
                        prodname = rdr["prodname"].ToString();
                        in_q = rdr["in_q"].ToString();
                        check_q = rdr["check_q"].ToString();
                        main_q = User_BindingData.uSTR2INTSTR(rdr["main_q"].ToString());
                        carton = User_BindingData.uSTR2INTSTR(rdr["carton"].ToString());
                        tname = rdr["tname"].ToString();

                        // The totals parse the raw column text before in_q and check_q are
                        // replaced by their uSTR2INTSTR display form. A value int.Parse cannot
                        // read, such as an empty field, throws and sends the user to the error
                        // page.
                        in_q_sum = in_q_sum + int.Parse(in_q);
                        check_q_sum = check_q_sum + int.Parse(check_q);

                        // The display strings stored in the row are the ones the numeric sorts
                        // later read back with NumberStyles.AllowThousands.
                        in_q = User_BindingData.uSTR2INTSTR(rdr["in_q"].ToString());
                        check_q = User_BindingData.uSTR2INTSTR(rdr["check_q"].ToString());

                        V_InProductList.Add(new View_InProductList(shape, barcode, prodname, in_q, check_q, main_q, carton, tname));

                        q++;
                    }
                }
                // When the procedure returns no rows, the labels show 0 and an empty list is
                // bound.
                L_Count.Text = q.ToString();
                L_In_Q.Text = User_BindingData.uSTR2INTSTR(in_q_sum.ToString());
                L_Check_Q.Text = User_BindingData.uSTR2INTSTR(check_q_sum.ToString());
                LV_Inproduct_Data.ItemsSource = V_InProductList;
                conn.Close();
            }
            catch (Exception Ex)
            {
                bool network = Common_Datas.Network_Check();
                // Single quotes in the exception text are replaced with spaces before it reaches
                // ErrorPage.
                await Navigation.PushAsync(new ErrorPage(network, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, Ex.ToString().Replace("'", " ")));
            }
            conn.Close();
        }

        /// <summary>
        /// Opens the add popup with an empty barcode. On a true result it reloads the list, clears
        /// GetBarcode and calls Get_Rate; on any other result it shows ErrorPage with the shared
        /// Common_Datas.Pop_Network, Pop_Page and Pop_Err values.
        /// </summary>
        async void B_Check_Add_Clicked(object sender, EventArgs e)
        {
            LV_Inproduct_Data.IsRefreshing = true;
            var popupResult = await Navigation.ShowPopupAsync(new Pop_AddProductCheck(OrderNo, PalletNo, ""));
            if ((bool)popupResult == true)
            {
                LV_Inproduct_Data.ItemsSource = null;
                Make_Check();
                LV_Inproduct_Data.IsRefreshing = false;
                User_Constants.GetBarcode = string.Empty;

                Get_Rate();
            }
            else
            {
                await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Network, Common_Datas.Pop_Page, Common_Datas.Pop_Err));
            }
        }

        async void B_BarcodeScan_Clicked(object sender, EventArgs e)
        {
            // GetBarcode is cleared before the camera page opens, so OnAppearing acts only on a
            // barcode set while that page was showing.
            User_Constants.GetBarcode = string.Empty;    
            await Navigation.PushModalAsync(new View_BarCodeCam());
        }

        /// <summary>
        /// Runs when the page shows again, for example after the camera modal closes. A non-empty
        /// GetBarcode is checked once through B_Check_Gb and then cleared, so it is not checked
        /// again on the next appearance.
        /// </summary>
        protected override void OnAppearing()
        {
            if (!string.IsNullOrEmpty(User_Constants.GetBarcode))
            {
                B_Check_Gb();

                User_Constants.GetBarcode = string.Empty;
            }
        }

        /// <summary>
        /// Each header cycles its sort: no arrow sorts ascending and adds " ▲", ▲ switches to
        /// descending ▼, and ▼ switches back to ascending ▲. Only the tapped header keeps an arrow.
        /// </summary>
        void ListView_Sorting_Clicked(object sender, EventArgs e)
        {
            // The tapped text is read before Text_Replace strips the arrows, so the current
            // direction is still known. For example, a tap on the carton header showing ▲ clears
            // all arrows and then sets that header to ▼ with a descending carton sort.
            string sortstring = ((Button)sender).Text;
            Text_Replace();

            // The keywords are tested in this order, so a header text holding two of them takes
            // the first matching branch.
            if (sortstring.Contains("바코드"))
            {
                if (sortstring.Contains("▲"))
                {
                    sortstring = sortstring.Replace("▲", "▼");
                    // Barcode and product name sort as text; the quantity columns below sort as
                    // numbers.
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderByDescending(x => x.PBarcode).ToList();

                }
                else if (sortstring.Contains("▼"))
                {
                    sortstring = sortstring.Replace("▼", "▲");
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderBy(x => x.PBarcode).ToList();
                }
                else
                {
                    sortstring = sortstring + " ▲";
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderBy(x => x.PBarcode).ToList();
                }

                B_Barcode.Text = sortstring;
            }
            else if (sortstring.Contains("품목명"))
            {
                if (sortstring.Contains("▲"))
                {
                    sortstring = sortstring.Replace("▲", "▼");
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderByDescending(x => x.PProductName).ToList();

                }
                else if (sortstring.Contains("▼"))
                {
                    sortstring = sortstring.Replace("▼", "▲");
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderBy(x => x.PProductName).ToList();
                }
                else
                {
                    sortstring = sortstring + " ▲";
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderBy(x => x.PProductName).ToList();
                }

                B_Prodname.Text = sortstring;
            }
            else if (sortstring.Contains("입고예정"))
            {
                if (sortstring.Contains("▲"))
                {
                    sortstring = sortstring.Replace("▲", "▼");
                    // Quantity strings are parsed with AllowThousands, so "1,200" becomes 1200 and
                    // sorts above 900. A text sort would place "1,200" below "900".
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderByDescending(x => int.Parse(x.PInQ, System.Globalization.NumberStyles.AllowThousands)).ToList();

                }
                else if (sortstring.Contains("▼"))
                {
                    sortstring = sortstring.Replace("▼", "▲");
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderBy(x => int.Parse(x.PInQ, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                else
                {
                    sortstring = sortstring + " ▲";
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderBy(x => int.Parse(x.PInQ, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }

                B_In_Q.Text = sortstring;
            }
            else if (sortstring.Contains("검수"))
            {
                if (sortstring.Contains("▲"))
                {
                    sortstring = sortstring.Replace("▲", "▼");
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderByDescending(x => int.Parse(x.PCheckQ, System.Globalization.NumberStyles.AllowThousands)).ToList();

                }
                else if (sortstring.Contains("▼"))
                {
                    sortstring = sortstring.Replace("▼", "▲");
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderBy(x => int.Parse(x.PCheckQ, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                else
                {
                    sortstring = sortstring + " ▲";
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderBy(x => int.Parse(x.PCheckQ, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }

                B_Check_Q.Text = sortstring;
            }
            else if (sortstring.Contains("본사"))
            {
                if (sortstring.Contains("▲"))
                {
                    sortstring = sortstring.Replace("▲", "▼");
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderByDescending(x => int.Parse(x.PMainQ, System.Globalization.NumberStyles.AllowThousands)).ToList();

                }
                else if (sortstring.Contains("▼"))
                {
                    sortstring = sortstring.Replace("▼", "▲");
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderBy(x => int.Parse(x.PMainQ, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                else
                {
                    sortstring = sortstring + " ▲";
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderBy(x => int.Parse(x.PMainQ, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }

                B_Main_Q.Text = sortstring;
            }
            else if (sortstring.Contains("카톤"))
            {
                if (sortstring.Contains("▲"))
                {
                    sortstring = sortstring.Replace("▲", "▼");
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderByDescending(x => int.Parse(x.PCarton, System.Globalization.NumberStyles.AllowThousands)).ToList();

                }
                else if (sortstring.Contains("▼"))
                {
                    sortstring = sortstring.Replace("▼", "▲");
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderBy(x => int.Parse(x.PCarton, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                else
                {
                    sortstring = sortstring + " ▲";
                    LV_Inproduct_Data.ItemsSource = V_InProductList.OrderBy(x => int.Parse(x.PCarton, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }

                B_Carton.Text = sortstring;
            }

            // Every header's font is recalculated because Text_Replace may have changed the text
            // of all six.
            C_FontCalc.set_calcFont(B_Barcode);
            C_FontCalc.set_calcFont(B_Prodname);
            C_FontCalc.set_calcFont(B_In_Q);
            C_FontCalc.set_calcFont(B_Check_Q);
            C_FontCalc.set_calcFont(B_Main_Q);
            C_FontCalc.set_calcFont(B_Carton);
        }

        /// <summary>
        /// Strips both arrow marks from all six header buttons. Callers run it before a reload so
        /// the headers match the unsorted list Make_Check binds.
        /// </summary>
        public void Text_Replace()
        {
            B_Barcode.Text = B_Barcode.Text.Replace("▲", "");
            B_Barcode.Text = B_Barcode.Text.Replace("▼", "");
            B_Prodname.Text = B_Prodname.Text.Replace("▲", "");
            B_Prodname.Text = B_Prodname.Text.Replace("▼", "");
            B_In_Q.Text = B_In_Q.Text.Replace("▲", "");
            B_In_Q.Text = B_In_Q.Text.Replace("▼", "");
            B_Check_Q.Text = B_Check_Q.Text.Replace("▲", "");
            B_Check_Q.Text = B_Check_Q.Text.Replace("▼", "");
            B_Main_Q.Text = B_Main_Q.Text.Replace("▲", "");
            B_Main_Q.Text = B_Main_Q.Text.Replace("▼", "");
            B_Carton.Text = B_Carton.Text.Replace("▲", "");
            B_Carton.Text = B_Carton.Text.Replace("▼", "");
        }

        [Obsolete]
        async void LV_Inproduct_Data_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The handler returns early when no item is selected.
            if (e.SelectedItem == null) return;
            string pimage = ((View_InProductList)e.SelectedItem).PImage.ToString();
            string pbarcode = ((View_InProductList)e.SelectedItem).PBarcode.ToString();
            string pprodname = ((View_InProductList)e.SelectedItem).PProductName.ToString();
            string pinq = ((View_InProductList)e.SelectedItem).PInQ.ToString();
            string pcheckq = ((View_InProductList)e.SelectedItem).PCheckQ.ToString();
            string ptname = ((View_InProductList)e.SelectedItem).PTName.ToString();

            // The refresh indicator stays on while the popup is open and is turned off only in the
            // success path, after the reload.
            LV_Inproduct_Data.IsRefreshing = true;

            // The popup gets the tapped row's image, barcode, name, quantities and tname together
            // with OrderNo and PalletNo. A true result reloads the list, refocuses the entry and
            // calls Get_Rate.
            var popupResult = await Navigation.ShowPopupAsync(new Pop_SaveProductCheck(pimage, OrderNo, PalletNo, pbarcode, pprodname, pinq, pcheckq, ptname));
            if ((bool)popupResult == true)
            {
                E_InputBarcode.Focus();
                Text_Replace();
                LV_Inproduct_Data.ItemsSource = null;
                Make_Check();
                LV_Inproduct_Data.IsRefreshing = false;

                Get_Rate();
            }
            else
            {
                await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Network, Common_Datas.Pop_Page, Common_Datas.Pop_Err));
            }
        }

        /// <summary>
        /// The button and the entry's Completed event both copy the typed text into GetBarcode and
        /// run the same check.
        /// </summary>
        void B_Check_Clicked(object sender, EventArgs e)
        {
            User_Constants.GetBarcode = E_InputBarcode.Text;
            B_Check_Gb(); // 검수
        }

        void E_InputBarcode_Completed(object sender, EventArgs e)
        {
            User_Constants.GetBarcode = E_InputBarcode.Text;
            B_Check_Gb(); // 검수
        }

        /// <summary>
        /// Chooses a popup from GetBarcode. A blank value opens the add popup, a barcode equal to a
        /// loaded row's PBarcode opens the save popup for that row, and any other barcode opens the
        /// add popup with an empty barcode. Each path reloads on a true result and otherwise shows
        /// ErrorPage from the shared Pop_ values.
        /// </summary>
        [Obsolete]
        public async void B_Check_Gb()
        {
            // IsNullOrWhiteSpace sends an entry of only spaces to the add popup as well.
            if (string.IsNullOrWhiteSpace(User_Constants.GetBarcode))
            {
                var popupResult = await Navigation.ShowPopupAsync(new Pop_AddProductCheck(OrderNo, PalletNo, ""));
                if ((bool)popupResult == true)
                {
                    Text_Replace();
                    LV_Inproduct_Data.ItemsSource = null;
                    Make_Check();
                    LV_Inproduct_Data.IsRefreshing = false;
                    User_Constants.GetBarcode = string.Empty;
                    E_InputBarcode.Focus();

                    Get_Rate();
                }
                else
                {
                    await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Network, Common_Datas.Pop_Page, Common_Datas.Pop_Err));
                }

            }
            else
            {
                // The match is exact and case sensitive against V_InProductList, so a barcode with
                // extra spaces falls through to the add branch. In this branch GetBarcode is not
                // cleared after a successful save.
                View_InProductList target = V_InProductList.FirstOrDefault(x => x.PBarcode == User_Constants.GetBarcode);

                if (target != null)
                {
                    string pimage = target.PImage.ToString();
                    string pbarcode = target.PBarcode.ToString();
                    string pprodname = target.PProductName.ToString();
                    string pinq = target.PInQ.ToString();
                    string pcheckq = target.PCheckQ.ToString();
                    string ptname = target.PTName.ToString();

                    LV_Inproduct_Data.IsRefreshing = true;

                    var popupResult = await Navigation.ShowPopupAsync(new Pop_SaveProductCheck(pimage, OrderNo, PalletNo, pbarcode, pprodname, pinq, pcheckq, ptname));
                    if ((bool)popupResult == true)
                    {
                        Text_Replace();
                        LV_Inproduct_Data.ItemsSource = null;
                        Make_Check();
                        LV_Inproduct_Data.IsRefreshing = false;

                        Get_Rate();

                        E_InputBarcode.Focus();
                    }
                    else
                    {
                        await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Network, Common_Datas.Pop_Page, Common_Datas.Pop_Err));
                    }
                }
                else
                {
                    // An unknown barcode is not passed on; the add popup gets an empty barcode, as
                    // it does in the blank case.
                    var popupResult = await Navigation.ShowPopupAsync(new Pop_AddProductCheck(OrderNo, PalletNo, ""));
                    if ((bool)popupResult == true)
                    {
                        Text_Replace();
                        LV_Inproduct_Data.ItemsSource = null;
                        Make_Check();
                        LV_Inproduct_Data.IsRefreshing = false;
                        User_Constants.GetBarcode = string.Empty;
                        E_InputBarcode.Focus();

                        Get_Rate();
                    }
                    else
                    {
                        await Navigation.PushAsync(new ErrorPage(Common_Datas.Pop_Network, Common_Datas.Pop_Page, Common_Datas.Pop_Err));
                    }
                }
            }
        }

        /// <summary>
        /// Sets state_gb to 1 on the o_inlist rows for this order and pallet, logs the change and
        /// opens View_Pallet for the same order. Any failure shows ErrorPage, and no log entry is
        /// written.
        /// </summary>
        async void B_Check_End_Clicked(object sender, EventArgs e)
        {
            MySqlConnector.MySqlConnection conn = new MySqlConnector.MySqlConnection(Common_Datas.connStr);
            try
            {
                conn.Open();
                // The update matches on both orderno and palletno, so other pallets of the same
                // order keep their state.
                MySqlConnector.MySqlCommand cmd = new MySqlConnector.MySqlCommand("UPDATE o_inlist SET state_gb = 1 WHERE orderno = @orderno AND palletno = @palletno", conn);
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                cmd.Parameters.AddWithValue("@palletno", PalletNo);
                cmd.ExecuteReader();
                conn.Close();

                // The log call runs only after the update has succeeded and the connection has
                // been closed.
                LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName, "o_inlist 완료 / OrderNo : " + OrderNo + " / PalletNo : " + PalletNo);
                await Navigation.PushAsync(new View_Pallet(OrderNo));
            }
            catch (Exception Ex)
            {
                bool network = Common_Datas.Network_Check();
                await Navigation.PushAsync(new ErrorPage(network, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, Ex.ToString().Replace("'", " ")));
            }
            conn.Close();
        }
    }
}
