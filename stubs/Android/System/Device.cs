// Stand-in for the Android system itself (the hub StandIn.Device: boot, activity lifecycle, broadcasts, services,
// permissions, activity results, notifications, app widget ids) (the Android platform is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Service.Notification;

namespace StandIn
{
    public static class Device
    {
        public static Profile Profile;
        public static string DataDir;
        public static TextWriter Out;
        public static Activity CurrentActivity;

        private static readonly object printLock = new object();
        private static readonly object state = new object();
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();
        private static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        private static readonly Dictionary<int, (Activity Activity, string[] Permissions)> permissionRequests = new Dictionary<int, (Activity, string[])>();
        private static readonly Dictionary<int, (Activity Activity, Intent Intent)> resultRequests = new Dictionary<int, (Activity, Intent)>();
        private static readonly List<StatusBarNotification> notifications = new List<StatusBarNotification>();
        private static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object>();
        private static readonly Dictionary<string, ISharedPreferences> preferences = new Dictionary<string, ISharedPreferences>();
        private static readonly List<HandlerThread> threads = new List<HandlerThread>();
        private static NotificationListenerService listener;
        private static int startId, notificationId, nextWidgetId = 1;
        private static XElement manifest;

        internal static Looper MainLooper;
        internal static Application App;
        internal static PackageManager PackageManager;
        internal static ContentResolver ContentResolver;

        public static void Print(string line)
        {
            lock (printLock)
            {
                var o = Out ?? Console.Out;
                o.WriteLine(line);
                o.Flush();
            }
        }

        // Resets all stand-in state: a freshly booted phone in the profile's state.
        public static void Boot(Profile profile, string dataDir, TextWriter output)
        {
            lock (threads) { foreach (var t in threads) t.Quit(); threads.Clear(); }
            Profile = profile ?? new Profile();
            Profile.Screen ??= new Profile.ScreenSpec();
            Profile.Packages ??= new List<Profile.PackageSpec>();
            Profile.WidgetProviders ??= new List<Profile.WidgetProviderSpec>();
            Profile.Granted ??= new List<string>();
            Profile.Volumes ??= new Dictionary<string, Profile.VolumeSpec>();
            Profile.WidgetIds ??= new Dictionary<string, string>();
            DataDir = dataDir ?? Directory.CreateTempSubdirectory("device-").FullName;
            Directory.CreateDirectory(DataDir);
            Out = output ?? Console.Out;
            CurrentActivity = null;
            MainLooper = new Looper();
            MainLooper.MakeCurrent();
            lock (state)
            {
                receivers.Clear(); services.Clear(); permissionRequests.Clear(); resultRequests.Clear();
                notifications.Clear(); systemServices.Clear(); preferences.Clear();
                listener = null; startId = 0; notificationId = 0;
            }
            string manifestPath = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            manifest = File.Exists(manifestPath) ? XDocument.Load(manifestPath).Root : null;
            PackageManager = new PackageManager();
            ContentResolver = new ContentResolver();
            App = new Application();
            LoadWidgets();
            Screen.Reset();
            ResourceTable.Reset();
        }

        internal static string PackageName =>
            (string)manifest?.Attribute("package") ?? CurrentActivity?.GetType().Namespace?.ToLowerInvariant() ?? "app";

        internal static string ManifestAttribute(string androidName) =>
            (string)manifest?.Attribute(XName.Get(androidName, "http://schemas.android.com/apk/res/android"));


        // The app's types: the current activity's assembly.
        internal static IEnumerable<Type> AppTypes() =>
            CurrentActivity == null ? Enumerable.Empty<Type>() : CurrentActivity.GetType().Assembly.GetTypes();

        public static Activity Launch(Type activityType)
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            CurrentActivity = activity;
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
            Screen.Draw();
            return activity;
        }

        public static void RunDue() => MainLooper.RunDue();
        public static void RunLooper(int ms) => MainLooper.RunFor(ms);

        public static void Home()
        {
            // Only OnPause then OnResume are called; Android's Home button also stops the
            // activity, and on return calls OnRestart and OnStart before OnResume.
            var a = Current();
            a.OnPause();
            a.OnResume();
        }

        public static void Quit()
        {
            var a = Current();
            a.OnPause();
            a.OnStop();
            a.OnDestroy();
        }

        private static Activity Current() => CurrentActivity ?? throw new InvalidOperationException("no activity is running");

        public static void Rotate()
        {
            // Only swaps the profile's width and height; Android by default destroys and recreates
            // the current activity on a rotation, which no lifecycle call here imitates.
            var s = Profile.Screen;
            (s.Width, s.Height) = (s.Height, s.Width);
        }

        internal static void TrackThread(HandlerThread thread) { lock (threads) threads.Add(thread); }

        internal static Java.Lang.Object GetSystemService(string name)
        {
            lock (state)
            {
                if (name == null) return null;
                if (systemServices.TryGetValue(name, out var s)) return s;
                switch (name)
                {
                    case Context.AudioService: s = new Android.Media.AudioManager(); break;
                    case Context.TelephonyService: s = new Android.Telephony.TelephonyManager(); break;
                    case Context.WifiService: s = new Android.Net.Wifi.WifiManager(); break;
                    case Context.NotificationService: s = new NotificationManager(); break;
                    case Context.WallpaperService: s = new WallpaperManager(); break;
                    case Context.AppwidgetService: s = new AppWidgetManager(); break;
                    default: return null;
                }
                systemServices[name] = s;
                return s;
            }
        }

        internal static ISharedPreferences Preferences(string name)
        {
            lock (state)
            {
                if (!preferences.TryGetValue(name, out var p))
                    preferences[name] = p = new SharedPreferences(Path.Combine(DataDir, name + ".json"));
                return p;
            }
        }

        internal static Android.Graphics.Drawables.Drawable IconFor(string packageName) =>
            new Android.Graphics.Drawables.BitmapDrawable();  // the app icon

        // ---- broadcasts ----

        internal static void Register(BroadcastReceiver receiver, IntentFilter filter, Context context)
        {
            lock (state) receivers.Add((receiver, filter, context));
        }

        internal static bool Unregister(BroadcastReceiver receiver)
        {
            lock (state) return receivers.RemoveAll(r => r.Receiver == receiver) > 0;
        }

        // Delivered through the main looper to each receiver registered with a matching filter.
        public static void SendBroadcast(Intent intent)
        {
            if (intent.Action == Intent.ActionPowerConnected && Profile.Battery != null) Profile.Battery.State = "Charging";
            if (intent.Action == Intent.ActionPowerDisconnected && Profile.Battery != null) Profile.Battery.State = "Discharging";
            List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> matching;
            lock (state) matching = receivers.Where(r => r.Filter.Matches(intent)).ToList();
            foreach (var r in matching)
                new Handler(MainLooper).Post(() =>
                {
                    bool registered;
                    lock (state) registered = receivers.Contains(r);
                    if (registered) r.Receiver.OnReceive(r.Context, intent);
                });
        }

        private static Intent PackageIntent(string action, string package, bool replacing)
        {
            var intent = new Intent(action, Android.Net.Uri.FromParts("package", package, null));
            if (replacing) intent.PutExtra(Intent.ExtraReplacing, true);
            return intent;
        }

        // A new package broadcasts PACKAGE_ADDED; reinstalling one broadcasts REMOVED, ADDED, REPLACED (replacing).
        public static void Install(string package, string label)
        {
            var existing = Profile.Packages.FirstOrDefault(p => p.Package == package);
            if (existing != null)
            {
                existing.Label = label;
                SendBroadcast(PackageIntent(Intent.ActionPackageRemoved, package, true));
                SendBroadcast(PackageIntent(Intent.ActionPackageAdded, package, true));
                SendBroadcast(PackageIntent(Intent.ActionPackageReplaced, package, true));
                return;
            }
            Profile.Packages.Add(new Profile.PackageSpec { Package = package, Label = label });
            SendBroadcast(PackageIntent(Intent.ActionPackageAdded, package, false));
        }

        public static void Uninstall(string package)
        {
            if (Profile.Packages.RemoveAll(p => p.Package == package) == 0)
                throw new InvalidOperationException("package " + package + " is not installed");
            // Only PACKAGE_REMOVED is sent; Android also sends PACKAGE_FULLY_REMOVED once the
            // package's data is removed.
            SendBroadcast(PackageIntent(Intent.ActionPackageRemoved, package, false));
        }

        // ---- notifications ----

        public static void Notify(string package, string category, string text)
        {
            StatusBarNotification sbn;
            NotificationListenerService l;
            lock (state)
            {
                long now = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                sbn = new StatusBarNotification
                {
                    Id = ++notificationId, PackageName = package, PostTime = now,
                    Notification = new Notification { Category = category, TickerText = text }
                };
                notifications.Add(sbn);
                l = listener;
            }
            if (l != null) new Handler(MainLooper).Post(() => l.OnNotificationPosted(sbn));
        }

        internal static StatusBarNotification[] ActiveNotifications() { lock (state) return notifications.ToArray(); }

        // ---- activities, permissions ----

        // Prints `activity: ACTION [DATA] [PACKAGE]` (a chooser shows its inner intent); a request code waits for AnswerActivityResult.
        internal static void StartActivity(Intent intent, Activity from, int? requestCode)
        {
            var shown = intent.ChooserTarget ?? intent;
            var parts = new List<string> { shown.Action ?? shown.Component?.ClassName ?? "" };
            if (shown.Data != null) parts.Add(shown.Data.ToString());
            string package = shown.Package ?? shown.Component?.PackageName;
            if (package != null) parts.Add(package);
            Print("activity: " + string.Join(" ", parts));
            if (requestCode is int code && code >= 0)
                lock (state) resultRequests[code] = (from, intent);
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Print("permissions " + requestCode + ": " + string.Join(" ", permissions));
            lock (state) permissionRequests[requestCode] = (activity, permissions);
        }

        public static void AnswerPermissions(int code, bool granted)
        {
            (Activity Activity, string[] Permissions) request;
            lock (state)
                if (!permissionRequests.Remove(code, out request))
                    throw new InvalidOperationException("no pending permission request " + code);
            if (granted)
                foreach (var p in request.Permissions)
                    if (!Profile.Granted.Contains(p)) Profile.Granted.Add(p);
            var results = request.Permissions.Select(p => Profile.Granted.Contains(p) ? Permission.Granted : Permission.Denied).ToArray();
            request.Activity.OnRequestPermissionsResult(code, request.Permissions, results);
        }

        // The request's extras come back, with uri as data; an accepted widget pick binds the requested
        // id to the profile's first widget provider, as the system's picker does.
        public static void AnswerActivityResult(int code, bool ok, string uri)
        {
            (Activity Activity, Intent Intent) request;
            lock (state)
                if (!resultRequests.Remove(code, out request))
                    throw new InvalidOperationException("no pending activity result " + code);
            var data = new Intent();
            var extras = request.Intent.Extras;
            if (extras != null) data.PutExtras(extras);
            if (uri != null) data.SetData(Android.Net.Uri.Parse(uri));
            if (ok && request.Intent.Action == AppWidgetManager.ActionAppwidgetPick)
            {
                int id = request.Intent.GetIntExtra(AppWidgetManager.ExtraAppwidgetId, AppWidgetManager.InvalidAppwidgetId);
                var provider = Profile.WidgetProviders.FirstOrDefault();
                if (provider == null) throw new InvalidOperationException("the profile has no widget providers");
                BindWidgetId(id, provider.Provider);
            }
            request.Activity.OnActivityResult(code, ok ? Result.Ok : Result.Canceled, data);
        }

        // ---- services ----

        public static void StartService(string className)
        {
            var type = AppTypes().FirstOrDefault(t => typeof(Service).IsAssignableFrom(t) && !t.IsAbstract && (t.Name == className || t.FullName == className))
                ?? throw new InvalidOperationException("no service " + className);
            App.StartService(new Intent(App, type));
            Print("service: " + type.Name);
        }

        // One instance per class: OnCreate the first time, then OnStartCommand (both on the main looper).
        internal static ComponentName StartServiceIntent(Intent intent)
        {
            var type = intent.ComponentType ?? AppTypes().FirstOrDefault(t => t.FullName == intent.Component?.ClassName);
            if (type == null || !typeof(Service).IsAssignableFrom(type)) return null;
            Service service;
            bool created;
            int id;
            lock (state)
            {
                created = !services.TryGetValue(type, out service);
                if (created)
                {
                    service = (Service)Activator.CreateInstance(type);
                    services[type] = service;
                }
                // One counter serves every service class, so one service's start ids can skip
                // numbers. For example, A gets 1, then B gets 2, then A gets 3. Android numbers
                // start ids per service.
                id = service.LastStartId = ++startId;
            }
            var main = new Handler(MainLooper);
            main.Post(() =>
            {
                if (created)
                {
                    service.OnCreate();
                    if (service is NotificationListenerService nls && Profile.NotificationListenerEnabled)
                        main.Post(() => Connect(nls));
                }
                service.OnStartCommand(intent, 0, id);
            });
            return new ComponentName(PackageName, type.FullName);
        }

        private static void Connect(NotificationListenerService nls)
        {
            lock (state)
            {
                if (!services.ContainsValue(nls)) return;
                nls.Connected = true;
                listener = nls;
            }
            nls.OnListenerConnected();
        }

        internal static void StopService(Service service, int? startId)
        {
            lock (state)
            {
                if (startId != null && startId != service.LastStartId) return;
                var key = services.FirstOrDefault(kv => kv.Value == service).Key;
                if (key == null) return;
                services.Remove(key);
                if (listener == service) { listener = null; ((NotificationListenerService)service).Connected = false; }
            }
            service.OnDestroy();
        }

        // ---- app widget ids: <DataDir>/appwidgets.json {"next": N, "ids": {"1": "pkg/.Provider" or null}} ----

        private static string WidgetsFile => Path.Combine(DataDir, "appwidgets.json");

        private static void LoadWidgets()
        {
            nextWidgetId = 1;
            if (File.Exists(WidgetsFile))
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(WidgetsFile));
                if (doc.RootElement.TryGetProperty("next", out var next)) nextWidgetId = next.GetInt32();
                if (doc.RootElement.TryGetProperty("ids", out var ids))
                    foreach (var p in ids.EnumerateObject())
                        Profile.WidgetIds[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : null;
            }
            foreach (var key in Profile.WidgetIds.Keys)
                if (int.TryParse(key, out int id) && id >= nextWidgetId) nextWidgetId = id + 1;
        }

        private static void SaveWidgets()
        {
            var json = JsonSerializer.Serialize(new Dictionary<string, object> { ["next"] = nextWidgetId, ["ids"] = Profile.WidgetIds },
                new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(WidgetsFile, json);
        }

        internal static int AllocateWidgetId()
        {
            lock (state)
            {
                int id = nextWidgetId++;
                Profile.WidgetIds[id.ToString()] = null;
                SaveWidgets();
                return id;
            }
        }

        internal static void DeleteWidgetId(int id)
        {
            lock (state)
                if (Profile.WidgetIds.Remove(id.ToString())) SaveWidgets();
        }

        internal static void BindWidgetId(int id, string provider)
        {
            lock (state)
            {
                if (!Profile.WidgetIds.ContainsKey(id.ToString()))
                    throw new InvalidOperationException("app widget id " + id + " is not allocated");
                Profile.WidgetIds[id.ToString()] = provider;
                SaveWidgets();
            }
        }
    }
}
