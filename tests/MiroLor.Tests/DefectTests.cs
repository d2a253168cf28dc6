/*
 * Tests the defect screens of an order: the per-product list with kind totals and sorting, the
 * popup that adds a defect and the popup that saves a quantity per kind. Each step is checked on
 * the screen text and in o_defectlist, where kinds 0, 1 and 2 show as 불량, 파손 and 식검.
 */
using Xunit;

namespace MiroLor.Tests
{
    public class DefectTests : AppTest
    {
        /// <summary>
        /// Three rows: the first barcode has kind 0 with 2 and kind 1 with 1, and the second
        /// barcode has kind 2 with 4.
        /// </summary>
        const string Defects = "INSERT INTO o_defectlist(orderno, defect_gb, barcode, quantity, user) VALUES " +
            "('PO-2026-0001', 0, '8801111000011', 2, '홍길동'), ('PO-2026-0001', 1, '8801111000011', 1, '홍길동'), ('PO-2026-0001', 2, '8801111000028', 4, '홍길동')";

        /// <summary>
        /// The rows are inserted before login so the defect button finds them and opens
        /// View_Defect; with no rows it opens the add popup instead, as AddsADefect shows.
        /// </summary>
        string OpenDefects()
        {
            Execute(Defects);
            LogIn();
            return Do("select In_ListView 0", "click B_DefectList");
        }

        [Fact] // J15: the three kinds per product with totals, sorting, back to the pallets
        public void ShowsTheDefectsOfAnOrder()
        {
            // With Defects added, the kind totals become 2 + 1200 = 1202, 1 and 4 + 12 = 16, which
            // is 1219 in all over two products; 1200 shows as 1,200.
            Execute("INSERT INTO o_defectlist(orderno, defect_gb, barcode, quantity, user) VALUES " +
                "('PO-2026-0001', 2, '8801111000011', 12, '홍길동'), ('PO-2026-0001', 0, '8801111000028', 1200, '홍길동')");
            var screen = OpenDefects();
            Assert.StartsWith("== View_Defect", screen);
            Assert.Contains("L_OrderPalletno: PO-2026-0001 - 기타처리", screen);
            Assert.Contains("L_Count: 2", screen);
            Assert.Contains("L_Defect: 1219", screen);
            Assert.Contains("L_Defect_0: 1202", screen);
            Assert.Contains("L_Defect_2: 16", screen);
            Assert.Contains("#0 8801111000011 | 새우깡 | 2 | 1 | 12", screen);
            Assert.Contains("#1 8801111000028 | 양파링 | 1,200 | 0 | 4", screen);
            // Sorting by kind 2 ascending puts the second barcode (4) ahead of the first (12), and
            // the next click reverses that.
            screen = Do("click B_Defect_2");
            Assert.Contains("B_Defect_2: [식검 ▲]", screen);
            Assert.Contains("#0 8801111000028", screen);
            Assert.Contains("#0 8801111000011 | 새우깡 | 2 | 1 | 12", Do("click B_Defect_2"));
            Assert.StartsWith("== View_Pallet", Do("back"));
            // Row 2 of the pallets is the 기타처리 row, which is present because defects exist, and it
            // leads back to the defects.
            Assert.StartsWith("== View_Defect", Do("select LV_Inpallet_Data 2"));
            Execute("DELETE FROM o_defectlist");
            // The refresh reads the table again, so the deleted rows vanish and the count drops to
            // 0.
            screen = Do("refresh LV_Indefect_Data");
            Assert.Contains("L_Count: 0", screen);
            Assert.DoesNotContain("#0", screen);
        }

        [Fact] // J15, J16: with no defects the button opens the add popup; search, kind, quantity
        public void AddsADefect()
        {
            LogIn();
            var screen = Do("select In_ListView 0", "click B_DefectList");
            // With no defect for the order, the page stays on the pallets and the add popup opens
            // over it.
            Assert.StartsWith("== View_Pallet", screen);
            Assert.Contains("-- 팝업 Pop_AddDefect", screen);
            // The second search replaces the results, so row 0 is the second product; done on the
            // quantity submits the entry.
            screen = Do("type E_SearchStr 새우", "click B_Search", "type E_SearchStr 양파", "click B_Search", "select SearchList 0", "check 파손", "type E_AddDQ 3", "done E_AddDQ");
            Assert.Contains("** 알림: 추가 했습니다.", screen);
            Assert.Contains("기타처리 |  | 3 |  | 완료", screen);
            // The checkbox 파손 is stored as kind 1.
            Assert.Equal("1/8801111000028/3/홍길동", Query("SELECT CONCAT(defect_gb, '/', barcode, '/', quantity, '/', user) FROM o_defectlist"));
        }

        [Theory] // J16: the checks of the add popup
        [InlineData(false, "", "1", "품목을 선택해 주세요.")]
        [InlineData(true, "", "1", "기타 처리 종류를 선택해 주세요")]
        [InlineData(true, "불량", "", "수량을 입력해 주세요.")]
        [InlineData(true, "식검", "1.0", ".을 입력할 수 없습니다.")]
        [InlineData(true, "불량", "-", "수량을 입력해 주세요.")]
        public void RefusesAnIncompleteDefect(bool pick, string kind, string quantity, string message)
        {
            LogIn();
            Do("select In_ListView 0", "click B_DefectList", "type E_SearchStr 새우깡", "done E_SearchStr");
            if (pick) Do("select SearchList 0");
            if (kind != "") Do("check " + kind);
            // The checks run in the order item, kind, quantity, so each case shows only its first
            // missing piece, and nothing is written.
            var screen = Do("type E_AddDQ " + quantity, "click 입력");
            Assert.Contains("-- 팝업 Pop_AddDefect", screen);
            Assert.Contains("** 알림: " + message, screen);
            Assert.Equal("0", Query("SELECT COUNT(*) FROM o_defectlist"));
        }

        [Fact] // J17: switching the kind, the history, update of a kind that exists and insert of one that doesn't
        public void SavesADefect()
        {
            OpenDefects();
            // The popup opens on the first kind the product has, kind 0 with 2, and lists that
            // kind's history.
            var screen = Do("type E_InputBarcode 8801111000011", "click B_Check");
            Assert.Contains("-- 팝업 Pop_SaveDefect", screen);
            Assert.Contains("(x) 불량", screen);
            Assert.Contains("L_Defectq: 2 {LightGreen}", screen);
            Assert.Contains("홍길동\n  2\n  추가", screen);
            screen = Do("type E_Checkq 3", "done E_Checkq");
            Assert.Contains("** 알림: 저장 했습니다.", screen);
            // Saving adds to the stored quantity, 2 + 3 = 5, and updates the kind 0 row in place
            // rather than inserting another.
            Assert.Contains("#0 8801111000011 | 새우깡 | 5 | 1 | 0", screen);
            Assert.Equal("1", Query("SELECT COUNT(*) FROM o_defectlist WHERE defect_gb = 0"));
            screen = Do("select LV_Indefect_Data 0", "check 식검");
            Assert.Contains("(x) 식검", screen);
            Assert.Contains("( ) 불량", screen);
            // Switching to a kind the product lacks shows 0, and saving 6 then inserts a new kind
            // 2 row.
            Assert.Contains("L_Defectq: 0 {LightGreen}", screen);
            screen = Do("type E_Checkq 6", "click B_Save");
            Assert.Contains("#0 8801111000011 | 새우깡 | 5 | 1 | 6", screen);
            Assert.Equal("6", Query("SELECT quantity FROM o_defectlist WHERE defect_gb = 2 AND barcode = '8801111000011'"));
        }

        [Theory] // J17: the quantity checks of the save popup
        [InlineData("", "수량을 입력하세요.")]
        [InlineData("2.5", ".을 입력할 수 없습니다.")]
        [InlineData("-", "수량을 입력하세요.")]
        [InlineData("x", "수량을 입력하세요.")]
        public void RefusesABadDefectQuantity(string quantity, string message)
        {
            OpenDefects();
            // Row 1 is the second product, kind 2 with 4, and it must still be 4 after each
            // refusal.
            var screen = Do("select LV_Indefect_Data 1", "type E_Checkq " + quantity, "click B_Save");
            Assert.Contains("-- 팝업 Pop_SaveDefect", screen);
            Assert.Contains("** 알림: " + message, screen);
            Assert.Equal("4", Query("SELECT quantity FROM o_defectlist WHERE barcode = '8801111000028'"));
        }

        [Fact] // J17: set to 0 after confirmation, the kind shown only
        public void SetsADefectToZeroAfterConfirmation()
        {
            OpenDefects();
            var screen = Do("select LV_Indefect_Data 0", "click B_Zero");
            Assert.Contains("L_Query: 검수 수량을 0으로변경 하시겠습니까?", screen);
            screen = Do("click L_YesBut");
            // Only the kind shown, kind 0, is zeroed; kind 1 keeps its 1.
            Assert.Contains("#0 8801111000011 | 새우깡 | 0 | 1 | 0", screen);
        }

        [Fact] // J14: the page scanner of the defects opens the popup for the scanned barcode
        public void ScansADefectBarcode()
        {
            OpenDefects();
            // The scan stays on View_Defect. A barcode that has defects opens the save popup, and
            // one without defects opens the add popup already searched for it.
            var screen = Do("click B_BarcodeScan", "camera " + Frame("8801111000028"));
            Assert.StartsWith("== View_Defect", screen);
            Assert.Contains("-- 팝업 Pop_SaveDefect", screen);
            Assert.Contains("L_Barcode: 8801111000028", screen);
            screen = Do("click B_XBtn", "click B_BarcodeScan", "camera " + Frame("8801111000035"));
            Assert.Contains("-- 팝업 Pop_AddDefect", screen);
            Assert.Contains("#0 8801111000035 | P-0003 | 감자칩 | SH03", screen);
        }
    }
}
