/*
 * Shows one row of a product search result as a list cell with four columns: barcode, product
 * code, product name and unit. Four string bindable properties receive the data through outside
 * bindings. OnBindingContextChanged copies them into four labels laid out in a grid. There is no
 * row coloring and no hidden label.
 */
using Xamarin.Forms;

namespace MiroLor.CustomCS
{
    public class Custom_SearchList : ViewCell
    {
    //리스트에 들어갈 바코드를 보여주는 라벨
        Label barcodeL;
    //리스트에 들어갈 제품코드를 보여주는 라벨
        Label prodcodeL;
    //리스트에 들어갈 제품명을 보여주는 라벨
        Label prodnameL;
    //리스트에 들어갈 단위를 보여주는 라벨
        Label shapeL;

    /// <summary>
    /// 셀에 보일 바코드를 표시해주는 프로퍼티
    /// </summary>
    public string Search_Barcode
        {
            set { SetValue(Search_BarcodeProperty, value); }
            get { return (string)GetValue(Search_BarcodeProperty); }
        }
    /// <summary>
    /// 셀에 보일 제품코드를 표시해주는 프로퍼티
    /// </summary>
    public string Search_Prodcode
        {
            set { SetValue(Search_ProdcodeProperty, value); }
            get { return (string)GetValue(Search_ProdcodeProperty); }
        }
    /// <summary>
    /// 셀에 보일 제품명을 표시해주는 프로퍼티
    /// </summary>
    public string Search_Prodname
        {
            set { SetValue(Search_ProdnameProperty, value); }
            get { return (string)GetValue(Search_ProdnameProperty); }
        }
    /// <summary>
    /// 셀에 보일 단위를 표시해주는 프로퍼티
    /// </summary>
    public string Search_Shape
        {
            set { SetValue(Search_ShapeProperty, value); }
            get { return (string)GetValue(Search_ShapeProperty); }
        }

        /// <summary>
        /// Each property is registered with an empty-string default, a TwoWay default mode and no
        /// change callback. Labels therefore get new text only in OnBindingContextChanged.
        /// </summary>
        public static readonly BindableProperty Search_BarcodeProperty = BindableProperty.Create("Search_Barcode", typeof(string), typeof(Custom_SearchList),"",
            BindingMode.TwoWay);
        public static readonly BindableProperty Search_ProdcodeProperty = BindableProperty.Create("Search_Prodcode", typeof(string), typeof(Custom_SearchList), "",
            BindingMode.TwoWay);
        public static readonly BindableProperty Search_ProdnameProperty = BindableProperty.Create("Search_Prodname", typeof(string), typeof(Custom_SearchList), "",
            BindingMode.TwoWay);
        public static readonly BindableProperty Search_ShapeProperty = BindableProperty.Create("Search_Shape", typeof(string), typeof(Custom_SearchList),"",
            BindingMode.TwoWay);

        /// <summary>
        /// 셀 정보를 정의하는 생성자
        /// </summary>
        public Custom_SearchList()
        {
            //뷰셀을 4열로 나누어서 각 열에 표시할 정보(바코드, 제품코드, 제품명, 단위)의 라벨 생성
            var grid = new Grid();
            // Star widths 3,2,4,1 divide the row into tenths. For a 500-pixel row the barcode gets
            // 150, the product code 100, the name 200 and the unit 50.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            barcodeL = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            prodcodeL = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            prodnameL = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            shapeL = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };

            // Added without a position, the barcode label falls into the grid's default row 0,
            // column 0, which is the first column defined above.
            grid.Children.Add(barcodeL);
            grid.Children.Add(prodcodeL, 1, 0);
            grid.Children.Add(prodnameL, 2, 0);
            grid.Children.Add(shapeL, 3, 0);

            View = grid;
        }

        /// <summary>
        /// 셀에 추가된 내용의 값을 바꿔주는 이벤트
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // Base handling runs first, then the four property values are copied. With a null
            // context, the labels keep the previous item's text.
            base.OnBindingContextChanged();

            if (BindingContext == null)
                return;

            // A property still at its default shows as an empty label, since the registered
            // default is "".
            barcodeL.Text = Search_Barcode;
            prodcodeL.Text = Search_Prodcode;
            prodnameL.Text = Search_Prodname;
            shapeL.Text = Search_Shape;
        }
    }
}
