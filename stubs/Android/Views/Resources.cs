// Stand-in for Android.Content.Res (Resources, Configuration, TypedArray), Android.Util (attribute sets, units,
// display metrics) and Java.Util.Locale: values come from src/Resources and the device profile (no Android here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using StandIn;

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation
        {
            get { var s = Device.Profile?.Screen; return s == null ? Orientation.Undefined : s.Width > s.Height ? Orientation.Landscape : Orientation.Portrait; }
        }
        public Java.Util.Locale Locale => Java.Util.Locale.Default;
    }

    public class Resources : Java.Lang.Object
    {
        static Resources shared;
        internal static Resources Shared => shared ??= new Resources();
        internal static void Reset() => shared = null;

        public Configuration Configuration { get; } = new Configuration();
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        static string Value(int id, string what) =>
            ResourceTable.Resolve(ResourceTable.RawValue(id)) ?? throw new NotFoundException(what + " resource 0x" + id.ToString("x8"));

        public string GetString(int id) => Value(id, "String");
        public int GetInteger(int id) => int.Parse(Value(id, "Integer"), CultureInfo.InvariantCulture);
        public float GetDimension(int id) => ResourceTable.Dimension(Value(id, "Dimension"));
        public Color GetColor(int id) => ParseColor(Value(id, "Color"));

        // "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB".
        internal static Color ParseColor(string s)
        {
            s = ResourceTable.Resolve(s);
            if (s != null && s.StartsWith("#") && (s.Length == 4 || s.Length == 5))
                s = "#" + string.Concat(s.Substring(1).Select(c => new string(c, 2)));
            return Color.ParseColor(s);
        }

        public Drawable GetDrawable(int id)
        {
            string type = ResourceTable.TypeOf(id);
            string raw = ResourceTable.RawValue(id);
            if (raw != null) return new ColorDrawable(ParseColor(raw));
            string file = ResourceTable.FileOf(id) ?? throw new NotFoundException("Drawable resource 0x" + id.ToString("x8"));
            // Image files are not decoded, so the BitmapDrawable holds no pixels.
            if (!file.EndsWith(".xml")) return new BitmapDrawable();
            var root = XDocument.Load(file).Root;
            XNamespace a = ResourceTable.AndroidNs;
            switch (root.Name.LocalName)
            {
                case "shape":
                    var g = new GradientDrawable();
                    var solid = (string)root.Element("solid")?.Attribute(a + "color");
                    var grad = root.Element("gradient");
                    if (solid != null) g.SetColor(ParseColor(solid).ToArgb());
                    else if (grad != null)
                        g.SetColors(new[] { "startColor", "centerColor", "endColor" }.Select(n => (string)grad.Attribute(a + n))
                            .Where(c => c != null).Select(c => ParseColor(c).ToArgb()).ToArray());
                    return g;
                case "color": return new ColorDrawable(ParseColor((string)root.Attribute(a + "color")));
                case "selector" when type == "color":
                    // The last item's colour stands for the whole selector with no state matching,
                    // whereas Android picks the item by the view's state.
                    return new ColorDrawable(ParseColor((string)root.Elements().Last().Attribute(a + "color")));
                // Other XML drawables, such as layer-list, vector or a selector in the drawable
                // folder, come back as an empty BitmapDrawable instead of their Android types.
                default: return new BitmapDrawable();
            }
        }

        // The resource file as an XmlReader; reference values read as "@" + decimal id, as Xamarin gives them.
        public XmlReader GetXml(int id)
        {
            string file = ResourceTable.FileOf(id) ?? throw new NotFoundException("XML resource 0x" + id.ToString("x8"));
            var doc = XDocument.Load(file);
            foreach (var attr in doc.Descendants().SelectMany(e => e.Attributes()).Where(x => !x.IsNamespaceDeclaration))
            {
                int refId = ResourceTable.RefId(attr.Value);
                if (refId != 0) attr.Value = "@" + refId;
            }
            return XmlReader.Create(new StringReader(doc.ToString()), new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true });
        }

        public class NotFoundException : Exception { public NotFoundException(string m) : base(m) { } }
    }

    // Attribute values of one XML element, indexed by the styleable's attribute order.
    public class TypedArray : Java.Lang.Object
    {
        readonly string[] values;
        internal TypedArray(IAttributeSet set, int[] attrs)
        {
            // Only attributes written on the element are read, whereas Android also fills values
            // from the element's style and the theme's default style.
            values = attrs.Select(id => (set as XmlAttributeSet)?.Get(ResourceTable.NameOf(id))).ToArray();
        }

        string At(int index) => index >= 0 && index < values.Length ? values[index] : null;
        public string GetString(int index) => ResourceTable.Resolve(At(index));
        public float GetDimension(int index, float defValue) => At(index) == null ? defValue : ResourceTable.Dimension(At(index));
        public Color GetColor(int index, int defValue) => At(index) == null ? new Color(defValue) : Resources.ParseColor(At(index));
        public void Recycle() { }
    }
}

namespace Android.Util
{
    // The attributes of a layout element, as the inflater hands them to a view's constructor.
    public interface IAttributeSet
    {
    }

    // The XML attributes of one layout element, by local name.
    internal class XmlAttributeSet : IAttributeSet
    {
        readonly List<XAttribute> attrs;
        internal XmlAttributeSet(XElement e) { attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList(); }
        internal string Get(string name) =>
            name == null ? null : (attrs.FirstOrDefault(a => a.Name.LocalName == name && a.Name.NamespaceName == ResourceTable.AndroidNs)
                                   ?? attrs.FirstOrDefault(a => a.Name.LocalName == name))?.Value;
    }

    public enum ComplexUnitType { Px = 0 }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => value;
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density => Device.Profile?.Screen.Density ?? 1f;
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        readonly string language, country;
        public Locale(string language, string country) { this.language = language ?? ""; this.country = country ?? ""; }
        public static Locale Default
        {
            get { var p = (Device.Profile?.Locale ?? "en-US").Split('-', '_'); return new Locale(p[0], p.Length > 1 ? p[1] : ""); }
        }
        public string ToLanguageTag() => country.Length > 0 ? language + "-" + country : language;
        public override string ToString() => country.Length > 0 ? language + "_" + country : language;
    }
}
