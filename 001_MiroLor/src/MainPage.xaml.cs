/*
 * Shows the list of open purchase orders read from MySQL and lets the user search, sort, refresh
 * and open one order's detail page. The constructor wires the logout tap and pull-to-refresh and
 * then loads the data through Make_InList. Make_InList fills the shared V_InList. Search and the
 * sort buttons only project that list into new ItemsSource lists, so its contents are never
 * changed by them. The four header buttons show the current sort direction as an arrow, and
 * Text_Replace clears those arrows whenever the list order is replaced.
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

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Unfiltered rows from the last load. It is cleared and refilled only by Make_InList, and
        /// every search or sort reads from it.
        /// </summary>
        public List<View_InList> V_InList = new List<View_InList>();

        [Obsolete]
        public MainPage ()
        {
            InitializeComponent();

            L_Id.Text = User_Constants.Uid;

            L_Logout.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { LogOut(); }) });

            // A pull-to-refresh ends the spinner at once, detaches the list and drops any sort
            // arrows before reloading, because the reloaded data comes back unsorted.
            In_ListView.RefreshCommand = (new Command(() => {

                In_ListView.IsRefreshing = false;
                In_ListView.ItemsSource = null;

                Text_Replace();
                Make_InList();

            }));

            Make_InList();

            User_BindingData.uSetPopupSize(0.9);

            I_UserImg.Source = User_BindingData.uUserImgURL;
        }



        /// <summary>
        /// Runs one grouped query per call and rebuilds V_InList row by row. On any exception it
        /// pushes an ErrorPage instead of rethrowing, so the list keeps whatever it last showed.
        /// </summary>
        public async void Make_InList()        // InList을 작성합니다.
        {
            string InDate = string.Empty;       // 날짜
            string InOrderNo = string.Empty;    // 발주서번호
            string InAllQ = string.Empty;       // 총수량
            string InRate = string.Empty;       // 진행률

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

            // The query groups each order's o_inlist rows that have end_gb other than 1. State is
            // 미완 when the state_gb sum is 0, 작업중 when it is below the row count and 완료 when it
            // equals it. The rate is checked plus added quantity over total quantity. For example,
            // a total of 200 with 50 checked and 30 added gives 40, which shows as "작업중(40%)".
            try
            {
                conn.Open();    // db열기

                // 쿼리
                MySqlCommand sql = new MySqlCommand(
                                  "SELECT d_day, orderno, allq, CONCAT(state,'(',rate, '%)') AS rate " +
                                  "FROM(SELECT DATE_FORMAT(a.d_day, '%Y-%m-%d') AS d_day, " +
                                              "a.orderno, " +
                                              "SUM(a.quantity) AS allq, " +
                                              "case when SUM(a.state_gb) = 0 then '미완' when SUM(a.state_gb) < b.cnt then '작업중' when SUM(a.state_gb) = b.cnt then '완료' END AS state, " +
                                              "ROUND((IFNULL(c.quantity, 0) + IFNULL(d.quantity, 0))/SUM(a.quantity) *100) AS rate " +
                                        "FROM o_inlist a " +
                                        "LEFT JOIN (SELECT orderno, COUNT(orderno) AS cnt FROM o_inlist GROUP BY orderno) b ON a.orderno = b.orderno " +
                                        "LEFT JOIN (SELECT orderno, SUM(quantity) AS quantity FROM o_inchecklist GROUP BY orderno) c ON a.orderno = c.orderno " +
                                        "LEFT JOIN (SELECT orderno, SUM(quantity) AS quantity FROM o_inaddlist GROUP BY orderno) d ON a.orderno = d.orderno " +
                                        "WHERE a.end_gb <> 1 " +
                                        "GROUP BY a.orderno " +
                                       ")a " +
                                  "GROUP BY orderno", conn);

                MySqlDataReader rdr = sql.ExecuteReader();
                V_InList.Clear();
                while (rdr.Read())
                {
                    InDate = rdr["d_day"].ToString();
                    InOrderNo = rdr["orderno"].ToString();
                    // The total-quantity sort later parses this string with AllowThousands, so it
                    // has to stay an integer string, with group separators allowed.
                    InAllQ = User_BindingData.uSTR2INTSTR(rdr["allq"].ToString());
                    InRate = rdr["rate"].ToString();

                    // The combined state-and-rate text is passed in the fourth position, and the
                    // last five arguments are empty strings.
                    V_InList.Add(new View_InList(InDate, InOrderNo, InAllQ, InRate, "", "", "", "", ""));
                }

                In_ListView.ItemsSource = V_InList;

                conn.Close();
            }
            catch (Exception ex)
            {
                bool swNet = Common_Datas.Network_Check();
                // The page receives the network check result, the full name of this method and the
                // exception text with single quotes turned into spaces.
                await Navigation.PushAsync(new ErrorPage(swNet, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, ex.ToString().Replace("'", " "), null, null));
            }
            conn.Close();
        }

        // 발주서번호 검색
        private void E_InSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every keystroke filters from the full V_InList, so deleting characters brings rows
            // back.
            In_ListView.ItemsSource = SearchF(e.NewTextValue);
        }

        private IEnumerable<View_InList> SearchF(string searchText)
        {
            Text_Replace();
            // The match is an ordinal, case-sensitive substring test on the order number, and an
            // empty search text matches every row.
            return V_InList.Where(f => f.InOrderNo.Contains(searchText)).ToList();
        }


        // 리스트정렬
        private void ListView_Sorting_Clicked(object sender, EventArgs e)
        {
            // sender를 버튼으로 만들어준다.
            Button sortButton = (Button)sender;
            // 버튼내부의 글자를 본다
            string sortstring = sortButton.Text;

            // The clicked button's text was read before this call, so its old arrow still decides
            // the toggle, while the arrows on the other buttons are removed. A ▲ switches to
            // descending with ▼, a ▼ switches to ascending with ▲, and no arrow adds " ▲" and
            // sorts ascending.
            Text_Replace();

            if (sortstring.Contains("날짜"))
            {
                if (sortstring.Contains("▲"))
                {
                    sortstring = sortstring.Replace("▲", "▼");
                    // Dates are compared as strings, and this gives date order because the query
                    // formats them as yyyy-MM-dd.
                    In_ListView.ItemsSource = V_InList.OrderByDescending(x => x.InDate).ToList();
                }
                else if (sortstring.Contains("▼"))
                {
                    sortstring = sortstring.Replace("▼", "▲");
                    In_ListView.ItemsSource = V_InList.OrderBy(x => x.InDate).ToList();
                }
                else
                {
                    sortstring += " ▲";
                    In_ListView.ItemsSource = V_InList.OrderBy(x => x.InDate).ToList();
                }

                B_Date.Text = sortstring;
            }
            else if (sortstring.Contains("발주서번호"))
            {
                if (sortstring.Contains("▲"))
                {
                    sortstring = sortstring.Replace("▲", "▼");
                    In_ListView.ItemsSource = V_InList.OrderByDescending(x => x.InOrderNo).ToList();
                }
                else if (sortstring.Contains("▼"))
                {
                    sortstring = sortstring.Replace("▼", "▲");
                    In_ListView.ItemsSource = V_InList.OrderBy(x => x.InOrderNo).ToList();
                }
                else
                {
                    sortstring += " ▲";
                    In_ListView.ItemsSource = V_InList.OrderBy(x => x.InOrderNo).ToList();
                }

                B_OrderNo.Text = sortstring;
            }
            else if (sortstring.Contains("총수량"))
            {
                if (sortstring.Contains("▲"))
                {
                    sortstring = sortstring.Replace("▲", "▼");
                    // int.Parse throws if any row's total is not an integer string.
                    In_ListView.ItemsSource = V_InList.OrderByDescending(x => int.Parse(x.InAllQ, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                else if (sortstring.Contains("▼"))
                {
                    sortstring = sortstring.Replace("▼", "▲");
                    In_ListView.ItemsSource = V_InList.OrderBy(x => int.Parse(x.InAllQ, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }
                else
                {
                    sortstring += " ▲";
                    In_ListView.ItemsSource = V_InList.OrderBy(x => int.Parse(x.InAllQ, System.Globalization.NumberStyles.AllowThousands)).ToList();
                }

                B_AllQ.Text = sortstring;
            }
            else if (sortstring.Contains("상태"))
            {
                if (sortstring.Contains("▲"))
                {
                    sortstring = sortstring.Replace("▲", "▼");
                    In_ListView.ItemsSource = V_InList.OrderByDescending(x => x.InState).ToList();
                }
                else if (sortstring.Contains("▼"))
                {
                    sortstring = sortstring.Replace("▼", "▲");
                    In_ListView.ItemsSource = V_InList.OrderBy(x => x.InState).ToList();
                }
                else
                {
                    sortstring += " ▲";
                    In_ListView.ItemsSource = V_InList.OrderBy(x => x.InState).ToList();
                }

                B_State.Text = sortstring;
            }
        }

        /// <summary>
        /// Opens the pallet view for the tapped order number.
        /// </summary>
        private async void In_ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            string InOrderNo = string.Empty;

            if (((ListView)sender).SelectedItem != null)
            {
                InOrderNo = ((View_InList)e.SelectedItem).InOrderNo.ToString();
                ((ListView)sender).SelectedItem = null;
                await Navigation.PushAsync(new View_Pallet(InOrderNo));
            }
        }

        /// <summary>
        /// Removes only the arrow characters from all four header buttons, so any space before an
        /// arrow is left in place.
        /// </summary>
        public void Text_Replace()
        {
            B_Date.Text = B_Date.Text.Replace("▲", "");
            B_Date.Text = B_Date.Text.Replace("▼", "");
            B_OrderNo.Text = B_OrderNo.Text.Replace("▲", "");
            B_OrderNo.Text = B_OrderNo.Text.Replace("▼", "");
            B_AllQ.Text = B_AllQ.Text.Replace("▲", "");
            B_AllQ.Text = B_AllQ.Text.Replace("▼", "");
            B_State.Text = B_State.Text.Replace("▲", "");
            B_State.Text = B_State.Text.Replace("▼", "");
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so this page is not popped.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        public void Image_Pop() // 이미지 Pop
        {
            // Shows the user's image URL in a popup over this page.
            Navigation.ShowPopup(new Pop_Image(User_BindingData.uUserImgURL));
        }

        public async void LogOut()
        {
            var confirm = await DisplayAlert("로그아웃", "로그아웃을 하시겠습니까?", "예", "아니요");
            
            // Logout runs only if the user answers 예. Answering 아니요 or dismissing the alert does
            // nothing.
            if (confirm == true)
            {
                LogoutActivity.Logout();
            }
        }
    }
}
