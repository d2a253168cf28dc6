/*
 * Implements IMessage, registered through the Dependency attribute, by showing a Pop_ToastString
 * popup on the main page's navigation; LongAlert passes twice uPopupToastTime_3sec as its time,
 * ShortAlert passes it once.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

[assembly: Dependency(typeof(MiroLor.Message_Toast))]
namespace MiroLor
{
    public class Message_Toast : IMessage       //Pop_ToastString 으로 알림창 생성
    {
        public void LongAlert(string message)
        {
            Application.Current.MainPage.Navigation.ShowPopup(new Pop_ToastString(message, User_BindingData.uPopupToastTime_3sec * 2));
        }

        public void ShortAlert(string message)
        {
            Application.Current.MainPage.Navigation.ShowPopup(new Pop_ToastString(message, User_BindingData.uPopupToastTime_3sec));
        }
    }
}
