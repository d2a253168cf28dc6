// Stand-in for Xamarin.Forms (not served here): bindable objects, the application, pages and navigation,
// Device, DependencyService and commands. Nothing is drawn: the host reads the element tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        BindableProperty(string name, Type type, object defaultValue) { PropertyName = name; ReturnType = type; DefaultValue = defaultValue; }
        public string PropertyName { get; }
        public Type ReturnType { get; }
        public object DefaultValue { get; }
        /// <summary>
        /// This stub drops declaringType and defaultBindingMode; Xamarin.Forms keeps both and uses
        /// the mode for bindings that name none.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay) => new BindableProperty(propertyName, returnType, defaultValue);
    }

    // Values are kept per BindableProperty object; bindings apply before OnBindingContextChanged runs.
    public abstract class BindableObject
    {
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, string> bindings = new Dictionary<BindableProperty, string>();
        object bindingContext;

        public object GetValue(BindableProperty property) => values.TryGetValue(property, out var v) ? v : property.DefaultValue;
        /// <summary>
        /// Stores the value as given: unlike Xamarin.Forms, this stub checks no type and raises no
        /// PropertyChanged.
        /// </summary>
        public void SetValue(BindableProperty property, object value) => values[property] = value;
        public void SetBinding(BindableProperty property, string path)
        {
            bindings[property] = path;
            if (bindingContext != null) Apply(property, path);
        }

        public object BindingContext
        {
            get => bindingContext;
            // Only this object's own bindings are applied here; Xamarin.Forms also hands the
            // context down to child elements that set none of their own.
            set
            {
                bindingContext = value;
                foreach (var b in bindings) Apply(b.Key, b.Value);
                OnBindingContextChanged();
            }
        }

        /// <summary>
        /// A binding here reads one public property by name, once, when applied, and gives null for
        /// a missing property; Xamarin.Forms also follows dotted paths and updates on
        /// PropertyChanged.
        /// </summary>
        void Apply(BindableProperty property, string path)
            => SetValue(property, bindingContext?.GetType().GetProperty(path)?.GetValue(bindingContext));

        protected virtual void OnBindingContextChanged() { }
    }

    public class Element : BindableObject
    {
        public Element Parent { get; set; }
        public INavigation Navigation => Application.Current?.Navigation;
    }

    public class VisualElement : Element
    {
        static VisualElement focused;
        public double WidthRequest { get; set; } = -1;
        public double HeightRequest { get; set; } = -1;
        public double MinimumWidthRequest { get; set; } = -1;
        public double MinimumHeightRequest { get; set; } = -1;
        public double Width { get; private set; } = -1;
        public double Height { get; private set; } = -1;
        public double Opacity { get; set; } = 1;
        public bool IsVisible { get; set; } = true;
        public bool InputTransparent { get; set; }
        public Color BackgroundColor { get; set; } = Color.Default;
        public bool IsFocused => focused == this;
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        public bool Focus()
        {
            if (focused == this) return true;
            var old = focused;
            focused = this;
            old?.Unfocused?.Invoke(old, new FocusEventArgs(old, false));
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        // A plain measure: one line of text is 0.6 em wide per character, 1.2 em high, wrapped to the width.
        public virtual SizeRequest Measure(double widthConstraint, double heightConstraint)
        {
            var text = (this as Label)?.Text ?? (this as Button)?.Text ?? "";
            var size = (this as Label)?.FontSize ?? (this as Button)?.FontSize ?? 14;
            var width = text.Length * size * 0.6;
            var lines = widthConstraint > 0 ? Math.Max(1, Math.Ceiling(width / widthConstraint)) : 1;
            return new SizeRequest(new Size(widthConstraint > 0 ? Math.Min(width, widthConstraint) : width, lines * size * 1.2));
        }

        /// <summary>
        /// This stub keeps only the size of the bounds and lays out no children; Xamarin.Forms also
        /// sets X and Y and arranges the children.
        /// </summary>
        public void Layout(Rectangle bounds)
        {
            Width = bounds.Width;
            Height = bounds.Height;
            OnSizeAllocated(Width, Height);
        }

        protected virtual void OnSizeAllocated(double width, double height) { }
    }

    public class View : VisualElement
    {
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    }

    public class ResourceDictionary : Dictionary<string, object> { }

    public sealed class Alert
    {
        readonly TaskCompletionSource<bool> answer = new TaskCompletionSource<bool>();
        internal Alert(string title, string message, string accept, string cancel) { Title = title; Message = message; Accept = accept; Cancel = cancel; }
        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        internal Task<bool> Task => answer.Task;

        public void Answer(bool accept)
        {
            Application.Current.Alerts.Remove(this);
            answer.TrySetResult(accept);
        }
    }

    public class Application : Element
    {
        Page mainPage;
        public Application()
        {
            Current = this;
            Navigation = new NavigationProxy(this);
        }

        public static Application Current { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public new INavigation Navigation { get; }

        // What the phone shows, for the host: the modal pages over MainPage, popups over those, pending alerts.
        public List<Page> ModalStack { get; } = new List<Page>();
        public List<VisualElement> Popups { get; } = new List<VisualElement>();
        public List<Alert> Alerts { get; } = new List<Alert>();

        public Page MainPage
        {
            get => mainPage;
            set
            {
                mainPage = value;
                value.Parent = this;
                ModalStack.Clear();
                Shown(value);
            }
        }

        public Page TopPage
        {
            get
            {
                var top = ModalStack.Count > 0 ? ModalStack.Last() : MainPage;
                return top is NavigationPage nav ? nav.CurrentPage : top;
            }
        }

        internal static void Shown(Page page)
        {
            UiThread.Check();
            Device.BeginInvokeOnMainThread(() =>
            {
                var shown = page is NavigationPage nav ? nav.CurrentPage : page;
                shown.SendAppearing();
                shown.Layout(new Rectangle(0, 0, Device.DisplayWidth, Device.DisplayHeight));
            });
        }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    sealed class NavigationProxy : INavigation
    {
        readonly Application app;
        public NavigationProxy(Application app) { this.app = app; }

        NavigationPage Nav => (app.ModalStack.LastOrDefault() ?? app.MainPage) as NavigationPage ?? app.MainPage as NavigationPage;

        /// <summary>
        /// The pushed page gets Appearing but the covered one gets no Disappearing, which
        /// Xamarin.Forms sends.
        /// </summary>
        public Task PushAsync(Page page)
        {
            Nav.Stack.Add(page);
            page.Parent = Nav;
            Application.Shown(page);
            return Task.CompletedTask;
        }

        /// <summary>
        /// With one page left this pops the root too, where Xamarin.Forms keeps the root page.
        /// </summary>
        public Task<Page> PopAsync()
        {
            var page = Nav.Stack.Last();
            Nav.Stack.Remove(page);
            Application.Shown(Nav.CurrentPage);
            return Task.FromResult(page);
        }

        public Task PushModalAsync(Page page)
        {
            app.ModalStack.Add(page);
            page.Parent = app;
            Application.Shown(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            var page = app.ModalStack.Last();
            app.ModalStack.Remove(page);
            Application.Shown(app.ModalStack.LastOrDefault() ?? app.MainPage);
            return Task.FromResult(page);
        }
    }

    public class Page : VisualElement
    {
        public void SendAppearing() => OnAppearing();
        public bool SendBackButtonPressed() => OnBackButtonPressed();
        protected virtual void OnAppearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var alert = new Alert(title, message, accept, cancel);
            Application.Current.Alerts.Add(alert);
            UiThread.WaitingForUser(alert.Task);
            return alert.Task;
        }

        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;
        public View Content { get => content; set { content = value; if (value != null) value.Parent = this; } }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.Create("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.Create("HasBackButton", typeof(bool), typeof(NavigationPage), true);

        public NavigationPage(Page root)
        {
            Stack.Add(root);
            root.Parent = this;
        }

        public List<Page> Stack { get; } = new List<Page>();
        public Page CurrentPage => Stack.Last();
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static void SetHasBackButton(BindableObject page, bool value) => page.SetValue(HasBackButtonProperty, value);

        // The hardware back key: the page first, then one page back.
        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage.SendBackButtonPressed()) return true;
            if (Stack.Count < 2) return false;
            Navigation.PopAsync();
            return true;
        }
    }

    public static class Device
    {
        public const string Android = "Android", iOS = "iOS", UWP = "UWP";
        /// <summary>
        /// Always Android in this stub, whatever the machine runs.
        /// </summary>
        public static string RuntimePlatform => Android;
        internal const double DisplayWidth = 1080 / 2.75, DisplayHeight = 2340 / 2.75;
        static readonly HashSet<Timer> timers = new HashSet<Timer>();

        public static void BeginInvokeOnMainThread(Action action)
        {
            // With no UI thread set up, the action runs at once on the caller's thread;
            // Xamarin.Forms always queues it to the main thread.
            if (UiThread.Main == null) action();
            else UiThread.Main.Post(_ => action(), null);
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var ui = UiThread.Main;
            Timer timer = null;
            timer = new Timer(_ => ui.Post(__ =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else lock (timers) { timers.Remove(timer); timer.Dispose(); }
            }, null));
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Fixed sizes that ignore targetElementType in this stub; Xamarin.Forms asks the platform.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Default: return 14;
                case NamedSize.Medium: case NamedSize.Body: return 16;
                case NamedSize.Large: return 22;
                case NamedSize.Subtitle: return 20;
                case NamedSize.Title: return 24;
                case NamedSize.Caption: return 12;
                default: return 96;
            }
        }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> made = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            lock (made)
            {
                if (made.TryGetValue(typeof(T), out var done)) return (T)done;
                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>()).Select(d => d.Implementor)
                    .FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                var made_ = type == null ? null : (T)Activator.CreateInstance(type);
                made[typeof(T)] = made_;
                return made_;
            }
        }
    }

    public sealed class Command : ICommand
    {
        readonly Action<object> execute;
        public Command(Action execute) { this.execute = _ => execute(); }
        public Command(Action<object> execute) { this.execute = execute; }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        /// <summary>
        /// Always true in this stub, with no event raised; the Command of Xamarin.Forms can take a
        /// canExecute function and raise CanExecuteChanged through ChangeCanExecute.
        /// </summary>
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute(parameter);
    }

    public interface IGestureRecognizer { }

    public class TapGestureRecognizer : Element, IGestureRecognizer
    {
        readonly Action<View> tapped;
        public TapGestureRecognizer() { }
        [Obsolete("Use Command or Tapped")]
        public TapGestureRecognizer(Action<View> tappedCallback) { tapped = tappedCallback; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public event EventHandler Tapped;

        public void SendTapped(View sender)
        {
            tapped?.Invoke(sender);
            Command?.Execute(CommandParameter);
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }
}
