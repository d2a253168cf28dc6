/*
 * Four plain view-model classes carry rows of text for list displays: defects per scanned item,
 * incoming orders, products within an order, and product search hits. Each class has only string
 * properties, which its constructor fills from positional arguments. No other logic is involved.
 * Quantities, rates and dates are therefore held as display text rather than numbers, so any
 * numeric formatting has to happen before construction. View_InProductList's property names are
 * the binding paths that the product list's cell template uses.
 */
namespace MiroLor.ModelCS
{
    /// <summary>
    /// Holds up to three defect texts for one barcode; the three slots are fixed properties, not a
    /// collection.
    /// </summary>
    public class View_InDefectList
    {
        public string InBarcode { get; set; }
        public string InProdname { get; set; }
        public string InDefect_0 { get; set; }
        public string InDefect_1 { get; set; }
        public string InDefect_2 { get; set; }

        public View_InDefectList(string barcode, string prodname, string defect_0, string defect_1, string defect_2)
        {
            InBarcode = barcode;
            InProdname = prodname;
            InDefect_0 = defect_0;
            InDefect_1 = defect_1;
            InDefect_2 = defect_2;
        }
    }

    public class View_InList
    {
        public string InDate { get; set; }
        public string InOrderNo { get; set; }
        public string InAllQ { get; set; }
        public string InState { get; set; }
        public string InPalletNo { get; set; }
        public string InPalletQ { get; set; }
        public string InCheckQ { get; set; }
        public string InCarton { get; set; }
        public string InRate { get; set; }

        /// <summary>
        /// Arguments map by position: q becomes InAllQ, order becomes InOrderNo, and rate becomes
        /// InRate, so callers must keep this nine-argument order.
        /// </summary>
        public View_InList(string date, string order, string q, string state, string pallet, string palletq, string checkq, string carton, string rate)
        {
            InDate = date;
            InOrderNo = order;
            InAllQ = q;
            InState = state;
            InPalletNo = pallet;
            InPalletQ = palletq;
            InCheckQ = checkq;
            InCarton = carton;
            InRate = rate;
        }
    }

    public class View_InProductList
    {
        public string PImage { get; set; }
        public string PBarcode { get; set; }
        public string PProductName { get; set; }
        public string PInQ { get; set; }
        public string PCheckQ { get; set; }
        public string PMainQ { get; set; }
        public string PCarton { get; set; }
        public string PTName { get; set; }

        /// <summary>
        /// PImage and PTName are stored but not bound by the list cell template; PTName carries the
        /// row's source label alongside the displayed fields.
        /// </summary>
        public View_InProductList(string image, string barcode, string prodname, string in_q, string check_q, string main_q, string carton, string tname)
        {
            PImage = image;
            PBarcode = barcode;
            PProductName = prodname;
            PInQ = in_q;
            PCheckQ = check_q;
            PMainQ = main_q;
            PCarton = carton;
            PTName = tname;
        }
    }

    public class View_SearchList
    {
        public string Search_Barcode { get; set; }
        public string Search_Prodcode { get; set; }
        public string Search_Prodname { get; set; }
        public string Search_Shape { get; set; }

        /// <summary>
        /// Stores one search hit: barcode, product code, name and shape, in that order.
        /// </summary>
        public View_SearchList(string barcode, string prodcode, string prodname, string shape)
        {
            Search_Barcode = barcode;
            Search_Prodcode = prodcode;
            Search_Prodname = prodname;
            Search_Shape = shape;
        }
    }
}
