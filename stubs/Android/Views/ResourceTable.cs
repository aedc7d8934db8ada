// Stand-in for Android's resource system (the app's compiled R ids and its res/ folder; no Android here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace StandIn
{
    // Resource id <-> (type, name), by reflection over the app's `Resource` class, plus the res/ files and values.
    public static class ResourceTable
    {
        public static Type AppResourceType;
        static Dictionary<int, (string type, string name)> byId;
        static Dictionary<(string, string), int> byName;
        static Dictionary<(string, string), string> values;
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";

        static readonly Dictionary<string, string> javaNames = new Dictionary<string, string> {
            ["Attribute"] = "attr", ["Dimension"] = "dimen", ["Animation"] = "anim", ["Boolean"] = "bool",
        };

        // Framework ids (Android.Resource) with their Android values.
        static readonly Dictionary<string, string> frameworkValues = new Dictionary<string, string> {
            ["color/white"] = "#ffffffff",
        };

        public static void Reset() { byId = null; byName = null; values = null; }

        public static string NameOf(int id) { Load(); return byId.TryGetValue(id, out var e) ? e.name : null; }
        public static string TypeOf(int id) { Load(); return byId.TryGetValue(id, out var e) ? e.type : null; }
        public static int IdOf(string type, string name)
        {
            Load();
            if (name.StartsWith("android:")) { name = name.Substring(8); type = "android:" + type; }
            return byName.TryGetValue((type, name), out var id) ? id : 0;
        }

        static Type FindResourceType()
        {
            if (AppResourceType != null) return AppResourceType;
            var act = Device.CurrentActivity;
            var t = act?.GetType().Assembly.GetTypes().FirstOrDefault(x => x.Name == "Resource" && !x.IsNested);
            return t ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => a != typeof(ResourceTable).Assembly && !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                .FirstOrDefault(x => x.Name == "Resource" && !x.IsNested && x.GetNestedType("Id") != null);
        }

        static void Load()
        {
            if (byId != null) return;
            var ids = new Dictionary<int, (string, string)>();
            var names = new Dictionary<(string, string), int>();
            void Scan(Type root, string prefix)
            {
                if (root == null) return;
                foreach (var nested in root.GetNestedTypes())
                {
                    string type = prefix + (javaNames.TryGetValue(nested.Name, out var j) ? j : nested.Name.ToLowerInvariant());
                    if (type.EndsWith("styleable")) continue;
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (f.FieldType != typeof(int)) continue;
                        int id = (int)f.GetValue(null);
                        string name = prefix.Length > 0 ? ToSnake(f.Name) : f.Name;
                        names[(type, name)] = id;
                        ids.TryAdd(id, (type.Replace("android:", ""), name));
                    }
                }
            }
            Scan(FindResourceType(), "");
            Scan(typeof(Android.Resource), "android:");
            byId = ids; byName = names;
        }

        static string ToSnake(string pascal) =>
            string.Concat(pascal.Select((c, i) => char.IsUpper(c) && i > 0 ? "_" + char.ToLowerInvariant(c) : char.ToLowerInvariant(c).ToString()));

        internal static bool IsFramework(int id) => (id >> 24) == 1;

        internal static string ResDir => Path.Combine(AppContext.BaseDirectory, "Resources");

        // The file res/<type>/name.* (src/Resources has no qualified folders).
        internal static string FileOf(int id)
        {
            string type = TypeOf(id), dir = Path.Combine(ResDir, type ?? "");
            // Android would choose among qualified folders such as layout-land or drawable-hdpi by
            // the device configuration, but only the plain type folder is searched here.
            return type == null || !Directory.Exists(dir) ? null : Directory.GetFiles(dir, NameOf(id) + ".*").FirstOrDefault();
        }

        // Raw value text of a values resource (string, color, dimen, integer, bool, arrays as "\n"-joined), or null.
        internal static string RawValue(string type, string name)
        {
            // Only the framework colour white has a value, so any other android: value gives null
            // here, while Android defines all of them.
            if (frameworkValues.TryGetValue(type.Replace("android:", "") + "/" + name, out var fw) && type.StartsWith("android:")) return fw;
            LoadValues();
            return values.TryGetValue((type, name), out var v) ? v : null;
        }

        internal static string RawValue(int id)
        {
            string type = TypeOf(id), name = NameOf(id);
            if (type == null) return null;
            if (IsFramework(id)) return RawValue("android:" + type, name);
            return RawValue(type, name);
        }

        static void LoadValues()
        {
            if (values != null) return;
            var found = new Dictionary<(string, string), string>();
            string dir = Path.Combine(ResDir, "values");
            if (Directory.Exists(dir))
                foreach (var file in Directory.GetFiles(dir, "*.xml"))
                    foreach (var e in XDocument.Load(file).Root.Elements())
                    {
                        string name = (string)e.Attribute("name");
                        if (name == null) continue;
                        string kind = e.Name.LocalName;
                        if (kind == "item") kind = (string)e.Attribute("type") ?? "item";
                        if (kind.EndsWith("array")) { found[("array", name)] = string.Join("\n", e.Elements("item").Select(i => Unescape(i.Value))); continue; }
                        if (kind == "declare-styleable" || kind == "style" || kind == "attr" || kind == "plurals") continue;
                        found[(kind, name)] = kind == "string" ? Unescape(e.Value) : e.Value.Trim();
                    }
            values = found;
        }

        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[^1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@").Replace("\\?", "?");
        }

        // Follows "@type/name" references to the final literal value (null if unresolved).
        internal static string Resolve(string value)
        {
            // Theme references that begin with "?" come back unchanged, whereas Android resolves
            // them against the current theme.
            for (int depth = 0; value != null && value.StartsWith("@") && depth < 10; depth++)
            {
                int id = RefId(value);
                value = id == 0 ? null : RawValue(id);
            }
            return value;
        }

        // The id of a reference "@type/name", "@+id/name", "@android:type/name" or "@123" (0 when none).
        internal static int RefId(string value)
        {
            if (value == null || !value.StartsWith("@")) return 0;
            string v = value.Substring(1).TrimStart('+');
            if (int.TryParse(v, out int direct)) return direct;
            int slash = v.IndexOf('/');
            if (slash < 0) return 0;
            string type = v.Substring(0, slash), name = v.Substring(slash + 1);
            if (type.StartsWith("android:")) return IdOf("android:" + type.Substring(8), name);
            int colon = type.IndexOf(':');
            if (colon >= 0) type = type.Substring(colon + 1);
            return IdOf(type, name);
        }

        // Dimension text ("16dp", "12sp", "3px", "@dimen/x") in px.
        internal static float Dimension(string value)
        {
            value = Resolve(value);
            if (string.IsNullOrEmpty(value)) return 0;
            float density = Device.Profile?.Screen.Density ?? 1f;
            string num = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            string unit = value.Substring(num.Length).Trim();
            float f = float.Parse(num, CultureInfo.InvariantCulture);
            // sp is scaled like dp, ignoring the user's font scale, and pt, in and mm are returned
            // unconverted as if px, whereas Android converts all of them.
            return unit == "dp" || unit == "dip" || unit == "sp" ? f * density : f;
        }

        internal static int Integer(string value) => int.Parse(Resolve(value) ?? "0", CultureInfo.InvariantCulture);
    }
}

namespace Android
{
    // Stand-in for the framework's own resource ids (Android.Resource), values as on Android.
    public static class Resource
    {
        public static class Color
        {
            public const int White = 0x0106000b;
        }
    }
}
