/*
 * Shows a popup with caller-supplied title, question and button texts, and records which button
 * closed it in a static flag.
 */
namespace MiroLor
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Pop_DisplayAlert : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        /// <summary>
        /// Shared by all instances, and each constructor resets it to false, so read it after this
        /// popup closes and before building another.
        /// </summary>
        public static bool Ret_Val;

        public Pop_DisplayAlert(string l_name, string l_query, string l_yes, string l_no)
        {
            InitializeComponent();
            Ret_Val = false;

            L_Name.Text = l_name;
            L_Query.Text = l_query;
            L_YesBut.Text = l_yes;
            L_NoBut.Text = l_no;
        }

        private void B_Yes_Clicked(object sender, System.EventArgs e)
        {
            Ret_Val = true;

            // The answer travels in Ret_Val, not in this dismiss result.
            Dismiss("");
        }

        private void B_No_Clicked(object sender, System.EventArgs e)
        {
            Ret_Val = false;

            Dismiss("");
        }
    }
}
