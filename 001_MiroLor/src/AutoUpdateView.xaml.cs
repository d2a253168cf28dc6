/*
 * Opens the over-the-air update address held in Common_Datas.INI_OTAURL in the platform launcher
 * as soon as this page is built, without awaiting it.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutoUpdateView : ContentPage
    {
        public AutoUpdateView()
        {
            InitializeComponent();
            Launcher.OpenAsync(Common_Datas.INI_OTAURL);
        }
    }
}
