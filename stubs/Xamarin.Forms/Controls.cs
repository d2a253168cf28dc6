// Stand-in for Xamarin.Forms (not served here): the controls, layouts, list and cells the app names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class Label : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; } = Color.Default;
        public double FontSize { get; set; } = 14;
        public FontAttributes FontAttributes { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; } = Color.Default;
        public double FontSize { get; set; } = 14;
        public FontAttributes FontAttributes { get; set; }
        public int CornerRadius { get; set; }
        public event EventHandler Clicked;
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class InputView : View
    {
        string text;
        public string Text
        {
            get => text;
            set
            {
                var old = text;
                text = value;
                if (old != value) TextChanged?.Invoke(this, new TextChangedEventArgs(old, value));
            }
        }
        public string Placeholder { get; set; }
        public Color TextColor { get; set; } = Color.Default;
        public Keyboard Keyboard { get; set; } = Keyboard.Default;
        public int MaxLength { get; set; } = int.MaxValue;
        public bool IsReadOnly { get; set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler Completed;
        public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class Entry : InputView
    {
        public bool IsPassword { get; set; }
        public int CursorPosition { get; set; }
        public ClearButtonVisibility ClearButtonVisibility { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class Editor : InputView { }

    public class Image : View
    {
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }
    }

    public class BoxView : View
    {
        public Color Color { get; set; } = Color.Default;
    }

    // Checking one unchecks the others of the same parent first, then raises its own CheckedChanged.
    public class RadioButton : View
    {
        bool isChecked;
        public object Content { get; set; }
        public object Value { get; set; }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        /// <summary>
        /// In this stub, grouping rests only on siblings in the same Layout&lt;View&gt; parent, and
        /// there is no GroupName, which Xamarin.Forms RadioButton also uses to group buttons.
        /// </summary>
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                if (value && Parent is Layout<View> layout)
                    foreach (var other in layout.Children.OfType<RadioButton>().Where(r => r != this)) other.IsChecked = false;
                isChecked = value;
                CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(value));
            }
        }
    }

    [ContentProperty("Content")]
    public class ContentView : View
    {
        View content;
        public Thickness Padding { get; set; }
        public View Content { get => content; set { content = value; if (value != null) value.Parent = this; } }
    }

    public class Frame : ContentView
    {
        public Color BorderColor { get; set; } = Color.Default;
        public float CornerRadius { get; set; }
    }

    public class ScrollView : ContentView { }

    public class ElementCollection<T> : Collection<T> where T : Element
    {
        readonly Element owner;
        public ElementCollection(Element owner) { this.owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }

        // Grid.Children.Add(view, column, row)
        public void Add(T view, int left, int top)
        {
            Grid.SetColumn(view, left);
            Grid.SetRow(view, top);
            Add(view);
        }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : View where T : View
    {
        protected Layout() { Children = new ElementCollection<T>(this); }
        public ElementCollection<T> Children { get; }
        public Thickness Padding { get; set; }
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public sealed class ColumnDefinition { public GridLength Width { get; set; } = GridLength.Star; }
    public sealed class RowDefinition { public GridLength Height { get; set; } = GridLength.Star; }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.Create("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.Create("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.Create("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.Create("ColumnSpan", typeof(int), typeof(Grid), 1);

        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public double RowSpacing { get; set; } = 6;
        public double ColumnSpacing { get; set; } = 6;

        public static int GetRow(BindableObject view) => (int)view.GetValue(RowProperty);
        public static int GetColumn(BindableObject view) => (int)view.GetValue(ColumnProperty);
        public static void SetRow(BindableObject view, int value) => view.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject view, int value) => view.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject view, int value) => view.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject view, int value) => view.SetValue(ColumnSpanProperty, value);
    }

    public sealed class DataTemplate
    {
        readonly Func<object> load;
        public DataTemplate(Func<object> loadTemplate) { load = loadTemplate; }
        public DataTemplate(Type type) { load = () => Activator.CreateInstance(type); }
        public object CreateContent() => load();
    }

    public abstract class Cell : Element { }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;
        public View View { get => view; set { view = value; if (value != null) value.Parent = this; } }
    }

    // Rows are built from ItemTemplate, one cell per item, when they are first looked at;
    // setting ItemsSource to the instance it already holds changes nothing, as a bindable property.
    public class ListView : View
    {
        IEnumerable itemsSource;
        List<Cell> cells;
        object selectedItem;

        public IEnumerable ItemsSource { get => itemsSource; set { if (value == itemsSource) return; itemsSource = value; cells = null; } }
        public DataTemplate ItemTemplate { get; set; }
        public object Header { get; set; }
        public int RowHeight { get; set; } = -1;
        public bool IsPullToRefreshEnabled { get; set; }
        public bool IsRefreshing { get; set; }
        public ICommand RefreshCommand { get; set; }
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(selectedItem, value)) return;
                selectedItem = value;
                var index = itemsSource?.Cast<object>().ToList().IndexOf(value) ?? -1;
                ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value, index));
            }
        }

        /// <summary>
        /// Cells is not a Xamarin.Forms ListView member, and it builds cells only from
        /// ItemTemplate. When no template is set, Xamarin.Forms instead shows each item's ToString
        /// in a text cell.
        /// </summary>
        public IReadOnlyList<Cell> Cells => cells ?? (cells = (itemsSource?.Cast<object>() ?? new object[0]).Select(item =>
        {
            var cell = (Cell)ItemTemplate.CreateContent();
            cell.Parent = this;
            cell.BindingContext = item;
            return cell;
        }).ToList());

        /// <summary>
        /// This stub only sets IsRefreshing and runs RefreshCommand with null, while Xamarin.Forms
        /// ListView also raises its Refreshing event.
        /// </summary>
        public void BeginRefresh()
        {
            IsRefreshing = true;
            RefreshCommand?.Execute(null);
        }
    }
}
