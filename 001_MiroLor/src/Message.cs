/*
 * Contract for showing a text message as a long or short alert.
 */
namespace MiroLor
{
    public interface IMessage       //Xamarin에서 알림창 생성
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
