/*
 * Tests login, the forced change of an initial password, logout and the login log in
 * c_damsouser_log. Two shared helpers, Check_Auth and uSTR2INTSTR, are tested here too.
 */
using System;
using System.IO;
using Xunit;

namespace MiroLor.Tests
{
    public class LoginTests : AppTest
    {
        /// <summary>
        /// Read fresh on each use from the per-test file that AppTest sets in MIROLOR_PREFERENCES.
        /// </summary>
        static string Preferences => File.ReadAllText(Environment.GetEnvironmentVariable("MIROLOR_PREFERENCES"));

        [Fact] // J3, J20: the password is kept out of the preferences
        public void LogsInToTheOrderListAndWritesTheLog()
        {
            var screen = LogIn();
            Assert.StartsWith("== MainPage", screen);
            Assert.Contains("I_UserImg: (그림 http://userimages.example/UserImage/홍길동.JPG)", screen);
            Assert.Contains("#0 2026-12-09 | PO-2026-0001 | 35 | 미완(0%)", screen);
            // A successful login writes a log row with the user's department and the program name.
            Assert.Equal("로그인 성공", Query("SELECT detail_action FROM c_damsouser_log WHERE user = '홍길동' AND department = '물류팀' AND program = 'MiroLor'"));
            // The saved preferences contain no LoginPW key.
            Assert.DoesNotContain("LoginPW", Preferences);
        }

        [Fact] // J3: the ID is remembered after a restart
        public void RemembersTheLoginId()
        {
            LogIn();
            // A second Phone on the same database shares this test's preferences file, so the ID
            // typed before reappears in Uid.
            Assert.Contains("Uid: <홍길동>", new Host.Phone(Database).Start());
        }

        [Fact] // J3: checks
        public void EmptyFieldsAndWrongPasswordAreRefused()
        {
            Phone.Start();
            // An empty password is refused with the same message as a wrong one.
            Assert.Contains("** 알림: 아이디 또는 비밀번호 오류입니다.", Do("type Uid 홍길동", "click LoginBtn"));
            // done on Upw submits the form just as the login button does.
            var screen = Do("wait 3.2", "type Upw 9999", "done Upw");
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("** 알림: 아이디 또는 비밀번호 오류입니다.", screen);
            // Failed logins write no log row.
            Assert.Equal("0", Query("SELECT COUNT(*) FROM c_damsouser_log"));
        }

        [Fact] // J3: a user without a picture gets the stock one
        public void UserWithoutPictureGetsTheStockPicture()
        {
            // The second sample user would otherwise be sent to ChangePW, as
            // ChangesTheInitialPassword shows; clearing check_pw lets the login reach MainPage.
            Execute("UPDATE c_damsouser SET check_pw = 'FALSE' WHERE user = '김철수'");
            Assert.Contains("I_UserImg: (그림 userinterface.png)", LogIn("김철수", "5432"));
        }

        [Fact] // J4
        public void ChangesTheInitialPassword()
        {
            var screen = LogIn("김철수", "5432");
            Assert.StartsWith("== ChangePW", screen);
            Assert.Contains("L_Phone: 010-9876-5432", screen);
            screen = Do("type E_Upw 1234", "done E_Upw");
            Assert.StartsWith("== MainPage", screen);
            // The new password is stored and check_pw is set to FALSE.
            Assert.Equal("1234/FALSE", Query("SELECT CONCAT(pw, '/', check_pw) FROM c_damsouser WHERE user = '김철수'"));
            Assert.Equal("로그인 성공 - 초기 비밀번호 변경", Query("SELECT detail_action FROM c_damsouser_log WHERE user = '김철수'"));
            Assert.DoesNotContain("LoginPW", Preferences);
        }

        [Theory] // J4: the password checks
        [InlineData("", "비밀번호를 작성해주세요.")]
        [InlineData("12", "4자리 비밀번호를 작성해주세요.")]
        [InlineData("5432", "초기 비밀번호와 다르게 작성해주세요.")]
        public void RefusesABadNewPassword(string pw, string message)
        {
            // Each refused password leaves the stored one at 5432.
            LogIn("김철수", "5432");
            var screen = Do("type E_Upw " + pw, "click ChangePwBtn");
            Assert.StartsWith("== ChangePW", screen);
            Assert.Contains("** 알림: " + message, screen);
            Assert.Equal("5432", Query("SELECT pw FROM c_damsouser WHERE user = '김철수'"));
        }

        [Fact] // J6
        public void LogsOutAfterConfirmation()
        {
            LogIn();
            var screen = Do("tap L_Logout");
            Assert.Contains("?? 로그아웃: 로그아웃을 하시겠습니까? [예/아니요]", screen);
            Assert.StartsWith("== MainPage", Do("answer no"));
            Do("tap L_Logout");
            screen = Do("answer yes");
            Assert.StartsWith("== LoginPage", screen);
            // Logging out clears the remembered password in User_Constants.Upw.
            Assert.Equal("", User_Constants.Upw);
        }

        [Fact] // J20: the log can't be written
        public void ToastsWhenTheLogCannotBeWritten()
        {
            // Renaming the table makes the log insert fail, yet the login goes on and a toast
            // reports the failure; finally restores the name for later tests.
            Execute("RENAME TABLE c_damsouser_log TO c_damsouser_log_off");
            try
            {
                var screen = LogIn();
                Assert.StartsWith("== MainPage", screen);
                Assert.Contains("** 알림: 로그를 남기지 못했습니다. \n 네트워크를 확인해주세요.", screen);
            }
            finally { Execute("RENAME TABLE c_damsouser_log_off TO c_damsouser_log"); }
        }

        [Fact] // J20: a failed try is tried again
        public void WritesTheLogOnASecondTry()
        {
            // The trigger fails only the first insert: it empties log_fails and then signals.
            // MyISAM keeps that DELETE even though the signal aborts the insert, because the table
            // is not transactional; in a transactional table the DELETE would roll back and every
            // try would fail.
            Execute("CREATE TABLE log_fails (n INT) ENGINE=MyISAM; INSERT INTO log_fails VALUES (1); " +
                "CREATE TRIGGER log_fails_once BEFORE INSERT ON c_damsouser_log FOR EACH ROW " +
                "IF (SELECT COUNT(*) FROM log_fails) > 0 THEN DELETE FROM log_fails; SIGNAL SQLSTATE '45000'; END IF");
            try
            {
                // The second try stores the log row, and no toast appears.
                Assert.DoesNotContain("로그를 남기지 못했습니다.", LogIn());
                Assert.Equal("로그인 성공", Query("SELECT detail_action FROM c_damsouser_log"));
            }
            finally { Execute("DROP TRIGGER log_fails_once; DROP TABLE log_fails"); }
        }

        [Fact] // J24
        public void ChecksAuthorityFlags()
        {
            // Check_Auth takes the authority as a number string: 6 passes and 5 fails for
            // Logistics, and 16383, with its 14 low bits set, passes for UpProduct.
            Assert.True(Common_Datas.Check_Auth("6", Common_Datas.Common_Authority.Logistics));
            Assert.False(Common_Datas.Check_Auth("5", Common_Datas.Common_Authority.Logistics));
            Assert.True(Common_Datas.Check_Auth("16383", Common_Datas.Common_Authority.UpProduct));
        }

        [Fact] // uSTR2INTSTR
        public void FormatsWholeNumbersWithThousandsSeparators()
        {
            Assert.Equal("1,200", User_BindingData.uSTR2INTSTR("1200"));
            Assert.Equal("기타처리", User_BindingData.uSTR2INTSTR("기타처리"));
            Assert.Equal("", User_BindingData.uSTR2INTSTR(""));
        }
    }
}
