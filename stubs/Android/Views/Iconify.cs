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
        string Key { get; }
        char Character { get; }
    }

    public interface IIconFontDescriptor
    {
        string TtfFileName { get; }
        IIcon[] Characters();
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
    public abstract class EmptyIconModule : IIconFontDescriptor
    {
        public abstract string TtfFileName { get; }
        public IIcon[] Characters() => new IIcon[0];
    }

    public class FontAwesomeModule : EmptyIconModule { public override string TtfFileName => "fonts/fontawesome.ttf"; }
    public class EntypoModule : EmptyIconModule { public override string TtfFileName => "fonts/entypo.ttf"; }
    public class TypiconsModule : EmptyIconModule { public override string TtfFileName => "fonts/typicons.ttf"; }
    public class MaterialModule : EmptyIconModule { public override string TtfFileName => "fonts/material.ttf"; }
    public class MaterialCommunityModule : EmptyIconModule { public override string TtfFileName => "fonts/material-community.ttf"; }
    public class WeathericonsModule : EmptyIconModule { public override string TtfFileName => "fonts/weathericons.ttf"; }
    public class SimpleLineIconsModule : EmptyIconModule { public override string TtfFileName => "fonts/simplelineicons.ttf"; }
    public class MeteoconsModule : EmptyIconModule { public override string TtfFileName => "fonts/meteocons.ttf"; }
    public class IonIconsModule : EmptyIconModule { public override string TtfFileName => "fonts/ionicons.ttf"; }
}

namespace JoanZapata.XamarinIconify.Widget
{
    // A TextView whose text is icon markup, kept as is.
    public class IconTextView : TextView
    {
        public IconTextView(Context context) : base(context) { }
        public IconTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public IconTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }
}
