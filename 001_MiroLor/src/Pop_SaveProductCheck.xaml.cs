/*
 * Shows one product line of an order and pallet in a popup and lets the user add a counted amount
 * to its check quantity, or reset it to zero, in one of two MySQL tables chosen by TName. The
 * constructor fills the labels and keys, starts an image probe that does not block it, and builds
 * a history grid from log rows keyed by the same order, pallet and barcode. The count entry can be
 * typed directly or built up with two helper entries (boxes times pieces, or single units), then
 * saved with the button or the entry's Completed event. A successful save, reset or close
 * dismisses with true. A database failure stores network, location and error text in shared
 * Common_Datas fields and dismisses with false.
 */
using MySqlConnector;
using System;
using System.Net.Http;
using System.Reflection;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pop_SaveProductCheck : Popup
    {
        /// <summary>
        /// OrderNo, PalletNo and Barcode together form the WHERE key of every query here, so they
        /// must be set before Get_LogList runs.
        /// </summary>
        public string OrderNo = string.Empty;
        public string PalletNo = string.Empty;
        public string Barcode = string.Empty;
        /// <summary>
        /// TName selects the table that is updated and is written into the activity log. Only
        /// "o_inchecklist" and "o_inaddlist" are matched.
        /// </summary>
        public string TName = string.Empty;
        /// <summary>
        /// Holds the image URL. It starts as a shape-based URL and may be replaced by the fallback
        /// URL after Get_Image's probe; Image_Pop reads whatever value it holds at tap time.
        /// </summary>
        public string Image = string.Empty;

        /// <summary>
        /// Fills the labels and the key fields, wires the image tap, then starts Get_Image without
        /// awaiting it and loads the log grid synchronously. An empty checkq is shown as "0" so
        /// that B_Save_Clicked can always parse L_Checkq.
        /// </summary>
        [Obsolete]
        public Pop_SaveProductCheck(string shape, string orderno, string palletno, string barcode, string prodname, string inq, string checkq, string tname)
        {
            InitializeComponent();

            Image = "http://images.example/ShapeImage/" + shape + ".jpg";

            L_Barcode.Text = barcode;
            L_Prodname.Text = prodname;
            L_Inq.Text = inq;
            if (String.IsNullOrEmpty(checkq))
            {
                // Without this default the int.Parse of L_Checkq.Text in B_Save_Clicked would
                // throw on an empty label.
                checkq = "0";
            }
            L_Checkq.Text = checkq;
            TName = tname;
            OrderNo = orderno;
            PalletNo = palletno;
            Barcode = barcode;

            L_Orderno.Text = OrderNo;

            I_image.GestureRecognizers.Add(
                new TapGestureRecognizer((view) =>
                {
                    Image_Pop();
                })
            );

            // Get_Image is async void, so the constructor continues into Get_LogList while the
            // HTTP request is still pending.
            Get_Image();
            Get_LogList();
        }

        /// <summary>
        /// Probes the image URL with a GET request. On a non-success status or any exception it
        /// swaps in the fallback image URL, and in every case assigns the final URL to I_image.
        /// </summary>
        public async void Get_Image()
        {
            using (var client = new HttpClient())
            {
                try
                {
                    var data = await client.GetAsync(Image);
                    if (!data.IsSuccessStatusCode)
                    {
                        Image = "http://images.example/ShapeImage/noimage.jpg";
                    }
                }
                catch (Exception)
                {
                    Image = "http://images.example/ShapeImage/noimage.jpg";
                }
                this.I_image.Source = Image;
            }
        }

        /// <summary>
        /// Pressing Enter in the count entry saves exactly as the button does.
        /// </summary>
        private void E_Checkq_Completed(object sender, EventArgs e)
        {
            B_Save_Clicked(sender, e);
        }

        /// <summary>
        /// Validates E_Checkq as a whole number and adds it to the currently shown quantity, then
        /// writes the sum rather than the typed value. For example, L_Checkq "1,200" is parsed with
        /// AllowThousands as 1200; adding 30 stores 1230.
        /// </summary>
        private void B_Save_Clicked(object sender, EventArgs e)
        {
            string strSQL = string.Empty;
            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

            if (String.IsNullOrEmpty(E_Checkq.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("수량을 입력하세요.");
                E_Checkq.Focus();
                return;
            }
            // int.TryParse would reject "." anyway; checking first gives the user a specific
            // message about the decimal point.
            if (E_Checkq.Text.Contains("."))
            {
                DependencyService.Get<IMessage>().ShortAlert(".을 입력할 수 없습니다.");
                E_Checkq.Focus();
                return;
            }
            if (!int.TryParse(E_Checkq.Text, out int addq))
            {
                DependencyService.Get<IMessage>().ShortAlert("수량을 입력하세요.");
                E_Checkq.Focus();
                return;
            }

            // AllowThousands lets a label formatted with group separators, such as "1,200", parse
            // without throwing.
            int q = int.Parse(L_Checkq.Text, System.Globalization.NumberStyles.AllowThousands) + addq;

            try
            {
                conn.Open();

                if (TName.Equals("o_inchecklist"))
                {
                    // The two tables name their user column differently: worker here, user in
                    // o_inaddlist.
                    strSQL = "UPDATE o_inchecklist SET quantity = @quantity, worker = @uid WHERE orderno = @orderno AND palletno = @palletno AND barcode = @barcode";
                }
                else if (TName.Equals("o_inaddlist"))
                {
                    strSQL = "UPDATE o_inaddlist SET quantity = @quantity, user = @uid WHERE orderno = @orderno AND palletno = @palletno AND barcode = @barcode";
                }
                MySqlCommand cmd = new MySqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@quantity", q);
                cmd.Parameters.AddWithValue("@uid", User_Constants.Uid);
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                cmd.Parameters.AddWithValue("@palletno", PalletNo);
                cmd.Parameters.AddWithValue("@barcode", Barcode);
                MySqlDataReader reader = cmd.ExecuteReader();
                conn.Close();
                // The activity log records the typed increment from E_Checkq, not the summed
                // quantity q.
                LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName, TName + " / OrderNo : " + OrderNo + " / PalletNo : " + PalletNo + " / Barcode : " + Barcode + " / E_Checkq " + E_Checkq.Text);
                Dismiss(true);
            }
            catch (Exception err)
            {
                // On failure, the network state, the failing method's full name and the error text
                // with apostrophes replaced by spaces are left in shared static fields, and the
                // popup closes with false.
                Common_Datas.Pop_Network = Common_Datas.Network_Check();
                Common_Datas.Pop_Page = MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
                Common_Datas.Pop_Err = err.ToString().Replace("'", " ");
                conn.Close();
                Dismiss(false);
            }
        }

        /// <summary>
        /// Closing with the X reports true, the same result as a successful save.
        /// </summary>
        private void B_XBtn_Clicked(object sender, EventArgs e)
        {
            Dismiss(true);
        }

        /// <summary>
        /// Checks only the box count. Once it is a valid integer, focus moves to the pieces entry
        /// so the product is computed on its Completed event.
        /// </summary>
        private void E_BoxNum_Completed(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(E_BoxNum.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("계산 - 박스수를 입력하세요.");
                E_BoxNum.Focus();
            }
            else
            {
                if (E_BoxNum.Text.Contains("."))
                {
                    DependencyService.Get<IMessage>().ShortAlert(".을 입력할 수 없습니다.");
                    E_BoxNum.Focus();
                    return;
                }
                if (!int.TryParse(E_BoxNum.Text, out _))
                {
                    DependencyService.Get<IMessage>().ShortAlert("수량을 입력하세요.");
                    E_BoxNum.Focus();
                    return;
                }

                E_PcsNum.Focus();
            }
        }

        /// <summary>
        /// Adds boxes times pieces-per-box to the current count entry. For example, E_Checkq 5,
        /// boxes 3 and pieces 12 gives 5 + 36 = 41. The box entry is rechecked because this event
        /// can fire without E_BoxNum_Completed having passed.
        /// </summary>
        private void E_PcsNum_Completed(object sender, EventArgs e)
        {
            int temp = 0;

            if (!int.TryParse(E_BoxNum.Text, out _))
            {
                DependencyService.Get<IMessage>().ShortAlert("계산 - 박스수를 입력해주세요.");
                E_BoxNum.Focus();
            }
            else if (String.IsNullOrEmpty(E_PcsNum.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("계산 - 입수량를 입력해주세요.");
                E_PcsNum.Focus();
            }
            else
            {
                if (E_PcsNum.Text.Contains("."))
                {
                    DependencyService.Get<IMessage>().ShortAlert(".을 입력할 수 없습니다.");
                    E_PcsNum.Focus();
                    return;
                }
                if (!int.TryParse(E_PcsNum.Text, out _))
                {
                    DependencyService.Get<IMessage>().ShortAlert("수량을 입력하세요.");
                    E_PcsNum.Focus();
                    return;
                }

                if (!String.IsNullOrEmpty(E_Checkq.Text))
                {
                    // A non-numeric count entry leaves temp at 0, so the computed product replaces
                    // the text instead of adding to it.
                    int.TryParse(E_Checkq.Text, out temp);
                }
                E_Checkq.Text = (temp + (int.Parse(E_BoxNum.Text) * int.Parse(E_PcsNum.Text))).ToString();
                E_Checkq.Focus();
                // The cursor is put at the end so further typing appends to the computed number.
                E_Checkq.CursorPosition = E_Checkq.Text.Length;
            }
        }

        /// <summary>
        /// Adds a loose unit count to the current count entry. For example, E_Checkq 41 and
        /// E_PlusNum 4 give 45. The result is only shown in the entry; nothing is saved until
        /// B_Save_Clicked.
        /// </summary>
        private void E_PlusNum_Completed(object sender, EventArgs e)
        {
            int temp = 0;

            if (String.IsNullOrEmpty(E_PlusNum.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("계산 - 단품수를 입력해 주세요.");
                E_PlusNum.Focus();
            }
            else
            {
                if (E_PlusNum.Text.Contains("."))
                {
                    DependencyService.Get<IMessage>().ShortAlert(".을 입력할 수 없습니다.");
                    E_PlusNum.Focus();
                    return;
                }
                if (!int.TryParse(E_PlusNum.Text, out _))
                {
                    DependencyService.Get<IMessage>().ShortAlert("수량을 입력하세요.");
                    E_PlusNum.Focus();
                    return;
                }

                if (!String.IsNullOrEmpty(E_Checkq.Text))
                {
                    int.TryParse(E_Checkq.Text, out temp);
                }
                E_Checkq.Text = (temp + int.Parse(E_PlusNum.Text)).ToString();
                E_Checkq.Focus();
                E_Checkq.CursorPosition = E_Checkq.Text.Length;
            }
        }

        /// <summary>
        /// Reads the log rows for this order, pallet and barcode, newest first, and adds four
        /// centred labels per row (date, user, quantity, action) to G_LogList in columns 0 to 3.
        /// </summary>
        public void Get_LogList()
        {
            string strSQL = string.Empty;
            string wdate = string.Empty;
            string user = string.Empty;
            string quantity = string.Empty;
            string action = string.Empty;
            // Rows start at 1, so the first record is placed below grid row 0.
            int rows = 1;

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

            try
            {
                conn.Open();

                strSQL = "SELECT wdate, USER, quantity, ACTION FROM oni_loglist WHERE orderno = @orderno AND palletno = @palletno AND barcode = @barcode Order by wdate DESC ";
                MySqlCommand cmd = new MySqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                cmd.Parameters.AddWithValue("@palletno", PalletNo);
                cmd.Parameters.AddWithValue("@barcode", Barcode);

                MySqlDataReader list = cmd.ExecuteReader();
                if (list.HasRows)
                {
                    while (list.Read())
                    {
                        wdate = list["wdate"].ToString();
                        user = list["user"].ToString();
                        // The quantity text is passed through uSTR2INTSTR before display; the
                        // other three columns are shown as read.
                        quantity = User_BindingData.uSTR2INTSTR(list["quantity"].ToString());
                        action = list["action"].ToString();

                        Label L_wdate = new Label
                        {
                            Text = wdate,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center
                        };
                        G_LogList.Children.Add(L_wdate);
                        Grid.SetRow(L_wdate, rows);
                        Grid.SetColumn(L_wdate, 0);

                        Label L_user = new Label
                        {
                            Text = user,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center
                        };
                        G_LogList.Children.Add(L_user);
                        Grid.SetRow(L_user, rows);
                        Grid.SetColumn(L_user, 1);

                        Label L_quantity = new Label
                        {
                            Text = quantity,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center
                        };
                        G_LogList.Children.Add(L_quantity);
                        Grid.SetRow(L_quantity, rows);
                        Grid.SetColumn(L_quantity, 2);

                        Label L_action = new Label
                        {
                            Text = action,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center
                        };
                        G_LogList.Children.Add(L_action);
                        Grid.SetRow(L_action, rows);
                        Grid.SetColumn(L_action, 3);

                        rows++;
                    }
                }
                conn.Close();
            }
            catch (Exception err)
            {
                Common_Datas.Pop_Network = Common_Datas.Network_Check();
                Common_Datas.Pop_Page = MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
                Common_Datas.Pop_Err = err.ToString().Replace("'", " ");
                conn.Close();
                // A failure while loading the log dismisses the popup with false, even though this
                // method is called from the constructor.
                Dismiss(false);
            }
            conn.Close();
        }

        /// <summary>
        /// Asks for confirmation in a Pop_DisplayAlert popup, then reads the static Ret_Val after
        /// the await. Only a true value runs the update that sets the quantity to 0 for this key.
        /// </summary>
        private async void B_Zero_Clicked(object sender, EventArgs e)
        {
            string strSQL = string.Empty;
            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

            await Navigation.ShowPopupAsync(new Pop_DisplayAlert("품목수량변경", "검수 수량을 0으로변경 하시겠습니까?", "예", "아니요"));
            if (Pop_DisplayAlert.Ret_Val)
            {
                try
                {
                    conn.Open();

                    if (TName.Equals("o_inchecklist"))
                    {
                        // The quantity is fixed in the SQL, so only the user and key parameters
                        // are bound.
                        strSQL = "UPDATE o_inchecklist SET quantity = 0, worker = @uid WHERE orderno = @orderno AND palletno = @palletno AND barcode = @barcode ";
                    }
                    else if (TName.Equals("o_inaddlist"))
                    {
                        strSQL = "UPDATE o_inaddlist SET quantity = 0, user = @uid WHERE orderno = @orderno AND palletno = @palletno AND barcode = @barcode ";
                    }
                    MySqlCommand cmd = new MySqlCommand(strSQL, conn);
                    cmd.Parameters.AddWithValue("@uid", User_Constants.Uid);
                    cmd.Parameters.AddWithValue("@orderno", OrderNo);
                    cmd.Parameters.AddWithValue("@palletno", PalletNo);
                    cmd.Parameters.AddWithValue("@barcode", Barcode);

                    MySqlDataReader list = cmd.ExecuteReader();
                    conn.Close();
                    // This log entry records the reset as "quantity : 0".
                    LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName, TName + " / OrderNo : " + OrderNo + " / PalletNo : " + PalletNo + " / Barcode : " + Barcode + " / quantity : 0");
                    Dismiss(true);
                }
                catch (Exception err)
                {
                    Common_Datas.Pop_Network = Common_Datas.Network_Check();
                    Common_Datas.Pop_Page = MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
                    Common_Datas.Pop_Err = err.ToString().Replace("'", " ");
                    conn.Close();
                    Dismiss(false);
                }
            }
            conn.Close();
        }

        /// <summary>
        /// Opens a larger view of the current Image URL when the thumbnail is tapped.
        /// </summary>
        public void Image_Pop()
        {
            Navigation.ShowPopup(new Pop_Image(Image));
        }
    }
}
