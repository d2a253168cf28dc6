/*
 * A popup that records a defect quantity for one order and barcode under a defect category chosen
 * with radio buttons. When it opens, and each time the category changes, it loads the stored
 * quantity and row idx from o_defectlist, shows the shape image and rebuilds the history grid from
 * oni_loglist. Saving adds the entered amount to the shown stored quantity and writes the total
 * back. The zero button asks for confirmation first and then sets the stored quantity to 0. In the
 * shown catch blocks, errors are recorded into Common_Datas and the popup closes with false; a
 * successful save or zeroing closes it with true.
 */
using MySqlConnector;
using System;
using System.Net.Http;
using System.Reflection;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pop_SaveDefect : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        /// <summary>
        /// Category code taken from the checked radio button's Value; every query and write in the
        /// class filters on or stores this value.
        /// </summary>
        public int Defect_Gb = 0;
        public string OrderNo = string.Empty;
        public string Barcode = string.Empty;
        public string Prodname = string.Empty;
        public string Shape = string.Empty;
        /// <summary>
        /// idx of the matching o_defectlist row as text, or empty when none was found;
        /// B_Save_Clicked uses it to choose between inserting a new row and targeting the existing
        /// one.
        /// </summary>
        public string Idx = string.Empty;

        [Obsolete]
        public Pop_SaveDefect(string orderno,string barcode,string prodname,string shape)
        {
            InitializeComponent();
            
            RB_Checked.IsChecked = true;

            OrderNo = orderno;
            Barcode = barcode;
            Prodname = prodname;
            Shape = shape;

            // Both loads use the fields set just above. Get_DefectData is async void, so its
            // database part runs before the constructor continues, but the image request finishes
            // later.
            Get_DefectData();
            Get_LogList();

            L_Orderno.Text = OrderNo;

            E_Checkq.Focus();
            // Places the cursor after any existing text in the quantity entry.
            E_Checkq.CursorPosition = E_Checkq.Text.Length;
            // Tapping the image opens Pop_Image with the shape URL.
            I_image.GestureRecognizers.Add(new TapGestureRecognizer((view) => {
                Image_Pop();
            }));
        }
        /// <summary>
        /// Fills the barcode, product and quantity labels and Idx for the current OrderNo, Barcode
        /// and Defect_Gb. If several rows match, the loop leaves the last row's values. With no
        /// row, the labels fall back to the constructor values and quantity "0", so a later save
        /// starts its total from 0 and inserts.
        /// </summary>
        public async void Get_DefectData()
        {
            string image_p = string.Empty;
            
            string sql = string.Empty;

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                conn.Open();
                
                // The LEFT JOIN keeps a defect row even when its barcode has no c_product entry;
                // prodname is then DBNull, and its ToString gives an empty label.
                MySqlCommand cmd = new MySqlCommand("SELECT a.barcode, b.prodname, a.quantity, a.idx FROM o_defectlist a LEFT JOIN c_product b ON a.barcode = b.barcode WHERE orderno = @orderno AND a.barcode = @barcode AND a.defect_gb = @defect_gb", conn);
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                cmd.Parameters.AddWithValue("@barcode", Barcode);
                cmd.Parameters.AddWithValue("@defect_gb", Defect_Gb);
                MySqlDataReader dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        L_Barcode.Text = dr["barcode"].ToString();
                        L_Prodname.Text = dr["prodname"].ToString();
                        L_Defectq.Text = dr["quantity"].ToString();
                        Idx = dr["idx"].ToString();
                    }
                }
                else
                {
                    L_Barcode.Text = Barcode;
                    L_Prodname.Text = Prodname;
                    L_Defectq.Text = "0";
                    Idx = string.Empty;
                }
                // The image is chosen by probing its URL: any non-success status switches to the
                // noimage picture. If the request itself throws, the catch below closes the popup
                // with false.
                image_p = "http://images.example/ShapeImage/" + Shape + ".jpg";
                using (HttpClient httpClient = new HttpClient())
                {
                    HttpResponseMessage response = await httpClient.GetAsync(image_p);
                    if (!response.IsSuccessStatusCode)
                    {
                        image_p = "http://images.example/ShapeImage/noimage.jpg";
                    }
                    I_image.Source = image_p;
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                // Stores the network check result, the failing method's full name and the
                // exception text (single quotes replaced by spaces) in shared Common_Datas fields,
                // then closes the popup with false.
                Common_Datas.Pop_Network = Common_Datas.Network_Check();
                Common_Datas.Pop_Page = MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
                Common_Datas.Pop_Err = ex.ToString().Replace("'", " ");
                conn.Close();
                Dismiss(false);
            }
            
            conn.Close();
        }

        private void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Value must parse as an integer, and this parse is outside any try. Clearing the
            // entry and reloading both lists keeps the shown quantity, Idx and history matched to
            // the new category.
            Defect_Gb = int.Parse((sender as RadioButton).Value.ToString());
            E_Checkq.Text = "";
            Get_DefectData();
            Get_LogList();
        }

        private void B_XBtn_Clicked(object sender, EventArgs e)
        {
            Dismiss(true);
        }

        /// <summary>
        /// Validates the entry in order: empty, contains ".", a lone "-", then any non-integer.
        /// Each failure shows an alert, refocuses the entry and returns before the database is
        /// touched. Negative values such as "-5" pass and lower the total.
        /// </summary>
        private void B_Save_Clicked(object sender, EventArgs e)
        {
            string sql = string.Empty;

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

            if(string.IsNullOrEmpty(E_Checkq.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("수량을 입력하세요.");
                E_Checkq.Focus();
                return;
            }
            if (E_Checkq.Text.Contains("."))
            {
                DependencyService.Get<IMessage>().ShortAlert(".을 입력할 수 없습니다.");
                E_Checkq.Focus();
                return;
            }
            if (E_Checkq.Text.Equals("-"))
            {
                DependencyService.Get<IMessage>().ShortAlert("수량을 입력하세요.");
                E_Checkq.Focus();
                return;
            }

            int q = 0;
            int addq = 0;

            if (!int.TryParse(E_Checkq.Text, out addq))
            {
                DependencyService.Get<IMessage>().ShortAlert("수량을 입력하세요.");
                E_Checkq.Focus();
                return;
            }
            // The new total is the label's stored quantity plus the entered amount. For example, a
            // label of "1,200" parses to 1200 under AllowThousands, and an entry of "-50" gives q
            // = 1150. This parse is also outside the try.
            q = int.Parse(L_Defectq.Text, System.Globalization.NumberStyles.AllowThousands) + addq;

            string colum = string.Empty;
            string idxValue = string.Empty;
            
            // Without Idx, the idx column is left out so the table supplies it and a new row is
            // inserted. With Idx, the loaded idx is included, so a duplicate key on that row makes
            // ON DUPLICATE KEY UPDATE overwrite its quantity instead of adding a row.
            if (string.IsNullOrEmpty(Idx))
            {
                colum = "orderno, defect_gb, barcode, quantity, user";
                Idx = "";
            }
            else
            {
                colum = "idx, orderno, defect_gb, barcode, quantity, user";
                idxValue = "@idx,";
            }

            try
            {
                conn.Open();

                // idxValue carries its own trailing comma so that it sits in front of @orderno.
                // The value list must stay in the same order as the column list in colum.
                sql = "INSERT INTO o_defectlist(" + colum + ") " +
                    "VALUES(" + idxValue + " @orderno, @defect_gb, @barcode, @quantity, @user) " +
                    "ON DUPLICATE KEY UPDATE quantity = @quantity";
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                // @idx is bound only when its placeholder is part of the SQL.
                if (!string.IsNullOrEmpty(Idx))
                {
                    cmd.Parameters.AddWithValue("@idx", Idx);
                }
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                cmd.Parameters.AddWithValue("@defect_gb", Defect_Gb);
                cmd.Parameters.AddWithValue("@barcode", Barcode);
                cmd.Parameters.AddWithValue("@quantity", q);
                cmd.Parameters.AddWithValue("@user", User_Constants.Uid);

                MySqlDataReader dr = cmd.ExecuteReader();

                conn.Close();

                DependencyService.Get<IMessage>().ShortAlert("저장 했습니다.");

                // The log text records the amount typed into E_Checkq, not the new total q.
                LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName, "o_defectlist 생성 / OrderNo : " + OrderNo + " / Barcode : " + Barcode + " / E_Checkq : " + E_Checkq.Text + " / Defect_Gb : " + Defect_Gb.ToString());

                Dismiss(true);
            }
            catch(Exception ex)
            {
                Common_Datas.Pop_Network = Common_Datas.Network_Check();
                Common_Datas.Pop_Page = MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
                Common_Datas.Pop_Err = ex.ToString().Replace("'", " ");
                conn.Close();
                Dismiss(false);
            }

            conn.Close();
        }
        /// <summary>
        /// Rebuilds G_LogList from oni_loglist, newest first. It clears the grid, then for each row
        /// it places the four header labels in grid row 0 and that entry's four values in row i,
        /// starting at 1. Because the headers are added inside the loop, an empty result leaves the
        /// grid with no headers at all.
        /// </summary>
        public void Get_LogList()
        {
            string sql = string.Empty;
            string wdate = string.Empty;
            string user = string.Empty;
            string quantity = string.Empty;
            string action = string.Empty;
            
            int i = 1;

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                conn.Open();

                sql = "SELECT wdate, USER, quantity, ACTION FROM oni_loglist WHERE orderno = @orderno AND defect = @defect AND barcode = @barcode Order by wdate DESC ";
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                // The category is passed as text here, while the o_defectlist queries pass the
                // int.
                cmd.Parameters.AddWithValue("@defect", Defect_Gb.ToString());
                cmd.Parameters.AddWithValue("@barcode", Barcode);
                MySqlDataReader dr = cmd.ExecuteReader();

                G_LogList.Children.Clear();
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        wdate = dr["wdate"].ToString();
                        user = dr["user"].ToString();
                        quantity = User_BindingData.uSTR2INTSTR(dr["quantity"].ToString());
                        action = dr["action"].ToString();

                        Label L_wDate_Title = new Label { Text = "작업시간", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
                        G_LogList.Children.Add(L_wDate_Title);
                        Grid.SetRow(L_wDate_Title, 0);
                        Grid.SetColumn(L_wDate_Title, 0);
                        Grid.SetColumnSpan(L_wDate_Title, 1);

                        Label L_User_Title = new Label { Text = "작업자", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
                        G_LogList.Children.Add(L_User_Title);
                        Grid.SetRow(L_User_Title, 0);
                        Grid.SetColumn(L_User_Title, 1);
                        Grid.SetColumnSpan(L_User_Title, 1);

                        Label L_Quantity_Title = new Label { Text = "수량", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
                        G_LogList.Children.Add(L_Quantity_Title);
                        Grid.SetRow(L_Quantity_Title, 0);
                        Grid.SetColumn(L_Quantity_Title, 2);
                        Grid.SetColumnSpan(L_Quantity_Title, 1);

                        Label L_Action_Title = new Label { Text = "상태", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
                        G_LogList.Children.Add(L_Action_Title);
                        Grid.SetRow(L_Action_Title, 0);
                        Grid.SetColumn(L_Action_Title, 3);
                        Grid.SetColumnSpan(L_Action_Title, 1);

                        Label L_wDate = new Label { Text = wdate, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
                        G_LogList.Children.Add(L_wDate);
                        Grid.SetRow(L_wDate, i);
                        Grid.SetColumn(L_wDate, 0);

                        Label L_User = new Label { Text = user, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
                        G_LogList.Children.Add(L_User);
                        Grid.SetRow(L_User, i);
                        Grid.SetColumn(L_User, 1);

                        Label L_Quantity = new Label { Text = quantity, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
                        G_LogList.Children.Add(L_Quantity);
                        Grid.SetRow(L_Quantity, i);
                        Grid.SetColumn(L_Quantity, 2);

                        Label L_Action = new Label { Text = action, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
                        G_LogList.Children.Add(L_Action);
                        Grid.SetRow(L_Action, i);
                        Grid.SetColumn(L_Action, 3);

                        i++;
                    }
                }

                conn.Close();
            }
            catch (Exception ex)
            {
                Common_Datas.Pop_Network = Common_Datas.Network_Check();
                Common_Datas.Pop_Page = MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
                Common_Datas.Pop_Err = ex.ToString().Replace("'", " ");
                conn.Close();
                Dismiss(false);
            }
        }

        private void B_Zero_Clicked(object sender, EventArgs e)
        {
            B_go_Zero();
        }
        /// <summary>
        /// Awaits the confirmation popup, then reads the static Pop_DisplayAlert.Ret_Val, so the
        /// answer comes from shared state set by that popup. On any other answer nothing runs and
        /// this popup stays open.
        /// </summary>
        public async void B_go_Zero()
        {
            string sql = string.Empty;

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

            await Navigation.ShowPopupAsync(new Pop_DisplayAlert("기타수량변경", "검수 수량을 0으로변경 하시겠습니까?", "예", "아니요"));

            if (Pop_DisplayAlert.Ret_Val == true)
            {
                try
                {
                    conn.Open();

                    // Sets quantity to 0 and user to the current Uid on every row matching the
                    // order, barcode and category. If no row matches, nothing changes, but the log
                    // is still written and the popup still closes with true.
                    sql = "UPDATE o_defectlist SET quantity = 0, user = @user WHERE orderno = @orderno AND barcode = @barcode AND defect_gb = @defect_gb";
                    MySqlCommand cmd = new MySqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@user", User_Constants.Uid);
                    cmd.Parameters.AddWithValue("@orderno", OrderNo);
                    cmd.Parameters.AddWithValue("@barcode", Barcode);
                    cmd.Parameters.AddWithValue("@defect_gb", Defect_Gb);

                    MySqlDataReader dr = cmd.ExecuteReader();

                    conn.Close();

                    LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName, "o_defectlist 수정 / OrderNo : " + OrderNo + " / Barcode : " + Barcode + " / quantity : 0 ");

                    Dismiss(true);
                }
                catch (Exception ex)
                {
                    Common_Datas.Pop_Network = Common_Datas.Network_Check();
                    Common_Datas.Pop_Page = MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
                    Common_Datas.Pop_Err = ex.ToString().Replace("'", " ");
                    conn.Close();
                    Dismiss(false);
                }
            }

            conn.Close();
        }
        public void Image_Pop()
        {
            // Uses the shape URL directly, without the status check that Get_DefectData performs.
            Navigation.ShowPopup(new Pop_Image("http://images.example/ShapeImage/" + Shape + ".jpg"));
        }

        /// <summary>
        /// Pressing return in the quantity entry runs the same validation and save as the Save
        /// button.
        /// </summary>
        private void E_Checkq_Completed(object sender, EventArgs e)
        {
            B_Save_Clicked(sender, e);
        }
    }
}
