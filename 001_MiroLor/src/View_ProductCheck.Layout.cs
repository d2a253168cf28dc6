/*
 * Builds the whole page layout in code (user row, title, barcode entry, five summary cards, sort
 * buttons, pull-to-refresh list, work buttons) and attaches each control's event handler.
 */
using Xamarin.Forms;

namespace MiroLor
{
    //페이지 클래스
    public partial class View_ProductCheck : ContentPage
    {
        private Image I_UserImg;
        private Label L_Id, L_Logout, L_OrderPalletno, L_PalletNo, L_Count, L_In_Q, L_Check_Q, L_Status;
        private Button B_BarcodeScan, B_Check, B_Barcode, B_Prodname, B_In_Q, B_Check_Q, B_Main_Q, B_Carton, B_Check_St, B_Check_Add, B_Check_End;
        private Entry E_InputBarcode;
        private ListView LV_Inproduct_Data;

        //리스트뷰 행 템플릿 로더
        private sealed class ItemTemplateLoader
        {
            /// <summary>
            /// Assigned only after the DataTemplate is built; this works because root is read only
            /// when a row is created.
            /// </summary>
            internal View_ProductCheck root;

            internal object LoadDataTemplate()
            {
                return root.InProduct_Template().CreateContent();
            }
        }

        //화면 레이아웃 구성
        private void InitializeComponent()
        {
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetHasNavigationBar(this, false);

            StackLayout Root_Layout = new StackLayout();
            Root_Layout.Margin = (Thickness)Application.Current.Resources["PageMargin"];

            //사용자 정보 영역
            StackLayout User_Layout = new StackLayout();
            User_Layout.Orientation = StackOrientation.Horizontal;

            I_UserImg = new Image();
            I_UserImg.Aspect = Aspect.AspectFit;
            I_UserImg.Margin = new Thickness(0, 0, 20, 0);
            I_UserImg.MinimumWidthRequest = (double)Application.Current.Resources["UImageSize"];
            I_UserImg.WidthRequest = (double)Application.Current.Resources["UImageSize"];
            I_UserImg.MinimumHeightRequest = (double)Application.Current.Resources["UImageSize"];
            I_UserImg.HeightRequest = (double)Application.Current.Resources["UImageSize"];
            User_Layout.Children.Add(I_UserImg);

            L_Id = new Label();
            L_Id.HorizontalOptions = LayoutOptions.Start;
            User_Layout.Children.Add(L_Id);

            L_Logout = new Label();
            L_Logout.Text = "로그아웃";
            L_Logout.HorizontalOptions = LayoutOptions.EndAndExpand;
            User_Layout.Children.Add(L_Logout);

            Root_Layout.Children.Add(User_Layout);

            //타이틀 영역
            StackLayout Title_Layout = new StackLayout();
            Frame Title_Frame = new Frame();
            Title_Frame.MinimumHeightRequest = (double)Application.Current.Resources["TitleHeight"];
            Title_Frame.HeightRequest = (double)Application.Current.Resources["TitleHeight"];
            Title_Frame.Padding = (Thickness)Application.Current.Resources["PopMargin"];

            L_OrderPalletno = new Label();
            L_OrderPalletno.VerticalTextAlignment = TextAlignment.Center;
            L_OrderPalletno.HorizontalTextAlignment = TextAlignment.Center;
            Title_Frame.Content = L_OrderPalletno;

            Title_Layout.Children.Add(Title_Frame);
            Root_Layout.Children.Add(Title_Layout);

            //바코드 입력 영역
            StackLayout Search_Layout = new StackLayout();
            Grid Search_Grid = new Grid();
            Search_Grid.RowDefinitions.Add(new RowDefinition { Height = (double)Application.Current.Resources["TitleHeight"] });
            Search_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (double)Application.Current.Resources["PNoteButSize"] });
            Search_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Search_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (double)Application.Current.Resources["PNoteButSize"] });

            B_BarcodeScan = new Button();
            B_BarcodeScan.Text = "스캔";
            B_BarcodeScan.Clicked += B_BarcodeScan_Clicked;
            B_BarcodeScan.BackgroundColor = Color.DarkGray;
            B_BarcodeScan.TextColor = Color.White;
            B_BarcodeScan.FontAttributes = FontAttributes.Bold;
            Search_Grid.Children.Add(B_BarcodeScan, 0, 0);

            E_InputBarcode = new Entry();
            E_InputBarcode.Placeholder = "바코드를 입력하세요.";
            E_InputBarcode.Completed += E_InputBarcode_Completed;
            E_InputBarcode.TextColor = Color.Gray;
            E_InputBarcode.VerticalTextAlignment = TextAlignment.Center;
            E_InputBarcode.HorizontalTextAlignment = TextAlignment.Center;
            Search_Grid.Children.Add(E_InputBarcode, 1, 0);

            B_Check = new Button();
            B_Check.Text = "확인";
            B_Check.Clicked += B_Check_Clicked;
            B_Check.FontAttributes = FontAttributes.Bold;
            Search_Grid.Children.Add(B_Check, 2, 0);

            Search_Layout.Children.Add(Search_Grid);
            Root_Layout.Children.Add(Search_Layout);

            //정보 및 리스트뷰 영역
            StackLayout Data_Layout = new StackLayout();
            Data_Layout.VerticalOptions = LayoutOptions.FillAndExpand;

            Grid Info_Grid = new Grid();
            Info_Grid.RowDefinitions.Add(new RowDefinition { Height = (double)Application.Current.Resources["RowHeight"] });

            Frame Make_InfoFrame(string Title_Txt, Label Value_Label)
            {
                Frame Info_Frame = new Frame();
                Info_Frame.BorderColor = Color.Gray;
                Info_Frame.CornerRadius = 5f;
                Info_Frame.Padding = 4;
                Info_Frame.Margin = new Thickness(0, 0, 0, 0);

                StackLayout Info_Layout = new StackLayout();

                Label Title_Label = new Label();
                Title_Label.Text = Title_Txt;
                Title_Label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                Title_Label.FontAttributes = FontAttributes.Bold;
                Info_Layout.Children.Add(Title_Label);

                BoxView Line_View = new BoxView
                {
                    Color = Color.Gray,
                    HeightRequest = 2,
                    HorizontalOptions = LayoutOptions.Fill
                };
                Info_Layout.Children.Add(Line_View);

                Value_Label.VerticalTextAlignment = TextAlignment.Center;
                Value_Label.HorizontalTextAlignment = TextAlignment.Center;
                Value_Label.HorizontalOptions = LayoutOptions.FillAndExpand;
                Value_Label.VerticalOptions = LayoutOptions.FillAndExpand;
                Info_Layout.Children.Add(Value_Label);

                Info_Frame.Content = Info_Layout;
                return Info_Frame;
            }

            L_PalletNo = new Label();
            Info_Grid.Children.Add(Make_InfoFrame("파렛 번호", L_PalletNo), 0, 0);
            L_Count = new Label();
            Info_Grid.Children.Add(Make_InfoFrame("총 상품 개수", L_Count), 1, 0);
            L_In_Q = new Label();
            Info_Grid.Children.Add(Make_InfoFrame("총 입고예정수량", L_In_Q), 2, 0);
            L_Check_Q = new Label();
            Info_Grid.Children.Add(Make_InfoFrame("총 검수 수량", L_Check_Q), 3, 0);
            L_Status = new Label();
            Info_Grid.Children.Add(Make_InfoFrame("작업 상태", L_Status), 4, 0);

            Data_Layout.Children.Add(Info_Grid);

            StackLayout List_Layout = new StackLayout();
            List_Layout.VerticalOptions = LayoutOptions.FillAndExpand;

            //리스트뷰 Sorting 버튼
            Grid Sorting_Grid = new Grid();
            Sorting_Grid.MinimumHeightRequest = (double)Application.Current.Resources["TitleHeight"];
            Sorting_Grid.HeightRequest = (double)Application.Current.Resources["TitleHeight"];
            Sorting_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            Sorting_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            Sorting_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Sorting_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Sorting_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Sorting_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            B_Barcode = new Button();
            B_Barcode.Text = "바코드";
            B_Barcode.Clicked += ListView_Sorting_Clicked;
            Sorting_Grid.Children.Add(B_Barcode, 0, 0);

            B_Prodname = new Button();
            B_Prodname.Text = "품목명";
            B_Prodname.Clicked += ListView_Sorting_Clicked;
            Sorting_Grid.Children.Add(B_Prodname, 1, 0);

            B_In_Q = new Button();
            B_In_Q.Text = "입고예정";
            B_In_Q.Clicked += ListView_Sorting_Clicked;
            Sorting_Grid.Children.Add(B_In_Q, 2, 0);

            B_Check_Q = new Button();
            B_Check_Q.Text = "검수";
            B_Check_Q.Clicked += ListView_Sorting_Clicked;
            Sorting_Grid.Children.Add(B_Check_Q, 3, 0);

            B_Main_Q = new Button();
            B_Main_Q.Text = "본사";
            B_Main_Q.Clicked += ListView_Sorting_Clicked;
            Sorting_Grid.Children.Add(B_Main_Q, 4, 0);

            B_Carton = new Button();
            B_Carton.Text = "카톤";
            B_Carton.Clicked += ListView_Sorting_Clicked;
            Sorting_Grid.Children.Add(B_Carton, 5, 0);

            List_Layout.Children.Add(Sorting_Grid);

            LV_Inproduct_Data = new ListView();
            LV_Inproduct_Data.IsPullToRefreshEnabled = true;
            LV_Inproduct_Data.ItemSelected += LV_Inproduct_Data_ItemSelected;
            LV_Inproduct_Data.RowHeight = (int)Application.Current.Resources["RowSmallHeight"];
            LV_Inproduct_Data.VerticalOptions = LayoutOptions.FillAndExpand;

            ItemTemplateLoader Template_Loader = new ItemTemplateLoader();
            DataTemplate T_DataTemplate_In = new DataTemplate(Template_Loader.LoadDataTemplate);
            Template_Loader.root = this;
            LV_Inproduct_Data.ItemTemplate = T_DataTemplate_In;

            List_Layout.Children.Add(LV_Inproduct_Data);
            Data_Layout.Children.Add(List_Layout);
            Root_Layout.Children.Add(Data_Layout);

            //작업 버튼 영역
            Grid Work_Grid = new Grid();
            Work_Grid.HeightRequest = (double)Application.Current.Resources["TitleHeight"];
            Work_Grid.MinimumHeightRequest = (double)Application.Current.Resources["TitleHeight"];
            Work_Grid.VerticalOptions = LayoutOptions.End;

            B_Check_St = new Button();
            B_Check_St.Text = "작업중";
            B_Check_St.Clicked += B_Check_St_Clicked;
            B_Check_St.BackgroundColor = Color.DarkGray;
            B_Check_St.TextColor = Color.White;
            B_Check_St.FontAttributes = FontAttributes.Bold;
            Work_Grid.Children.Add(B_Check_St, 0, 0);

            B_Check_Add = new Button();
            B_Check_Add.Text = "추가";
            B_Check_Add.Clicked += B_Check_Add_Clicked;
            B_Check_Add.BackgroundColor = Color.LightGreen;
            B_Check_Add.TextColor = Color.White;
            B_Check_Add.FontAttributes = FontAttributes.Bold;
            Work_Grid.Children.Add(B_Check_Add, 1, 0);

            B_Check_End = new Button();
            B_Check_End.Text = "완료";
            B_Check_End.Clicked += B_Check_End_Clicked;
            B_Check_End.BackgroundColor = Color.DarkBlue;
            B_Check_End.TextColor = Color.White;
            B_Check_End.FontAttributes = FontAttributes.Bold;
            Work_Grid.Children.Add(B_Check_End, 2, 0);

            Root_Layout.Children.Add(Work_Grid);

            this.Content = Root_Layout;
        }
    }
}
