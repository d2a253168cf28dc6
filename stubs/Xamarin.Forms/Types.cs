// Stand-in for Xamarin.Forms (not served here): value types, enums, event args and image sources the app uses.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Xamarin.Forms
{
    public enum TextAlignment { Start, Center, End }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ClearButtonVisibility { Never, WhileEditing }
    public enum GridUnitType { Absolute, Star, Auto }
    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct Color
    {
        /// <summary>
        /// R, G, B and A are writable fields here, whereas Xamarin.Forms Color exposes them as
        /// read-only properties.
        /// </summary>
        public double R, G, B, A;
        public Color(double r, double g, double b, double a = 1) { R = r; G = g; B = b; A = a; }
        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);
        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color Black = FromRgb(0, 0, 0), White = FromRgb(255, 255, 255), Red = FromRgb(255, 0, 0),
            Blue = FromRgb(0, 0, 255), Gray = FromRgb(128, 128, 128), DarkGray = FromRgb(169, 169, 169),
            DarkBlue = FromRgb(0, 0, 139), DarkRed = FromRgb(139, 0, 0), LightGreen = FromRgb(144, 238, 144),
            LightBlue = FromRgb(173, 216, 230), OrangeRed = FromRgb(255, 69, 0), RoyalBlue = FromRgb(65, 105, 225),
            Honeydew = FromRgb(240, 255, 240), DeepSkyBlue = FromRgb(0, 191, 255), DeepPink = FromRgb(255, 20, 147),
            CadetBlue = FromRgb(95, 158, 160);
        /// <summary>
        /// ToString here gives the name of a public static Color field equal to the value, or else
        /// the R,G,B fractions. Xamarin.Forms Color.ToString instead prints a bracketed list of A,
        /// R, G, B, hue, saturation and luminosity.
        /// </summary>
        public override string ToString()
        {
            foreach (var f in typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static))
                if (f.GetValue(null).Equals(this)) return f.Name;
            return $"{R},{G},{B}";
        }
    }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public static implicit operator Thickness(double uniform) => new Thickness(uniform);
        public static Thickness Parse(string s)
        {
            var p = Array.ConvertAll(s.Split(','), v => double.Parse(v, CultureInfo.InvariantCulture));
            return p.Length == 1 ? new Thickness(p[0]) : p.Length == 2 ? new Thickness(p[0], p[1]) : new Thickness(p[0], p[1], p[2], p[3]);
        }
    }

    public struct GridLength
    {
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star), Auto = new GridLength(1, GridUnitType.Auto);
        public static implicit operator GridLength(double value) => new GridLength(value);
        public static GridLength Parse(string s)
        {
            s = s.Trim();
            if (s.Equals("auto", StringComparison.OrdinalIgnoreCase)) return Auto;
            if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    public struct LayoutOptions
    {
        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false), Center = new LayoutOptions(LayoutAlignment.Center, false),
            End = new LayoutOptions(LayoutAlignment.End, false), Fill = new LayoutOptions(LayoutAlignment.Fill, false),
            StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true), CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true),
            EndAndExpand = new LayoutOptions(LayoutAlignment.End, true), FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public struct Size
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public Size(double width, double height) { Width = width; Height = height; }
    }

    public struct SizeRequest
    {
        public Size Request { get; set; }
        public Size Minimum { get; set; }
        public SizeRequest(Size request) { Request = request; Minimum = request; }
    }

    public struct Rectangle
    {
        public double X, Y, Width, Height;
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
    }

    public class Keyboard
    {
        public static Keyboard Default { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
        public static Keyboard Text { get; } = new Keyboard();
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    // A string becomes a file source, or an uri source when it is an absolute non-file address, as in Xamarin.Forms.
    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static ImageSource FromResource(string resource, Assembly sourceAssembly)
            => new StreamImageSource { Resource = resource, Stream = () => sourceAssembly.GetManifestResourceStream(resource) };
        public static implicit operator ImageSource(string source)
            => Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public override string ToString() => Uri.OriginalString;
    }

    public sealed class StreamImageSource : ImageSource
    {
        internal string Resource;
        /// <summary>
        /// Stream is a synchronous Func&lt;Stream&gt; in this stub, whereas Xamarin.Forms
        /// StreamImageSource uses Func&lt;CancellationToken, Task&lt;Stream&gt;&gt;.
        /// </summary>
        public Func<Stream> Stream { get; set; }
        /// <summary>
        /// ToString here calls Stream and disposes what it returns, only to report whether the
        /// resource was found.
        /// </summary>
        public override string ToString()
        {
            using (var s = Stream()) return "resource " + Resource + (s == null ? " (missing)" : "");
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) { Implementor = implementor; }
        public Type Implementor { get; }
    }
}

namespace Xamarin.Forms.Internals
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
