/*
 * Records one activity row in the c_damsouser_log MySQL table, holding the user, app name,
 * department, page and detail text. An empty user or department falls back to User_Constants, and
 * any remaining null is stored as an empty string. The insert is tried up to three times on one
 * connection, and a short alert is shown only if every attempt fails.
 */
using System;
using Xamarin.Forms;

namespace MiroLor
{
    public class LogActivity
    {
        // NetAdmin Log Database
        public static void Insert_Log(string p_page, string p_err = null, string p_uid = null, string p_depart = null)
        {
            int _try = 0;
            bool _blnIn = false;
            if(String.IsNullOrEmpty(p_uid)) { p_uid = User_Constants.Uid; }
            if (String.IsNullOrEmpty(p_depart)) { p_depart = User_Constants.Udept; }

            MySqlConnector.MySqlConnection conn = new MySqlConnector.MySqlConnection(Common_Datas.connStr);
            conn.Close();
            // A failed attempt hits continue, which in a do-while jumps to the _try < 3 check, so
            // at most three attempts run. A success reaches break and leaves at once.
            do
            {
                _try++;
                try
                {
                    String Insert_Query = "INSERT INTO c_damsouser_log(user, program, department, action, detail_action) " +
                        "VALUES(@user, @program, @department, @action, @detail_action)";

                    conn.Open();
                    var command = new MySqlConnector.MySqlCommand(Insert_Query, conn);
                    command.Parameters.AddWithValue("@user", p_uid ?? String.Empty);
                    command.Parameters.AddWithValue("@program", Common_Datas.GetAppName ?? String.Empty);
                    command.Parameters.AddWithValue("@department", p_depart ?? String.Empty);
                    command.Parameters.AddWithValue("@action", p_page ?? String.Empty);
                    command.Parameters.AddWithValue("@detail_action", p_err ?? String.Empty);
                    command.ExecuteReader();
                    conn.Close();

                    _blnIn = true;
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.ToString());
                    // Closing after a failure lets the next pass reopen the same connection.
                    conn.Close();
                    continue;
                }
                break;
            } while (_try < 3);

            if (!_blnIn)
                DependencyService.Get<IMessage>().ShortAlert("로그를 남기지 못했습니다. \n 네트워크를 확인해주세요.");

            conn.Close();
        }
    }
}
