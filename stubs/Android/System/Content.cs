// Stand-in for Android.Content (Context, ContextWrapper, Intent, IntentFilter, BroadcastReceiver, ComponentName,
// ContentResolver, shared preferences) and Android.Views.ContextThemeWrapper (the Android platform is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Content.PM;
using Android.OS;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string AppwidgetService = "appwidget";
        public const string AudioService = "audio";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";
        public const string WallpaperService = "wallpaper";
        public const string WifiService = "wifi";

        // The views' services (layout_inflater, input_method, window) are in Context.Views.cs.
        private partial Java.Lang.Object GetViewSystemService(string name);

        public virtual Java.Lang.Object GetSystemService(string name) =>
            GetViewSystemService(name) ?? StandIn.Device.GetSystemService(name);

        public virtual Context ApplicationContext => StandIn.Device.App;
        public virtual string PackageName => StandIn.Device.PackageName;
        public virtual PackageManager PackageManager => StandIn.Device.PackageManager;
        public virtual ContentResolver ContentResolver => StandIn.Device.ContentResolver;

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            StandIn.Device.Register(receiver, filter, this);
            // Always returns null; Android returns the current sticky broadcast that matches the
            // filter, such as the battery status, when there is one.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            if (!StandIn.Device.Unregister(receiver))
                throw new ArgumentException("Receiver not registered: " + receiver);
        }

        public virtual void SendBroadcast(Intent intent) => StandIn.Device.SendBroadcast(intent);
        public virtual ComponentName StartService(Intent service) => StandIn.Device.StartServiceIntent(service);
        /// <summary>
        /// Only prints the intent through the device and returns, even when nothing could handle
        /// it; Android throws ActivityNotFoundException in that case.
        /// </summary>
        public virtual void StartActivity(Intent intent) => StandIn.Device.StartActivity(intent, null, null);

        public virtual Permission CheckSelfPermission(string permission) =>
            StandIn.Device.Profile.Sdk < 23 || StandIn.Device.Profile.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }

    public partial class ContextWrapper : Context
    {
        protected ContextWrapper() { }
    }

    public enum FileCreationMode { Private = 0 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionDelete = "android.intent.action.DELETE";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionPackageAdded = "android.intent.action.PACKAGE_ADDED";
        public const string ActionPackageRemoved = "android.intent.action.PACKAGE_REMOVED";
        public const string ActionPackageChanged = "android.intent.action.PACKAGE_CHANGED";
        public const string ActionPackageReplaced = "android.intent.action.PACKAGE_REPLACED";
        public const string ActionBatteryLow = "android.intent.action.BATTERY_LOW";
        public const string ActionPowerConnected = "android.intent.action.ACTION_POWER_CONNECTED";
        public const string ActionPowerDisconnected = "android.intent.action.ACTION_POWER_DISCONNECTED";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraReplacing = "android.intent.extra.REPLACING";

        private Bundle extras;
        private List<string> categories;
        internal System.Type ComponentType;      // the class of an explicit Intent(Context, Type)
        internal Intent ChooserTarget;    // the inner intent of CreateChooser

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, System.Type type)
        {
            ComponentType = type;
            Component = new ComponentName(StandIn.Device.PackageName, type.FullName);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Package { get; set; }
        public ComponentName Component { get; set; }
        public ICollection<string> Categories => categories;
        public Bundle Extras => extras == null ? null : new Bundle(extras);

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        /// <summary>
        /// Ignores the type and keeps Data; Android's setType stores the MIME type and clears any
        /// data.
        /// </summary>
        public Intent SetType(string type) => this;
        public Intent AddCategory(string category) { (categories ??= new List<string>()).Add(category); return this; }

        private Intent Put(string name, object value) { (extras ??= new Bundle()).Map[name] = value; return this; }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtras(Bundle bundle) { (extras ??= new Bundle()).PutAll(bundle); return this; }
        public string GetStringExtra(string name) => extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => extras == null ? defaultValue : extras.GetLong(name, defaultValue);

        /// <summary>
        /// Drops the title and keeps the target in an internal field; Android puts the target in
        /// EXTRA_INTENT and the title in EXTRA_TITLE.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser) { ChooserTarget = target };
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> actions = new List<string>();
        private readonly List<string> schemes = new List<string>();

        public void AddAction(string action) { if (!actions.Contains(action)) actions.Add(action); }
        public void AddDataScheme(string scheme) { if (!schemes.Contains(scheme)) schemes.Add(scheme); }

        // On action, and on the data scheme when the filter names schemes.
        internal bool Matches(Intent intent) =>
            intent.Action != null && actions.Contains(intent.Action) &&
            (schemes.Count == 0 || (intent.Data != null && schemes.Contains(intent.Data.Scheme)));
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            // Prefixes the package to a class name that starts with '.', and accepts a null class.
            // Android's two-string constructor stores the class name as given, leaving such
            // expansion to unflattenFromString, and throws on a null class.
            ClassName = cls != null && cls.StartsWith(".") ? pkg + cls : cls;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver() { }

        // Only file:// (or plain path) URIs are readable here.
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            if (uri.Scheme != null && uri.Scheme != "file")
                throw new FileNotFoundException("No content provider: " + uri);
            return File.OpenRead(uri.Path);
        }
    }

    public interface ISharedPreferences : IDisposable
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
    }

    public interface ISharedPreferencesEditor : IDisposable
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor Remove(string key);
        void Apply();
        bool Commit();
    }

    // A preferences file: <DataDir>/<name>.json holding strings and string sets.
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly string path;
        private readonly Dictionary<string, object> map = new Dictionary<string, object>();

        public SharedPreferences(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            using var doc = JsonDocument.Parse(File.ReadAllText(path));
            foreach (var p in doc.RootElement.EnumerateObject())
                map[p.Name] = p.Value.ValueKind == JsonValueKind.Array
                    ? new HashSet<string>(p.Value.EnumerateArray().Select(e => e.GetString()))
                    : (object)p.Value.GetString();
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);
        /// <summary>
        /// A key holding a string set gives defValue here; Android's getString throws
        /// ClassCastException for a value of another type.
        /// </summary>
        public string GetString(string key, string defValue) { lock (map) return map.TryGetValue(key, out var v) && v is string s ? s : defValue; }
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues)
        {
            lock (map) return map.TryGetValue(key, out var v) && v is HashSet<string> set ? new HashSet<string>(set) : defValues;
        }

        private void Write()
        {
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in map)
                {
                    if (kv.Value is HashSet<string> set)
                    {
                        w.WriteStartArray(kv.Key);
                        foreach (var s in set) w.WriteStringValue(s);
                        w.WriteEndArray();
                    }
                    else w.WriteString(kv.Key, (string)kv.Value);
                }
                w.WriteEndObject();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, stream.ToArray());
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences prefs;
            private readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            public Editor(SharedPreferences prefs) { this.prefs = prefs; }

            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values)
            {
                changes[key] = values == null ? null : new HashSet<string>(values);
                return this;
            }
            public ISharedPreferencesEditor Remove(string key) { changes[key] = null; return this; }
            /// <summary>
            /// Writes the file synchronously before returning; Android's apply updates memory at
            /// once and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
            public bool Commit()
            {
                lock (prefs.map)
                {
                    foreach (var kv in changes)
                        if (kv.Value == null) prefs.map.Remove(kv.Key); else prefs.map[kv.Key] = kv.Value;
                    changes.Clear();
                    prefs.Write();
                }
                return true;
            }
        }
    }
}

namespace Android.Views
{
    public partial class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        public ContextThemeWrapper() { }
    }
}
