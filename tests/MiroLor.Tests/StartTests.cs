/*
 * Tests start the app through Phone and check the screen text it returns, sometimes sending
 * further actions with Do or changing the database with Execute first. Each test changes shared
 * state: static fields in Common_Datas, the test database or the process-wide HTTP proxies. The
 * tests that swap Tconn or the proxies put them back in finally blocks, so later tests start from
 * the same setup.
 */
using System.Net;
using System.Net.Http;
using Xunit;

namespace MiroLor.Tests
{
    public class StartTests : AppTest
    {
        [Fact] // J1
        public void OpensOnTheLoginPageAfterTheVersionCheck()
        {
            var screen = Phone.Start();
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("LAppName: MiroLor\n", screen);
            Assert.Contains("LFileVersion: 1.0.0.0", screen);
            Assert.Contains("LCopyright: Copyright © MiroLor", screen);
            Assert.Equal("1.0.0", Common_Datas.INI_Version);
        }

        [Fact] // J1: the test server is marked
        public void MarksTheTestServer()
        {
            // Saved so the shared connection is restored even when the assertion fails.
            var original = Common_Datas.Tconn.ConnectionString;
            Common_Datas.Tconn.ConnectionString = Database;
            try
            {
                // connStr is rebuilt from Tconn after the swap, so Start uses the test server's
                // connection.
                Common_Datas.connStr = Common_Datas.Tconn.ToString();
                Assert.Contains("LAppName: MiroLor-TEST Server(t_web) {Red}", Phone.Start());
            }
            finally { Common_Datas.Tconn.ConnectionString = original; }
        }

        [Fact] // J1, J18: a failed version check (the database down, the network up) opens the error page
        public void FailedVersionCheckShowsTheErrorPage()
        {
            // A loopback address on port 9 makes the database connection fail while the network
            // stays reachable.
            Common_Datas.connStr = "Server=127.0.0.1;Port=9;User ID=x;Password=x;Database=x";
            var screen = Phone.Start();
            Assert.StartsWith("== ErrorPage", screen);
            Assert.Contains("버전 확인에 실패 했습니다.", screen);
        }

        [Fact] // J2
        public void NewerVersionAlertsThenOpensTheUpdateAddress()
        {
            // Setting the stored version above 1.0.0 makes the version check find a newer release.
            Execute("UPDATE `0_app_init` SET Version = '2.1.0'");
            var screen = Phone.Start();
            Assert.Contains("?? MiroLor: 업그레이드를 시작합니다..", screen);
            Assert.Contains("최신 버전 : 2.1.0", screen);
            screen = Do("answer ok");
            Assert.StartsWith("== AutoUpdateView", screen);
            Assert.Contains("=> 열린 주소: http://apps.example/mobileapp/MiroLor.apk", screen);
        }

        [Fact] // J18, J19: no network and no database
        public void WithoutNetworkShowsTheErrorPageAndItsToast()
        {
            var http = HttpClient.DefaultProxy;
            var web = WebRequest.DefaultWebProxy;
            // Both default proxies point at the dead port, so HTTP requests sent through them fail
            // as if the device were offline.
            HttpClient.DefaultProxy = WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            try
            {
                Common_Datas.connStr = "Server=127.0.0.1;Port=9;User ID=x;Password=x;Database=x";
                var screen = Phone.Start();
                Assert.StartsWith("== ErrorPage", screen);
                Assert.Contains("L_ErrT: 인터넷 연결을 찾을 수 없습니다.", screen);
                Assert.Contains("** 알림: 인터넷을 연결하고 눌러주세요.", screen);
                // The proxy is still dead, so retrying stays on the error page.
                screen = Do("click B_BeforePage");
                Assert.StartsWith("== ErrorPage", screen);
            }
            finally { HttpClient.DefaultProxy = http; WebRequest.DefaultWebProxy = web; }
        }
    }
}
