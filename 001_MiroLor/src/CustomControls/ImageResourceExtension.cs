/*
 * XAML markup extension that turns its Source string into an image loaded from an embedded
 * resource in this class's assembly. Source is the content value, and a null Source gives null.
 */
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace MiroLor
{
    [ContentProperty("Source")]
    [Preserve(AllMembers = true)]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(System.IServiceProvider serviceProvider)
        {
            if (Source == null)
                return null;

            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
