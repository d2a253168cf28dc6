/*
 * Tests the order list on MainPage, the pallet page of an order, its note and the hardware back
 * button, changing the database between steps to watch the screens follow.
 */
using Xunit;

namespace MiroLor.Tests
{
    public class OrderTests : AppTest
    {
        [Fact] // J5: open orders only, search, pull to refresh
        public void ListsSearchesAndRefreshesOpenOrders()
        {
            var screen = LogIn();
            Assert.Contains("#1 2026-12-10 | PO-2026-0002 | 1,200 | 미완(0%)", screen);
            // The order ending in 0000 is absent because the list shows open orders only.
            Assert.DoesNotContain("PO-2026-0000", screen);
            // Typing filters the list by order number as the text changes, with no search button.
            screen = Do("type E_InSearch 0002");
            Assert.Contains("#0 2026-12-10 | PO-2026-0002", screen);
            Assert.DoesNotContain("PO-2026-0001", screen);
            Execute("UPDATE o_inlist SET state_gb = 1 WHERE orderno = 'PO-2026-0001' AND palletno = '1'");
            Execute("UPDATE o_inchecklist SET quantity = 35 WHERE idx = 1");
            // Clearing the search and pulling to refresh reloads the list: pallet 1, now in state
            // 1 with 35 of 35 checked, shows 작업중(100%), and the refresh label is gone.
            screen = Do("type E_InSearch ", "refresh In_ListView");
            Assert.Contains("#0 2026-12-09 | PO-2026-0001 | 35 | 작업중(100%)", screen);
            Assert.DoesNotContain("새로고침중", screen);
        }

        [Fact] // J5: ▲ then ▼ then ▲ on one column, the mark moving to the column last clicked
        public void SortsByEachColumn()
        {
            LogIn();
            // The first click sorts ascending, the second descending and the third ascending
            // again; clicking another column clears this column's mark.
            var screen = Do("click B_OrderNo");
            Assert.Contains("B_OrderNo: [발주서번호 ▲]", screen);
            Assert.Contains("#0 2026-12-09 | PO-2026-0001", screen);
            screen = Do("click B_OrderNo");
            Assert.Contains("B_OrderNo: [발주서번호 ▼]", screen);
            Assert.Contains("#0 2026-12-10 | PO-2026-0002", screen);
            Assert.Contains("B_OrderNo: [발주서번호 ▲]", Do("click B_OrderNo"));
            screen = Do("click B_AllQ");
            Assert.Contains("B_OrderNo: [발주서번호 ]", screen);
            Assert.Contains("B_AllQ: [총수량 ▲]", screen);
            Assert.Contains("#0 2026-12-09 | PO-2026-0001 | 35", screen);
            Assert.Contains("B_Date: [날짜 ▲]", Do("click B_Date"));
            Assert.Contains("B_State: [상태 ▲]", Do("click B_State"));
        }

        [Fact] // J7: the pallets of an order, and the 기타처리 row once a defect exists
        public void ShowsThePalletsOfAnOrder()
        {
            LogIn();
            Execute("INSERT INTO o_defectlist(orderno, defect_gb, barcode, quantity, user) VALUES ('PO-2026-0001', 1, '8801111000011', 2, '홍길동')");
            Execute("UPDATE o_inchecklist SET quantity = 4, worker = '홍길동' WHERE idx = 3");
            // Pallet 2, with 4 of 5 checked, shows 80% in red, and the untouched pallet 1 stays
            // black; the defect adds the 기타처리 row with its total of 2.
            var screen = Do("select In_ListView 0");
            Assert.StartsWith("== View_Pallet", screen);
            Assert.Contains("L_Orderno: PO-2026-0001", screen);
            Assert.Contains("Note_Editor: <오전 입고", screen);
            Assert.Contains("#0 1 | 30 | 0 | 3 | 미작업 {Black}", screen);
            Assert.Contains("#1 2 | 5 | 4 | 1 | 작업(80%) {Red}", screen);
            Assert.Contains("#2 기타처리 |  | 2 |  | 완료 {Red}", screen);
        }

        [Fact] // J8: the note is read and appended with time and user
        public void AppendsToTheOrderNote()
        {
            LogIn();
            Do("select In_ListView 0");
            var screen = Do("tap Note_Click");
            Assert.Contains("-- 팝업 Pop_Note", screen);
            Assert.Contains("Note_Editor: <오전 입고", screen);
            // Saving appends a line with the time and user after the typed text, followed by a
            // separator; the regex pins down that stored form.
            screen = Do("type Note_Editor 오전 입고\n ----- \n파손 2건", "click B_Note_Save");
            Assert.DoesNotContain("Pop_Note", screen);
            Assert.Contains("** 알림: 입력 했습니다.", screen);
            Assert.Contains("[홍길동]", screen);
            Assert.Matches(@"^오전 입고\n ----- \n파손 2건\n\d{4}-\d\d-\d\d \d\d:\d\d:\d\d \[홍길동\] \n ----- \n$", Query("SELECT notes FROM o_innotes WHERE orderno = 'PO-2026-0001'"));
        }

        [Fact] // J22: back from the pallets goes to the orders, and is blocked there and on the error page
        public void HardwareBackFollowsThePages()
        {
            LogIn();
            Do("select In_ListView 0");
            Assert.StartsWith("== MainPage", Do("back"));
            // On MainPage, back is blocked.
            Assert.StartsWith("== MainPage", Do("back"));
            // With no rows in 0_app_init, the restarted app opens ErrorPage, where back is also
            // blocked.
            Execute("DELETE FROM `0_app_init`");
            Phone.Start();
            Assert.StartsWith("== ErrorPage", Do("back"));
        }
    }
}
