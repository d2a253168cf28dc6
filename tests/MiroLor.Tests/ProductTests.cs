/*
 * Tests the product check of pallet 1: the list with counts and rate, sorting, the save popup with
 * its calculator and zeroing, and the picture popup. It also covers the add popup for unlisted
 * products, finishing a pallet and the two camera scanners, each checked on the screen text and in
 * the tables.
 */
using System.Net;
using System.Net.Http;
using Xunit;

namespace MiroLor.Tests
{
    public class ProductTests : AppTest
    {
        [Fact] // J9: products, count, sums and rate
        public void ShowsTheProductsOfAPallet()
        {
            // Pallet 1 lists the first barcode (idx 1, planned 10) and the second (idx 2, planned
            // 20); the third barcode is added unplanned.
            Execute("UPDATE o_inchecklist SET quantity = 10, worker = '홍길동' WHERE idx = 1");
            Execute("UPDATE o_inchecklist SET quantity = 7, worker = '홍길동' WHERE idx = 2");
            Execute("INSERT INTO o_inaddlist(orderno, palletno, barcode, quantity, user) VALUES ('PO-2026-0001', '1', '8801111000035', 3, '홍길동')");
            var screen = OpenPallet();
            Assert.StartsWith("== View_ProductCheck", screen);
            Assert.Contains("L_OrderPalletno: PO-2026-0001 - 1", screen);
            Assert.Contains("L_Count: 3", screen);
            // In_Q sums the planned quantities, 10 + 20 = 30. Check_Q sums the checked ones,
            // including the addition, 10 + 7 + 3 = 20, and the rate 20/30 = 66.7% shows as 67%.
            Assert.Contains("L_In_Q: 30", screen);
            Assert.Contains("L_Check_Q: 20", screen);
            Assert.Contains("L_Status: 작업(67%)", screen);
            // Custom_InProductList: blue when checked as planned, red when checked otherwise, black when not checked
            Assert.Contains("#0 8801111000011 | 새우깡 | 10 | 10 | 10 | 1 {Blue}", screen);
            Assert.Contains("#1 8801111000028 | 양파링 | 20 | 7 | 20 | 2 {Red}", screen);
            Assert.Contains("#2 8801111000035 | 감자칩 | 0 | 3 | 0 | 0 {Red}", screen);
        }

        [Fact] // J9: sorting
        public void SortsTheProducts()
        {
            // Raising the carton of o_inlist row 1 to 12 changes the order the carton sort gives,
            // putting the second product first.
            Execute("UPDATE o_inlist SET carton = 12 WHERE idx = 1");
            OpenPallet();
            var screen = Do("click B_Prodname");
            Assert.Contains("B_Prodname: [품목명 ▲]", screen);
            Assert.Contains("#0 8801111000011 | 새우깡", screen);
            screen = Do("click B_Prodname");
            Assert.Contains("B_Prodname: [품목명 ▼]", screen);
            Assert.Contains("#0 8801111000028 | 양파링", screen);
            screen = Do("click B_Carton");
            Assert.Contains("B_Prodname: [품목명 ]", screen);
            Assert.Contains("B_Carton: [카톤 ▲]", screen);
            Assert.Contains("#0 8801111000028 | 양파링 | 20 | 0 | 20 | 2", screen);
        }

        [Fact] // J10, J11: a typed known barcode opens the save popup; box x pieces + singles, history
        public void SavesTheCheckedQuantityOfAKnownBarcode()
        {
            OpenPallet();
            // done on the barcode entry looks the barcode up; a barcode listed on the pallet opens
            // the save popup with its shape picture.
            var screen = Do("type E_InputBarcode 8801111000011", "done E_InputBarcode");
            Assert.Contains("-- 팝업 Pop_SaveProductCheck", screen);
            Assert.Contains("L_Prodname: 새우깡", screen);
            Assert.Contains("I_image: (그림 http://images.example/ShapeImage/SH01.jpg)", screen);
            // The calculator fills E_Checkq with boxes × pieces + singles: 2 × 3 + 1 = 7.
            screen = Do("type E_BoxNum 2", "done E_BoxNum", "type E_PcsNum 3", "done E_PcsNum", "type E_PlusNum 1", "done E_PlusNum");
            Assert.Contains("E_Checkq: <7>", screen);
            screen = Do("click B_Save");
            Assert.DoesNotContain("Pop_SaveProductCheck", screen);
            // 7 checked against 10 planned shows red, and the rate is now 7/30 = 23.3%, shown as
            // 23%.
            Assert.Contains("#0 8801111000011 | 새우깡 | 10 | 7 | 10 | 1 {Red}", screen);
            Assert.Contains("L_Status: 작업(23%)", screen);
            Assert.Equal("7/홍길동", Query("SELECT CONCAT(quantity, '/', worker) FROM o_inchecklist WHERE idx = 1"));
            // Entering 3 for a product already at 7 adds to it, giving 10; reopening the popup
            // shows that total and a history entry for each save.
            screen = Do("select LV_Inproduct_Data 0", "type E_Checkq 3", "done E_Checkq", "select LV_Inproduct_Data 0");
            Assert.Contains("L_Checkq: 10 {DeepPink}", screen);
            Assert.Contains("홍길동\n  10\n  검수", screen);
            Assert.Contains("홍길동\n  7\n  검수", screen);
        }

        [Theory] // J11: quantity checks of the save popup and its calculator
        [InlineData("E_Checkq", "", "수량을 입력하세요.")]
        [InlineData("E_Checkq", "1.5", ".을 입력할 수 없습니다.")]
        [InlineData("E_Checkq", "5-", "수량을 입력하세요.")]
        [InlineData("E_BoxNum", "", "계산 - 박스수를 입력하세요.")]
        [InlineData("E_BoxNum", "2.", ".을 입력할 수 없습니다.")]
        [InlineData("E_PcsNum", "", "계산 - 박스수를 입력해주세요.")]
        [InlineData("E_PlusNum", "5-", "수량을 입력하세요.")]
        [InlineData("E_PlusNum", "", "계산 - 단품수를 입력해 주세요.")]
        public void RefusesBadQuantities(string entry, string text, string message)
        {
            OpenPallet();
            // Each entry validates on done; a refusal keeps the popup open and writes no row to
            // oni_loglist.
            var screen = Do("select LV_Inproduct_Data 0", $"type {entry} {text}", "done " + entry);
            Assert.Contains("-- 팝업 Pop_SaveProductCheck", screen);
            Assert.Contains("** 알림: " + message, screen);
            Assert.Equal("0", Query("SELECT COUNT(*) FROM oni_loglist"));
        }

        [Fact] // J11, J19, J22: set to 0 only after the yes/no popup says yes; back on it, after an earlier yes, is a no
        public void SetsTheQuantityToZeroAfterConfirmation()
        {
            Execute("UPDATE o_inchecklist SET quantity = 10, worker = '홍길동' WHERE idx IN (1, 2)");
            OpenPallet();
            var screen = Do("select LV_Inproduct_Data 0", "click B_Zero");
            Assert.Contains("-- 팝업 Pop_DisplayAlert", screen);
            Assert.Contains("L_Query: 검수 수량을 0으로변경 하시겠습니까?", screen);
            // Yes sets the checked quantity to 0, which turns the row black as unchecked.
            screen = Do("click L_YesBut");
            Assert.DoesNotContain("팝업", screen);
            Assert.Contains("#0 8801111000011 | 새우깡 | 10 | 0 | 10 | 1 {Black}", screen);
            // Back on the yes/no popup closes it as a no and leaves the save popup open; an
            // explicit no does the same, and the quantity stays 10.
            screen = Do("select LV_Inproduct_Data 1", "click B_Zero", "back");
            Assert.Contains("-- 팝업 Pop_SaveProductCheck", screen);
            screen = Do("click B_Zero", "click L_NoBut");
            Assert.Contains("-- 팝업 Pop_SaveProductCheck", screen);
            Assert.Equal("10", Query("SELECT quantity FROM o_inchecklist WHERE idx = 2"));
        }

        [Fact] // J21: the picture popup, with the "no image" picture when the product has none or the image server is out of reach
        public void ShowsThePicturePopup()
        {
            OpenPallet();
            var screen = Do("select LV_Inproduct_Data 0", "tap I_image");
            Assert.Contains("-- 팝업 Pop_Image\n  I_image: (그림 http://images.example/ShapeImage/SH01.jpg)", screen);
            // The second product has no image, so its picture falls back to noimage.jpg.
            screen = Do("back", "click B_XBtn", "select LV_Inproduct_Data 1");
            Assert.Contains("I_image: (그림 http://images.example/ShapeImage/noimage.jpg)", screen);
            screen = Do("tap I_image");
            Assert.Contains("-- 팝업 Pop_Image\n  I_image: (그림 http://images.example/ShapeImage/noimage.jpg)", screen);
            var proxy = HttpClient.DefaultProxy;
            // A proxy at loopback port 9 puts the image server out of reach, so even the first
            // product's picture falls back to noimage.jpg; finally restores the proxy for later
            // tests.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
            try
            {
                Assert.Contains("I_image: (그림 http://images.example/ShapeImage/noimage.jpg)", Do("back", "click B_XBtn", "select LV_Inproduct_Data 0"));
                Assert.Contains("-- 팝업 Pop_Image\n  I_image: (그림 http://images.example/ShapeImage/noimage.jpg)", Do("tap I_image"));
            }
            finally { HttpClient.DefaultProxy = proxy; }
        }

        [Fact] // J10, J12: an unknown barcode opens the add popup; the product goes into o_inaddlist
        public void AddsAnUnlistedProduct()
        {
            OpenPallet();
            // A barcode not on the pallet opens the add popup, already searched for it.
            var screen = Do("type E_InputBarcode 8801111000035", "click B_Check");
            Assert.Contains("-- 팝업 Pop_AddProductCheck", screen);
            Assert.Contains("#0 8801111000035 | P-0003 | 감자칩 | SH03", screen);
            // The addition goes to o_inaddlist and appears as a red row with 0 planned.
            screen = Do("select SearchList 0", "type E_AddQ 4", "done E_AddQ");
            Assert.DoesNotContain("Pop_AddProductCheck", screen);
            Assert.Contains("** 알림: 추가 했습니다.", screen);
            Assert.Contains("#2 8801111000035 | 감자칩 | 0 | 4 | 0 | 0 {Red}", screen);
            Assert.Equal("4/홍길동", Query("SELECT CONCAT(quantity, '/', user) FROM o_inaddlist WHERE barcode = '8801111000035'"));
            // Adding the same product again through a fresh search sums into the same row, 4 + 2 =
            // 6.
            Do("click B_Check_Add", "type E_SearchStr 감자", "click B_Search", "select SearchList 0", "type E_AddQ 2", "done E_AddQ");
            Assert.Equal("6", Query("SELECT quantity FROM o_inaddlist WHERE barcode = '8801111000035'"));
        }

        [Fact] // J12: a product already listed for the pallet goes into o_inchecklist
        public void AddsToAListedProduct()
        {
            Execute("UPDATE o_inchecklist SET quantity = 5 WHERE idx = 2");
            OpenPallet();
            // Opening the add popup before any search shows a reminder to search for a product.
            var screen = Do("click B_Check_Add");
            Assert.Contains("** 알림: 제품을 검색하세요.", screen);
            // The second search replaces the results, so row 0 is the second product, which is on
            // the pallet list.
            screen = Do("type E_SearchStr 새우", "done E_SearchStr", "type E_SearchStr 양파", "done E_SearchStr", "select SearchList 0", "type E_AddQ 3", "click 입력");
            Assert.Contains("** 알림: 기존 입고검수리스트에 있는 품목입니다.", screen);
            // A listed product's quantity goes into o_inchecklist instead, 5 + 3 = 8, and nothing
            // goes into o_inaddlist.
            Assert.Equal("8", Query("SELECT quantity FROM o_inchecklist WHERE idx = 2"));
            Assert.Equal("0", Query("SELECT COUNT(*) FROM o_inaddlist"));
        }

        [Theory] // J12: the checks of the add popup
        [InlineData(false, "1", "품목을 선택해 주세요.")]
        [InlineData(true, "", "수량을 입력해 주세요.")]
        [InlineData(true, "0.5", ".을 입력할 수 없습니다.")]
        [InlineData(true, "-", "수량을 입력해 주세요.")]
        public void RefusesAnIncompleteAddition(bool pick, string quantity, string message)
        {
            OpenPallet();
            Do("click B_Check_Add", "type E_SearchStr 감자칩", "click B_Search");
            if (pick) Do("select SearchList 0");
            // The item check comes before the quantity checks, and no refused addition writes a
            // row.
            var screen = Do("type E_AddQ " + quantity, "done E_AddQ");
            Assert.Contains("-- 팝업 Pop_AddProductCheck", screen);
            Assert.Contains("** 알림: " + message, screen);
            Assert.Equal("0", Query("SELECT COUNT(*) FROM o_inaddlist"));
        }

        [Fact] // J13
        public void MarksThePalletDoneAndInProgress()
        {
            Execute("UPDATE o_inchecklist SET quantity = 30, worker = '홍길동' WHERE idx = 1");
            OpenPallet();
            // Finishing sets state_gb to 1 on every row of the pallet (MIN is 1) and returns to
            // the pallets, where 30 of 30 shows 완료(100%).
            var screen = Do("click B_Check_End");
            Assert.StartsWith("== View_Pallet", screen);
            Assert.Contains("#0 1 | 30 | 30 | 3 | 완료(100%)", screen);
            Assert.Equal("1", Query("SELECT MIN(state_gb) FROM o_inlist WHERE orderno = 'PO-2026-0001' AND palletno = '1'"));
            // Restarting the work puts every row back to state 0 (MAX is 0), and the checked
            // quantity stays the same.
            screen = Do("select LV_Inpallet_Data 0", "click B_Check_St");
            Assert.Contains("#0 1 | 30 | 30 | 3 | 작업(100%)", screen);
            Assert.Equal("0", Query("SELECT MAX(state_gb) FROM o_inlist WHERE orderno = 'PO-2026-0001' AND palletno = '1'"));
        }

        [Fact] // J22: back from the products goes to the pallets
        public void BackGoesToThePallets()
        {
            OpenPallet();
            Assert.StartsWith("== View_Pallet", Do("back"));
        }
    
        [Fact] // J14: the page scanner hands the barcode back to the product check
        public void ScansABarcodeWithTheCamera()
        {
            OpenPallet();
            // The page scanner is a page of its own and shows the order number.
            var screen = Do("click B_BarcodeScan");
            Assert.StartsWith("== View_BarCodeCam", screen);
            Assert.Contains("L_Orderno: PO-2026-0001", screen);
            // The decoded barcode returns to the product check and opens its save popup, as a
            // typed barcode would.
            screen = Do("camera " + Frame("8801111000028"));
            Assert.StartsWith("== View_ProductCheck", screen);
            Assert.Contains("-- 팝업 Pop_SaveProductCheck", screen);
            Assert.Contains("L_Prodname: 양파링", screen);
        }

        [Fact] // J14: the popup scanner of the add popup searches the scanned barcode
        public void ScansABarcodeInTheAddPopup()
        {
            OpenPallet();
            var screen = Do("click B_Check_Add", "click 스캔");
            Assert.Contains("-- 팝업 Pop_BarcodeScanner", screen);
            // The popup scanner closes itself on a decode and runs the product search with the
            // scanned barcode.
            screen = Do("camera " + Frame("8801111000035"));
            Assert.DoesNotContain("Pop_BarcodeScanner", screen);
            Assert.Contains("#0 8801111000035 | P-0003 | 감자칩 | SH03", screen);
        }
    }
}
