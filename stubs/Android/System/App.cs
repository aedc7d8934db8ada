// Stand-in for Android.App (Activity, Application, Service, IntentService, Notification, NotificationManager,
// WallpaperManager, the manifest attributes) and Android.Support.V7.App.AppCompatActivity (the Android platform is not available here).
using System;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }
    public enum StartCommandResult { Sticky = 1, NotSticky = 2 }
    /// <summary>
    /// This enum has no members here, while the Xamarin binding's StartCommandFlags defines
    /// Redelivery and Retry.
    /// </summary>
    [Flags] public enum StartCommandFlags { }

    public partial class Activity : Android.Views.ContextThemeWrapper
    {
        public Activity() { }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public override void StartActivity(Intent intent) => StandIn.Device.StartActivity(intent, this, null);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => StandIn.Device.StartActivity(intent, this, requestCode);

        // Shows the system's permission dialog: printed, answered later by StandIn.Device.AnswerPermissions.
        public void RequestPermissions(string[] permissions, int requestCode) => StandIn.Device.RequestPermissions(this, permissions, requestCode);

        // <DataDir>/<ActivityClassName>.json
        public virtual ISharedPreferences GetPreferences(FileCreationMode mode) => StandIn.Device.Preferences(GetType().Name);
    }

    public class Application : ContextWrapper
    {
        public Application() { }
    }

    public abstract class Service : ContextWrapper
    {
        internal int LastStartId;
        protected Service() { }

        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnDestroy() { }

        public void StopSelf(int startId) => StandIn.Device.StopService(this, startId);
    }

    // Each start request's intent goes to the service's own worker thread, one at a time.
    public abstract class IntentService : Service
    {
        private HandlerThread worker;
        private Handler handler;

        protected IntentService() { }

        public override void OnCreate() => EnsureWorker();

        private void EnsureWorker()
        {
            if (worker != null) return;
            // The thread name is fixed here, unlike Android, whose IntentService takes a name in
            // its constructor and puts it in the worker thread's name.
            worker = new HandlerThread("IntentService[IntentService]");
            worker.Start();
            handler = new Handler(worker.Looper);
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            EnsureWorker();
            handler.Post(() =>
            {
                OnHandleIntent(intent);
                new Handler(Looper.MainLooper).Post(() => StopSelf(startId));
            });
            return StartCommandResult.NotSticky;
        }

        protected abstract void OnHandleIntent(Intent intent);
        public override IBinder OnBind(Intent intent) => null;
        public override void OnDestroy() { worker?.Quit(); worker = null; }
    }

    public class Notification : Java.Lang.Object
    {
        public const string CategoryAlarm = "alarm";
        public const string CategoryCall = "call";
        public const string CategoryEmail = "email";
        public const string CategoryEvent = "event";
        public const string CategoryMessage = "msg";
        public const string CategoryNavigation = "navigation";
        public const string CategoryPromo = "promo";
        public const string CategoryRecommendation = "recommendation";
        public const string CategoryReminder = "reminder";
        public const string CategorySocial = "social";
        public const string CategoryStatus = "status";

        public string Category { get; set; }
        public string TickerText { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal NotificationManager() { }
        public bool IsNotificationPolicyAccessGranted => StandIn.Device.Profile.NotificationPolicyAccess;
    }

    public class WallpaperManager : Java.Lang.Object
    {
        internal WallpaperManager() { }
        public static WallpaperManager GetInstance(Context context) => (WallpaperManager)StandIn.Device.GetSystemService(Context.WallpaperService);

        // Sets the system wallpaper from an image stream: printed as `wallpaper: N bytes`.
        public void SetStream(Stream bitmapData)
        {
            var copy = new MemoryStream();
            bitmapData.CopyTo(copy);
            StandIn.Device.Print("wallpaper: " + copy.Length + " bytes");
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool StateNotNeeded { get; set; }
        public bool ClearTaskOnLaunch { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Label { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        /// <summary>
        /// The actions argument is ignored here; the Xamarin attribute keeps it and writes those
        /// actions into the generated manifest intent filter.
        /// </summary>
        public IntentFilterAttribute(string[] actions) { }
        public string[] Categories { get; set; }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
        public AppCompatActivity() { }
    }
}
