/*
 * Shows and edits the note stored in o_innotes for one order number. The constructor loads the
 * note into Note_Editor through Make_Note, then shows the order number. Saving overwrites that row
 * with the editor text plus a timestamp and the user id, alerts, logs and dismisses with true. On
 * any failure, both paths record the network state, the method name and the error text in
 * Common_Datas and dismiss with false.
 */
using MySqlConnector;
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pop_Note : Popup
    {
        /// <summary>
        /// Set by the constructor and read by the save handler's WHERE clause.
        /// </summary>
        public string OrderNo = string.Empty;

        public Pop_Note(string orderno_p)
        {
            InitializeComponent();

            OrderNo = orderno_p;
            Make_Note(orderno_p);
            L_Orderno.Text = OrderNo;
        }

        public void Make_Note(string OrderNo)
        {
            string INSQL = string.Empty;

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

            try
            {
                conn.Open();

                INSQL = @"SELECT notes FROM o_innotes WHERE orderno = @orderno";
                MySqlCommand cmd = new MySqlCommand(INSQL, conn);
                cmd.Parameters.AddWithValue("@orderno", OrderNo);
                MySqlDataReader reader = cmd.ExecuteReader();

                if (reader.HasRows)
                {
                    // If several rows match, each read overwrites the editor, so the last row's
                    // notes remain; with no rows the editor keeps its XAML default.
                    while (reader.Read())
                    {
                        Note_Editor.Text = reader["notes"].ToString();
                    }
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                Common_Datas.Pop_Network = Common_Datas.Network_Check();
                Common_Datas.Pop_Page = MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
                // Single quotes in the error text become spaces.
                Common_Datas.Pop_Err = ex.ToString().Replace("'", " ");

                conn.Close();
                this.Dismiss(false);
            }

            conn.Close();
        }

        private void B_Note_Save_Clicked(object sender, EventArgs e)
        {
            string INSQL = string.Empty;

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

            try
            {
                conn.Open();

                INSQL = @"UPDATE o_innotes SET notes = @notes WHERE orderno = @orderno";
                MySqlCommand cmd = new MySqlCommand(INSQL, conn);
                // The editor holds the loaded note, so earlier content is kept and a stamp is
                // appended: text, newline, time as yyyy-MM-dd HH:mm:ss, " [Uid] ", newline, "
                // ----- ", newline. The quoted colons make the separator a literal ':' whatever
                // the culture.
                cmd.Parameters.AddWithValue("@notes", string.Format("{0}{1} [{2}] " + "\n" + " ----- \n",
                    Note_Editor.Text, "\n" + DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss"), User_Constants.Uid));
                cmd.Parameters.AddWithValue("@orderno", this.OrderNo);
                cmd.ExecuteReader();

                conn.Close();

                DependencyService.Get<IMessage>().ShortAlert("입력 했습니다.");

                LogActivity.Insert_Log(MethodBase.GetCurrentMethod().DeclaringType.FullName, "o_innotes 수정 / OrderNo : " + this.OrderNo, null, null);

                this.Dismiss(true);
            }
            catch (Exception ex)
            {
                Common_Datas.Pop_Network = Common_Datas.Network_Check();
                Common_Datas.Pop_Page = MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name;
                Common_Datas.Pop_Err = ex.ToString().Replace("'", " ");

                conn.Close();
                this.Dismiss(false);
            }

            conn.Close();
        }

        private void B_XBtn_Clicked(object sender, EventArgs e)
        {
            // Returns true like a successful save, so the result alone doesn't tell the caller
            // whether anything was saved.
            this.Dismiss(true);
        }
    }
}
