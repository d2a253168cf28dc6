/*
 * Stores shared margins and sizes as named resources, then shows the login page inside a
 * navigation page.
 */
using Xamarin.Forms;

namespace MiroLor
{
    public class App : Application
    {
        public App()
        {
            Resources.Add("PageMargin", new Thickness(10));
            Resources.Add("PopMargin", new Thickness(5));
            Resources.Add("TitleHeight", 50d);
            Resources.Add("UImageSize", 40d);
            Resources.Add("RowHeight", 70d);
            Resources.Add("PNoteButSize", 60d);
            Resources.Add("PImageSize", 150d);
            // An int, unlike the doubles above; read it back as int.
            Resources.Add("RowSmallHeight", 40);

            MainPage = new NavigationPage(new LoginPage());
        }
    }
}
