// Stand-in for Xamarin.Forms' XamlG (not served here): for each .xaml given as AdditionalFiles, writes into its
// x:Class the x:Name fields with their element types and InitializeComponent(), which loads that XAML onto this.
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace XamlG
{
    [Generator]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        const string X = "http://schemas.microsoft.com/winfx/2009/xaml";

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider.Where(f => f.Path.EndsWith(".xaml"));
            context.RegisterSourceOutput(files, (output, file) =>
            {
                var text = file.GetText().ToString();
                var root = XDocument.Parse(text).Root;
                var fullName = (string)root.Attribute(XName.Get("Class", X));
                var dot = fullName.LastIndexOf('.');
                var code = new StringBuilder("#pragma warning disable CS0169, CS0649\n");
                code.Append($"namespace {fullName.Substring(0, dot)}\n{{\n    partial class {fullName.Substring(dot + 1)}\n    {{\n");
                foreach (var named in root.Descendants().Where(e => e.Attribute(XName.Get("Name", X)) != null
                    && !e.Ancestors().Any(a => a.Name.LocalName == "DataTemplate")))
                    code.Append($"        private {TypeName(named.Name)} {named.Attribute(XName.Get("Name", X)).Value};\n");
                code.Append("        private void InitializeComponent()\n        {\n");
                // The generated method embeds the whole XAML text, and the loader fills the x:Name
                // fields. Xamarin.Forms' XamlG instead passes the page type to LoadFromXaml and
                // then sets each field with FindByName.
                code.Append($"            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, @\"{text.Replace("\"", "\"\"")}\");\n");
                code.Append("        }\n    }\n}\n");
                output.AddSource(fullName + ".xaml.g.cs", code.ToString());
            });
        }

        static string TypeName(XName name)
        {
            var ns = name.NamespaceName;
            if (ns == "http://xamarin.com/schemas/2014/forms") return "global::Xamarin.Forms." + name.LocalName;
            if (ns == "http://xamarin.com/schemas/2020/toolkit") return "global::Xamarin.CommunityToolkit.UI.Views." + name.LocalName;
            return "global::" + ns.Substring("clr-namespace:".Length).Split(';')[0] + "." + name.LocalName;
        }
    }
}
