// Stand-in for Xamarin.CommunityToolkit (not served here): a popup is shown to the host over the page; the task of
// ShowPopupAsync ends with the first Dismiss. A Dismiss before the popup is shown ends the task, but the popup
// stays shown until the next Dismiss, as the toolkit's Android renderer behaves.
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty("Content")]
    public class Popup<T> : VisualElement
    {
        View content;
        bool shown;
        internal readonly TaskCompletionSource<T> Result = new TaskCompletionSource<T>();
        public View Content { get => content; set { content = value; if (value != null) value.Parent = this; } }
        public Size Size { get; set; }
        public bool IsLightDismissEnabled { get; set; } = true;

        internal void Show()
        {
            shown = true;
            Application.Current.Popups.Add(this);
        }

        public void LightDismiss() => Dismiss(default);

        public void Dismiss(T result)
        {
            UiThread.Check();
            Result.TrySetResult(result);
            if (!shown) return;
            shown = false;
            Application.Current.Popups.Remove(this);
        }
    }

    public class Popup : Popup<object> { }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigationExtensions
    {
        public static void ShowPopup<T>(this INavigation navigation, Popup<T> popup) => popup.Show();

        public static Task<T> ShowPopupAsync<T>(this INavigation navigation, Popup<T> popup)
        {
            popup.Show();
            UiThread.WaitingForUser(popup.Result.Task);
            return popup.Result.Task;
        }
    }
}
