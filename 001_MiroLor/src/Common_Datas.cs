/*
 * Holds app-wide static settings and helpers. These are a flags enum of user permissions with a
 * parse-based check, MySQL connection builders with a connection string derived from one of them,
 * and empty-initialised settings and error-popup fields. Network_Check combines the OS interface
 * status with a download of a connectivity probe file.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using MySqlConnector;
using Xamarin.Forms;

namespace MiroLor
{
    public class Common_Datas
    {
        /// <summary>
        /// Developer sets bits 0 through 13, so it contains every other flag, and Check_Auth on a
        /// Developer value passes for any of them.
        /// </summary>
        [Flags]
        public enum Common_Authority
        {
            [Description("퇴직 - 권한없음")]
            None = 0b_0000_0000

            , [Description("일반")]
            Normal = 0b_0000_0001

            , [Description("물류")]
            Logistics = 0b_0000_0010

            , [Description("매니저")]
            Manager = 0b_0000_0100

            , [Description("원가조회")]
            Wonga = 0b_0000_1000

            , [Description("지게차")]
            Fork = 0b_0001_0000

            , [Description("품목 요청")]
            ReqProduct = 0b_0010_0000

            , [Description("품목 업로드")]
            UpProduct = 0b_0100_0000

            , [Description("개발자")]
            Developer = 0b_0011_1111_1111_1111
        }

        /// <summary>
        /// Parses in_auth as a decimal integer into the flag set and returns whether every bit of
        /// check_a is set. For example, "5" (Normal|Manager) passes Manager but fails Logistics,
        /// and None always passes. Non-numeric text makes int.Parse throw.
        /// </summary>
        public static bool Check_Auth(string in_auth, Common_Authority check_a)
        {
            bool isAuth = false;
            Common_Authority myAuth;
            myAuth = (Common_Authority)int.Parse(in_auth);
            if (myAuth.HasFlag(check_a))
            {
                isAuth = true;
            }

            return isAuth;
        }

        public static MySqlConnectionStringBuilder Mconn = new MySqlConnectionStringBuilder()
        {
            Server = "db-server.example",
            UserID = "<DB_USER>", Password = "<DB_PASSWORD>", Database = "TeldalorWeb", Port = 3308, ConnectionTimeout = 15
        };

        public static MySqlConnectionStringBuilder Tconn = new MySqlConnectionStringBuilder()
        {
            Server = "db-server.example",
            UserID = "<DB_USER>", Password = "<DB_PASSWORD>", Database = "t_web", Port = 3308
        };

        /// <summary>
        /// Built once at class initialisation, so later changes to Mconn do not alter this string.
        /// </summary>
        public static string connStr = Mconn.ToString();
        public static string GetAppName = string.Empty;
        public static string INI_ServerName = string.Empty;
        public static string INI_Version = string.Empty;
        public static string INI_OTAURL = string.Empty;
        public static string INI_ExtStr = string.Empty;
        public static bool Pop_Network = false;
        public static string Pop_Page = string.Empty;
        public static string Pop_Err = string.Empty;

        public static bool Network_Check()
        {
            bool isNetworkCon = NetworkInterface.GetIsNetworkAvailable();
            bool isInterCon = false;
            using WebClient client = new WebClient();

            try
            {
                string result = client.DownloadString("http://www.msftncsi.com/ncsi.txt");
                // Gives false only when the probe text differs while an interface reports
                // available. A differing text with no interface available still yields true.
                if (result != "Microsoft NCSI" & isNetworkCon) { isInterCon = false; }
                else { isInterCon = true; }
                return isInterCon;
            }
            catch (WebException)
            {
                // A failed download leaves isInterCon at false.
                return isInterCon;
            }
        }
    }
}
