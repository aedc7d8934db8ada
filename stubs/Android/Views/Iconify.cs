// Stand-in for the icon-font library JoanZapata.XamarinIconify (font modules are registered; icon markup such as
// "{md_add #FFFFFF}" stays as text, nothing is rendered).
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace JoanZapata.XamarinIconify
{
    public interface IIcon
    {
    }

    public interface IIconFontDescriptor
    {
    }

    public class Iconify
    {
        internal static readonly List<IIconFontDescriptor> Modules = new List<IIconFontDescriptor>();
        internal static void Reset() => Modules.Clear();

        public static IconifyInitializer With(IIconFontDescriptor descriptor) => new IconifyInitializer().With(descriptor);

        public class IconifyInitializer
        {
            public IconifyInitializer With(IIconFontDescriptor descriptor)
            {
                if (!Modules.Exists(m => m.GetType() == descriptor.GetType())) Modules.Add(descriptor);
                return this;
            }
        }
    }
}

namespace JoanZapata.XamarinIconify.Fonts
{
    /// <summary>
    /// These modules carry no font file or icon characters, unlike the library's, which supply a
    /// TTF asset and its icon set.
    /// </summary>
    public abstract class EmptyIconModule : IIconFontDescriptor
    {
    }

    public class FontAwesomeModule : EmptyIconModule { }
    public class EntypoModule : EmptyIconModule { }
    public class TypiconsModule : EmptyIconModule { }
    public class MaterialModule : EmptyIconModule { }
    public class MaterialCommunityModule : EmptyIconModule { }
    public class WeathericonsModule : EmptyIconModule { }
    public class SimpleLineIconsModule : EmptyIconModule { }
    public class MeteoconsModule : EmptyIconModule { }
    public class IonIconsModule : EmptyIconModule { }
}

namespace JoanZapata.XamarinIconify.Widget
{
    // A TextView whose text is icon markup, kept as is.
    public class IconTextView : TextView
    {
        public IconTextView(Context context) : base(context) { }
        public IconTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
