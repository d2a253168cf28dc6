/*
 * Shows one row of an incoming-goods list as a list cell. Eight string bindable properties hold
 * the barcode, product name, quantities, carton count and two hidden values, and a six-column grid
 * of labels displays the visible ones. The labels are not bound to the properties.
 * OnBindingContextChanged copies the property values into them and colors the whole row by
 * comparing the requested quantity with the checked quantity. The values of PImage and PTName go
 * into two hidden labels that are never placed in the grid.
 */
using System;

using Xamarin.Forms;

namespace MiroLor.CustomCS
{
    public class Custom_InProductList:ViewCell
    {
        //입고할 물품의 이미지를 보여주는 라벨(화면엔 공백처리)
        Label imageL;
        //입고할 물품의 바코드를 보여주는 라벨
        Label barL;
        //입고할 물품의 제품명을 보여주는 라벨
        Label nameL;
        //입고할 물품의 입고수량을 보여주는 라벨
        Label inL;
        //입고할 물품의 입고검수수량을 보여주는 라벨
        Label checkL;
        //입고할 물품의 본수를 보여주는 라벨
        Label mainL;
        //입고할 물품의 카톤수를 보여주는 라벨
        Label carL;
        //입고할 물품의 입고처명을 보여주는 라벨(상세화면 넘길때 데이터 전달하는용, 화면엔 보이지않음)
        Label tnameL;

        /// <summary>
        /// 셀에 보일 이미지를 표시해주는 프로퍼티(이미지 보이지않음, 그러나 데이터 가져오는 프로퍼티)
        /// </summary>
        public string PImage
        {
            set { SetValue(PImageProperty, value); }
            get { return (string)GetValue(PImageProperty); }
        }
        /// <summary>
        /// 입고할 물품의 바코드를 표시해주는 프로퍼티
        /// </summary>
        public string PBarcode
        {
            set { SetValue(PBarcodeProperty, value); }
            get { return (string)GetValue(PBarcodeProperty); }
        }
        /// <summary>
        /// 입고할 물품의 제품명을 표시해주는 프로퍼티
        /// </summary>
        public string PProductName
        {
            set { SetValue(PProductNameProperty, value); }
            get { return (string)GetValue(PProductNameProperty); }
        }
        /// <summary>
        /// 입고할 물품의 입고수량을 표시해주는 프로퍼티
        /// </summary>
        public string PInQ
        {
            set { SetValue(PInQProperty, value); }
            get { return (string)GetValue(PInQProperty); }
        }
        /// <summary>
        /// 입고할 물품의 입고검수수량을 표시해주는 프로퍼티
        /// </summary>
        public string PCheckQ
        {
            set { SetValue(PCheckQProperty, value); }
            get { return (string)GetValue(PCheckQProperty); }
        }
        /// <summary>
        /// 입고할 물품의 본수를 표시해주는 프로퍼티
        /// </summary>
        public string PMainQ
        {
            set { SetValue(PMainQProperty, value); }
            get { return (string)GetValue(PMainQProperty); }
        }
        /// <summary>
        /// 입고할 물품의 카톤수를 표시해주는 프로퍼티
        /// </summary>
        public string PCarton
        {
            set { SetValue(PCartonProperty, value); }
            get { return (string)GetValue(PCartonProperty); }
        }
        /// <summary>
        /// 입고할 물품의 입고처명을 표시해주는 프로퍼티(화면에는 보이지않음, 상세조회 시 데이터를 넘기기위해서 존재)
        /// </summary>
        public string PTName
        {
            set { SetValue(PTNameProperty, value); }
            get { return (string)GetValue(PTNameProperty); }
        }

        /// <summary>
        /// Each property is registered with an empty-string default and a TwoWay default binding
        /// mode, so an unbound property reads as "" rather than null. No property-changed callback
        /// is given, so setting a property by itself does not change any label text.
        /// </summary>
        public static readonly BindableProperty PImageProperty=BindableProperty.Create("PImage",typeof(string),typeof(Custom_InProductList),"",
            BindingMode.TwoWay);
        public static readonly BindableProperty PBarcodeProperty = BindableProperty.Create("PBarcode", typeof(string), typeof(Custom_InProductList), "",
            BindingMode.TwoWay);
        public static readonly BindableProperty PProductNameProperty = BindableProperty.Create("PProductName", typeof(string), typeof(Custom_InProductList), "",
            BindingMode.TwoWay);
        public static readonly BindableProperty PInQProperty = BindableProperty.Create("PInQ", typeof(string), typeof(Custom_InProductList), "",
            BindingMode.TwoWay);
        public static readonly BindableProperty PCheckQProperty = BindableProperty.Create("PCheckQ", typeof(string), typeof(Custom_InProductList), "",
            BindingMode.TwoWay);
        public static readonly BindableProperty PMainQProperty = BindableProperty.Create("PMainQ", typeof(string), typeof(Custom_InProductList), "",
            BindingMode.TwoWay);
        public static readonly BindableProperty PCartonProperty = BindableProperty.Create("PCarton", typeof(string), typeof(Custom_InProductList), "",
            BindingMode.TwoWay);
        public static readonly BindableProperty PTNameProperty = BindableProperty.Create("PTName", typeof(string), typeof(Custom_InProductList), "",
            BindingMode.TwoWay);

        public Custom_InProductList()
        {
            // Hidden and never added to the grid below, like tnameL, so it only keeps the copied
            // text and takes no room in the row.
            imageL = new Label { IsVisible = false };
            barL = new Label
            {
                HorizontalOptions=LayoutOptions.CenterAndExpand,
                VerticalOptions=LayoutOptions.CenterAndExpand,
                VerticalTextAlignment=TextAlignment.Center
            };
            nameL = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            inL = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            checkL = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            mainL = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            carL = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            tnameL = new Label { IsVisible = false };

            var grid = new Grid();

            // Each visible label sits in row 0 at its own column index, 0 to 5, matching the six
            // column definitions added next.
            grid.Children.Add(barL, 0, 0);
            grid.Children.Add(nameL, 1, 0);
            grid.Children.Add(inL, 2, 0);
            grid.Children.Add(checkL, 3, 0);
            grid.Children.Add(mainL, 4, 0);
            grid.Children.Add(carL, 5, 0);

            // Star widths 2,3,1,1,1,1 split the row width into ninths. For a 900-pixel row the
            // barcode gets 200, the name 300, and each of the four count columns 100.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            View = grid;
        }

        /// <summary>
        /// Runs when a new item is bound to the cell. It copies all eight property values into
        /// their labels, then picks one text color for all six visible labels. Every branch sets
        /// all six, so no color from an earlier item survives a rebinding.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // With no binding context, the labels keep the text and color they had for the
            // previous item.
            if (BindingContext == null)
                return;

            // The copy happens once per context change, so the labels show the property values as
            // they stand at this moment.
            imageL.Text = PImage;
            barL.Text = PBarcode;
            nameL.Text = PProductName;
            inL.Text = PInQ;
            checkL.Text = PCheckQ;
            mainL.Text = PMainQ;
            carL.Text = PCarton;
            tnameL.Text = PTName;

            //입고요청량과 입고검수량이 같으면 글자색 파랑
            if(PInQ.Equals(PCheckQ))
            {
                // Blue means the two quantities match exactly as strings. "10" and "10" are blue,
                // but "10" and "010" are not, and two empty strings also count as equal. PInQ must
                // be non-null here, since Equals is called on it.
                barL.TextColor = Color.Blue;
                nameL.TextColor = Color.Blue;
                inL.TextColor = Color.Blue;
                checkL.TextColor = Color.Blue;
                mainL.TextColor = Color.Blue;
                carL.TextColor = Color.Blue;
            }
            //입고요청량과 입고검수량이 다르면서, 입고검수량이 공백이나 "0"이 아니면 글자색 빨강
            else if(!string.IsNullOrEmpty(PCheckQ) && !PCheckQ.Equals("0"))
            {
                // Red only when the strings differ and the checked quantity holds something other
                // than "0". PInQ "10" with PCheckQ "7" is red, and so is "7" with "10".
                barL.TextColor = Color.Red;
                nameL.TextColor = Color.Red;
                inL.TextColor = Color.Red;
                checkL.TextColor = Color.Red;
                mainL.TextColor = Color.Red;
                carL.TextColor = Color.Red;
            }
            else
            {
                // Black covers a difference where nothing is checked yet. PInQ "10" with PCheckQ
                // "" or "0" stays black, and a null PCheckQ also lands here.
                barL.TextColor = Color.Black;
                nameL.TextColor = Color.Black;
                inL.TextColor = Color.Black;
                checkL.TextColor = Color.Black;
                mainL.TextColor = Color.Black;
                carL.TextColor = Color.Black;
            }
        }
    }
}
