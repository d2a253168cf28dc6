// Stand-in for Xamarin.Forms (not served here): the XAML attributes, and the run-time loading of a page's XAML
// onto its object, which the generated InitializeComponent() calls (see XamlG/).
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    [Flags] public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath = "") { FilePath = filePath; }
        public string FilePath { get; }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            new XamlLoader(view).Fill(view, XDocument.Parse(xaml).Root, true);
            return view;
        }
    }

    sealed class XamlLoader
    {
        const string X = "http://schemas.microsoft.com/winfx/2009/xaml";
        readonly object root;
        public XamlLoader(object root) { this.root = root; }

        sealed class BindingPath { public string Path; }

        public void Fill(object target, XElement element, bool named)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name.Namespace == X)
                {
                    // x:Name is applied by writing the same-named field on the root object
                    // directly, rather than by registering the element in a name scope as
                    // Xamarin.Forms does.
                    if (attribute.Name.LocalName == "Name" && named)
                        root.GetType().GetField(attribute.Value, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.SetValue(root, target);
                    continue;
                }
                var name = attribute.Name.LocalName;
                var value = Value(attribute.Value, element);
                if (name.Contains('.')) SetAttached(target, name, value, element);
                else Set(target, name, value);
            }
            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName;
                if (name.Contains('.'))
                {
                    var property = Property(target, name.Substring(name.LastIndexOf('.') + 1));
                    foreach (var item in child.Elements()) Put(target, property, Create(item, named));
                }
                else
                {
                    var content = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                    Put(target, Property(target, content.Name), Create(child, named));
                }
            }
        }

        static PropertyInfo Property(object target, string name) => target.GetType().GetProperties().First(p => p.Name == name);

        // Sets a property, or adds to it when it is a collection (Children, ColumnDefinitions, ...).
        void Put(object target, PropertyInfo property, object value)
        {
            if (property.GetValue(target) is IList list && !property.PropertyType.IsInstanceOfType(value)) list.Add(value);
            else property.SetValue(target, Convert(value, property.PropertyType, property.Name));
        }

        object Create(XElement element, bool named)
        {
            switch (element.Name.LocalName)
            {
                case "DataTemplate":
                    var inner = element.Elements().Single();
                    return new DataTemplate(() => Create(inner, false));
                case "OnPlatform":
                    // The first On whose comma-separated Platform list names
                    // Device.RuntimePlatform wins, and its Value comes back as a string for Put to
                    // convert. With no match, First throws here, where Xamarin.Forms OnPlatform
                    // falls back to its Default.
                    return element.Elements().First(on => ((string)on.Attribute("Platform")).Split(',').Any(p => p.Trim() == Device.RuntimePlatform))
                        .Attribute("Value").Value;
            }
            var made = Activator.CreateInstance(Type(element.Name, element, ""));
            Fill(made, element, named);
            return made;
        }

        Type Type(XName name, XElement context, string suffix)
        {
            var ns = name.NamespaceName;
            if (ns == "http://xamarin.com/schemas/2014/forms") return typeof(Element).Assembly.GetType("Xamarin.Forms." + name.LocalName + suffix);
            var parts = ns.Substring("clr-namespace:".Length).Split(';');
            var assembly = parts.Length > 1 ? Assembly.Load(parts[1].Substring("assembly=".Length)) : root.GetType().Assembly;
            return assembly.GetType(parts[0] + "." + name.LocalName + suffix);
        }

        // {StaticResource}, {x:Static}, {Binding} and the app's own markup extensions.
        object Value(string text, XElement context)
        {
            if (!text.StartsWith("{")) return text;
            var body = text.Trim('{', '}').Trim();
            var space = body.IndexOf(' ');
            var kind = space < 0 ? body : body.Substring(0, space);
            var argument = space < 0 ? null : body.Substring(space + 1).Trim();
            // StaticResource is looked up only in Application.Current.Resources, whereas
            // Xamarin.Forms first searches the resources of the element and its parents.
            if (kind == "StaticResource") return Application.Current.Resources[argument];
            // Everything after the word Binding becomes the path, so "{Binding Name, Mode=TwoWay}"
            // yields the path "Name, Mode=TwoWay". Xamarin.Forms would parse Mode or Converter as
            // options.
            if (kind == "Binding") return new BindingPath { Path = argument };
            var prefix = kind.Contains(':') ? kind.Substring(0, kind.IndexOf(':')) : "";
            var local = kind.Substring(kind.IndexOf(':') + 1);
            if (context.GetNamespaceOfPrefix(prefix) == X && local == "Static")
            {
                var typeName = argument.Substring(0, argument.LastIndexOf('.'));
                var type = Type(context.GetNamespaceOfPrefix(typeName.Split(':')[0]) + typeName.Split(':')[1], context, "");
                var member = argument.Substring(argument.LastIndexOf('.') + 1);
                return (object)type.GetField(member)?.GetValue(null) ?? type.GetProperty(member).GetValue(null);
            }
            var ns = context.GetNamespaceOfPrefix(prefix);
            var extension = (IMarkupExtension)Activator.CreateInstance(Type(ns + local, context, "Extension") ?? Type(ns + local, context, ""));
            if (argument != null)
                Property(extension, extension.GetType().GetCustomAttribute<ContentPropertyAttribute>(true).Name).SetValue(extension, argument);
            // ProvideValue gets null here instead of the service provider that Xamarin.Forms
            // passes to markup extensions.
            return extension.ProvideValue(null);
        }

        void Set(object target, string name, object value)
        {
            var type = target.GetType();
            var ev = type.GetEvent(name);
            if (ev != null)
            {
                var handler = root.GetType().GetMethod((string)value, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, root, handler));
            }
            else if (value is BindingPath binding)
                ((BindableObject)target).SetBinding((BindableProperty)type.GetField(name + "Property", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).GetValue(null), binding.Path);
            else
            {
                var property = Property(target, name);
                property.SetValue(target, Convert(value, property.PropertyType, name));
            }
        }

        void SetAttached(object target, string name, object value, XElement context)
        {
            var dot = name.IndexOf('.');
            var setter = Type(XName.Get(name.Substring(0, dot), context.GetDefaultNamespace().NamespaceName), context, "").GetMethod("Set" + name.Substring(dot + 1));
            var parameter = setter.GetParameters()[1];
            setter.Invoke(null, new[] { target, Convert(value, parameter.ParameterType, parameter.Name) });
        }

        // Type converters: numbers, named font sizes, enums, Thickness, GridLength, named colours, layout options, keyboards, image sources.
        static object Convert(object value, Type type, string name)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (value is string s)
            {
                if (type.IsEnum) return Enum.Parse(type, s);
                if (type == typeof(double) && name.Contains("FontSize") && !char.IsDigit(s[0]))
                    return Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), s), null);
                if (type == typeof(Thickness)) return Thickness.Parse(s);
                if (type == typeof(GridLength)) return GridLength.Parse(s);
                if (type == typeof(Color) || type == typeof(LayoutOptions) || type == typeof(Keyboard))
                    return (object)type.GetField(s)?.GetValue(null) ?? type.GetProperty(s).GetValue(null);
                if (type == typeof(ImageSource)) return (ImageSource)s;
                return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
            }
            var implicitOperator = type.GetMethods().FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType == typeof(double));
            if (implicitOperator != null) return implicitOperator.Invoke(null, new object[] { System.Convert.ToDouble(value) });
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
