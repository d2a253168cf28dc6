/*
 * Logs out by blanking the shared static user fields, then replacing the app's root page with a
 * new login page.
 */
namespace MiroLor
{
    public class LogoutActivity
    {
        public static void Logout()
        {
            User_Constants.Uid = string.Empty;
            User_Constants.Uphone = string.Empty;
            User_Constants.Upw = string.Empty;
            User_Constants.Udept = string.Empty;
            User_Constants.Ugb = string.Empty;
            // Setting a new root page discards the old navigation stack.
            Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new LoginPage());
        }
    }
}
