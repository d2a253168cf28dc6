/*
 * Looks up a scanned or typed barcode within the current order and pallet, then opens the
 * appropriate popup. A matched line opens the quantity-save popup; an unknown barcode first asks
 * for confirmation and then opens the add-item popup. The product list's cell template is defined
 * here as well. The barcode comes from User_Constants.GetBarcode when that value is set, otherwise
 * from the entry field. Both are cleared after a normal pass so the next lookup starts fresh.
 * Database or UI failures send the user to ErrorPage, together with the network state and the
 * method name.
 */
using MiroLor.CustomCS;
using MySqlConnector;
using System;
using System.Reflection;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiroLor
{
    public partial class View_ProductCheck : ContentPage
    {
        DataTemplate InProduct_Template()
        {
            // Builds one Custom_InProductList per item, binding six of its properties to the
            // same-named View_InProductList properties.
            return new DataTemplate(() =>
            {
                Custom_InProductList cell = new Custom_InProductList();
                cell.SetBinding(Custom_InProductList.PBarcodeProperty, "PBarcode");
                cell.SetBinding(Custom_InProductList.PProductNameProperty, "PProductName");
                cell.SetBinding(Custom_InProductList.PInQProperty, "PInQ");
                cell.SetBinding(Custom_InProductList.PCheckQProperty, "PCheckQ");
                cell.SetBinding(Custom_InProductList.PMainQProperty, "PMainQ");
                cell.SetBinding(Custom_InProductList.PCartonProperty, "PCarton");
                return cell;
            });
        }

        async void E_InProductCheck_SelectChanged(object sender, System.EventArgs e)
        {
            string image = string.Empty, prodname = string.Empty, barcode = string.Empty, in_q = string.Empty, check_q = string.Empty, tname = string.Empty;

            // A pending value in User_Constants.GetBarcode takes precedence over whatever is typed
            // in E_InputBarcode.
            if (string.IsNullOrEmpty(User_Constants.GetBarcode))
            {
                barcode = E_InputBarcode.Text;
            }
            else
            {
                barcode = User_Constants.GetBarcode;
            }

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

            try
            {
                conn.Open();

                // The union searches the check list (with the expected quantity joined from
                // o_inlist) and the add list (expected quantity NULL). It filters by barcode and
                // returns one row, and tname labels which table that row came from.
                MySqlCommand cmd = new MySqlCommand(@"SELECT image, barcode, prodname, in_q, check_q, tname FROM(SELECT c.image, a.barcode, c.prodname, b.quantity AS in_q, a.quantity AS check_q, 'o_inchecklist' AS tname FROM o_inchecklist a LEFT JOIN o_inlist b ON a.orderno = b.orderno AND a.palletno = b.palletno AND a.barcode = b.barcode LEFT JOIN c_product c ON a.barcode = c.barcode WHERE a.orderno = @orderno AND a.palletno = @palletno UNION ALL SELECT b.image, a.barcode, b.prodname, NULL AS in_q, a.quantity AS check_q, 'o_inaddlist' AS tname FROM o_inaddlist a LEFT JOIN c_product b ON a.barcode = b.barcode WHERE a.orderno = @orderno AND a.palletno = @palletno )a WHERE barcode = @barcode LIMIT 1 ", conn);
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                cmd.Parameters.AddWithValue("@palletno", PalletNo);
                cmd.Parameters.AddWithValue("@barcode", barcode);

                MySqlDataReader rdr = cmd.ExecuteReader();

                // With LIMIT 1 the loop reads at most one row. A NULL in_q from o_inaddlist reads
                // as DBNull, whose ToString is an empty string before conversion.
                if (rdr.HasRows == true)
                {
                    while (rdr.Read())
                    {
                        image = rdr["image"].ToString();
                        prodname = rdr["prodname"].ToString();
                        in_q = User_BindingData.uSTR2INTSTR(rdr["in_q"].ToString());
                        check_q = User_BindingData.uSTR2INTSTR(rdr["check_q"].ToString());
                        tname = rdr["tname"].ToString();
                    }

                    LV_Inproduct_Data.IsRefreshing = true;

                    // ShowPopupAsync returns an object, so "is true" only accepts a boxed true;
                    // null or any other result counts as not saved and skips the refresh.
                    if (await Navigation.ShowPopupAsync(new Pop_SaveProductCheck(image, OrderNo, PalletNo, barcode, prodname, in_q, check_q, tname)) is true)
                    {
                        E_InputBarcode.Focus();
                        Text_Replace();
                        // The bound source is cleared before Make_Check runs, and the refresh
                        // indicator is turned off before Get_Rate is called.
                        LV_Inproduct_Data.ItemsSource = null;
                        Make_Check();
                        LV_Inproduct_Data.IsRefreshing = false;
                        Get_Rate();
                    }
                }
                else
                {
                    // A barcode not found in either list leads to a yes/no prompt; only a yes
                    // opens the add popup for this order, pallet and barcode.
                    if (await DisplayAlert("품목추가", "추가하시겠습니까?", "예", "아니요"))
                    {
                        LV_Inproduct_Data.IsRefreshing = true;

                        if (await Navigation.ShowPopupAsync(new Pop_AddProductCheck(OrderNo, PalletNo, barcode)) is true)
                        {
                            E_InputBarcode.Text = "";
                            LV_Inproduct_Data.ItemsSource = null;
                            Make_Check();
                            LV_Inproduct_Data.IsRefreshing = false;

                            Get_Rate();
                        }
                    }
                }

                // Runs after either branch and whatever the popup returned. It resets the
                // indicator, empties the entry, and clears GetBarcode so it no longer overrides
                // typed input.
                LV_Inproduct_Data.IsRefreshing = false;
                conn.Close();
                E_InputBarcode.Text = "";
                User_Constants.GetBarcode = string.Empty;
            }
            catch (System.Exception err)
            {
                bool bIsInternet = Common_Datas.Network_Check();
                // Single quotes in the error text are replaced with spaces before it is passed to
                // ErrorPage, along with the declaring type and method name.
                await Navigation.PushAsync(new ErrorPage(bIsInternet, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, err.ToString().Replace("'", " ")));
            }

            conn.Close();
        }
    }
}
