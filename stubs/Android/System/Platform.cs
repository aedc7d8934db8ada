// Stand-in for Android.Telephony, Android.Media, Android.Provider.Settings, Android.Service.Notification and
// Android.Util.Log, all over the device profile (the Android platform is not available here).
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Telephony
{
    public enum NetworkType
    {
        Unknown = 0, Gprs = 1, Edge = 2, Umts = 3, Cdma = 4, Evdo0 = 5, EvdoA = 6, OneXrtt = 7, Hsdpa = 8, Hsupa = 9,
        Hspa = 10, Iden = 11, EvdoB = 12, Lte = 13, Ehrpd = 14, Hspap = 15, Gsm = 16, TdScdma = 17, Iwlan = 18, Nr = 20
    }

    public class TelephonyManager : Java.Lang.Object
    {
        internal TelephonyManager() { }
        private static StandIn.Profile.TelephonySpec Spec => StandIn.Device.Profile.Telephony ?? new StandIn.Profile.TelephonySpec();

        public string NetworkOperatorName => StandIn.Device.Profile.AirplaneMode ? "" : Spec.Operator;
        public NetworkType NetworkType =>
            !StandIn.Device.Profile.AirplaneMode && global::System.Enum.TryParse(Spec.NetworkType, true, out NetworkType t) ? t : NetworkType.Unknown;

        // The cells in range: null without a location permission (API 23+), none in airplane mode.
        public IList<CellInfo> AllCellInfo
        {
            get
            {
                var p = StandIn.Device.Profile;
                if (p.Sdk >= 23 && !p.Granted.Contains(Manifest.Permission.AccessFineLocation) && !p.Granted.Contains(Manifest.Permission.AccessCoarseLocation))
                    return null;
                if (p.AirplaneMode) return new List<CellInfo>();
                return Spec.Cells.Select(CellInfo.From).Where(c => c != null).ToList();
            }
        }
    }

    public abstract class CellInfo : Java.Lang.Object
    {
        public bool IsRegistered { get; internal set; }

        internal static CellInfo From(StandIn.Profile.CellSpec c)
        {
            CellInfo info;
            switch (c.Type?.ToLowerInvariant())
            {
                case "lte": info = new CellInfoLte { CellSignalStrength = new CellSignalStrengthLte(c.Asu, c.Dbm) }; break;
                case "gsm": info = new CellInfoGsm { CellSignalStrength = new CellSignalStrengthGsm(c.Asu, c.Dbm) }; break;
                case "wcdma": info = new CellInfoWcdma { CellSignalStrength = new CellSignalStrengthWcdma(c.Asu, c.Dbm) }; break;
                case "cdma": info = new CellInfoCdma { CellSignalStrength = new CellSignalStrengthCdma(c.Asu, c.Dbm) }; break;
                default: return null;
            }
            info.IsRegistered = c.Registered;
            return info;
        }
    }

    public sealed class CellInfoLte : CellInfo { public CellSignalStrengthLte CellSignalStrength { get; internal set; } }
    public sealed class CellInfoGsm : CellInfo { public CellSignalStrengthGsm CellSignalStrength { get; internal set; } }
    public sealed class CellInfoWcdma : CellInfo { public CellSignalStrengthWcdma CellSignalStrength { get; internal set; } }
    public sealed class CellInfoCdma : CellInfo { public CellSignalStrengthCdma CellSignalStrength { get; internal set; } }

    public abstract class CellSignalStrength : Java.Lang.Object
    {
        internal CellSignalStrength(int asu, int dbm) { AsuLevel = asu; Dbm = dbm; }
        public int AsuLevel { get; }
        public int Dbm { get; }
    }

    public sealed class CellSignalStrengthLte : CellSignalStrength { internal CellSignalStrengthLte(int a, int d) : base(a, d) { } }
    public sealed class CellSignalStrengthGsm : CellSignalStrength { internal CellSignalStrengthGsm(int a, int d) : base(a, d) { } }
    public sealed class CellSignalStrengthWcdma : CellSignalStrength { internal CellSignalStrengthWcdma(int a, int d) : base(a, d) { } }
    public sealed class CellSignalStrengthCdma : CellSignalStrength { internal CellSignalStrengthCdma(int a, int d) : base(a, d) { } }
}

namespace Android.Media
{
    /// <summary>
    /// Alarm and some other Android stream types are not defined here.
    /// </summary>
    public enum Stream { VoiceCall = 0, System = 1, Ring = 2, Music = 3, Notification = 5 }
    /// <summary>
    /// Vibrate is not defined here, so a profile ringer mode of "Vibrate" fails to parse and reads
    /// back as Normal.
    /// </summary>
    public enum RingerMode { Silent = 0, Normal = 2 }

    [global::System.Flags]
    public enum VolumeNotificationFlags { PlaySound = 4 }

    // Stream volumes are the profile's "volumes" (music, ring, notification, system, voice_call).
    public class AudioManager : Java.Lang.Object
    {
        public const string RingerModeChangedAction = "android.media.RINGER_MODE_CHANGED";
        internal const string VolumeChangedAction = "android.media.VOLUME_CHANGED_ACTION";

        internal AudioManager() { }

        private static StandIn.Profile.VolumeSpec Spec(Stream stream)
        {
            string key = stream == Stream.VoiceCall ? "voice_call" : stream.ToString().ToLowerInvariant();
            var volumes = StandIn.Device.Profile.Volumes;
            lock (volumes)
            {
                if (!volumes.TryGetValue(key, out var spec))
                    volumes[key] = spec = new StandIn.Profile.VolumeSpec { Max = stream == Stream.Music ? 15 : stream == Stream.VoiceCall ? 5 : 7 };
                return spec;
            }
        }

        public int GetStreamVolume(Stream streamType) => Spec(streamType).Current;
        public int GetStreamMaxVolume(Stream streamType) => Spec(streamType).Max;

        /// <summary>
        /// The flags are ignored, so PlaySound plays nothing, unlike Android.
        /// </summary>
        public void SetStreamVolume(Stream streamType, int index, VolumeNotificationFlags flags)
        {
            var spec = Spec(streamType);
            int value = global::System.Math.Clamp(index, 0, spec.Max);
            if (value == spec.Current) return;
            int previous = spec.Current;
            spec.Current = value;
            StandIn.Device.SendBroadcast(new Intent(VolumeChangedAction)
                .PutExtra("android.media.EXTRA_VOLUME_STREAM_TYPE", (int)streamType)
                .PutExtra("android.media.EXTRA_VOLUME_STREAM_VALUE", value)
                .PutExtra("android.media.EXTRA_PREV_VOLUME_STREAM_VALUE", previous));
        }

        // Entering or leaving Silent changes Do Not Disturb, which needs notification policy access (API 24+).
        public RingerMode RingerMode
        {
            get => global::System.Enum.TryParse(StandIn.Device.Profile.RingerMode, true, out RingerMode m) ? m : RingerMode.Normal;
            set
            {
                var p = StandIn.Device.Profile;
                var old = RingerMode;
                if (old == value) return;
                if (p.Sdk >= 24 && !p.NotificationPolicyAccess && (value == RingerMode.Silent || old == RingerMode.Silent))
                    throw new Java.Lang.SecurityException("Not allowed to change Do Not Disturb state");
                p.RingerMode = value.ToString();
                StandIn.Device.SendBroadcast(new Intent(RingerModeChangedAction).PutExtra("android.media.EXTRA_RINGER_MODE", (int)value));
            }
        }
    }

    public enum RingtoneType { Notification = 2 }

    // The default sounds are the settings' content URIs; playing one prints `sound: NAME`.
    public static class RingtoneManager
    {
        /// <summary>
        /// The type is ignored and the notification sound is always returned, whereas Android gives
        /// a different default for each ringtone type.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse("content://settings/system/notification_sound");

        public static Ringtone GetRingtone(Context context, Android.Net.Uri uri) => uri == null ? null : new Ringtone(uri);
    }

    public class Ringtone : Java.Lang.Object
    {
        private readonly Android.Net.Uri uri;
        internal Ringtone(Android.Net.Uri uri) { this.uri = uri; }
        public void Play() { string s = uri.Path ?? uri.ToString(); StandIn.Device.Print("sound: " + s.Substring(s.LastIndexOf('/') + 1)); }
    }
}

namespace Android.Provider
{
    public sealed class Settings
    {
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionAirplaneModeSettings = "android.settings.AIRPLANE_MODE_SETTINGS";
        public const string ActionApplicationSettings = "android.settings.APPLICATION_SETTINGS";
        public const string ActionBatterySaverSettings = "android.settings.BATTERY_SAVER_SETTINGS";
        public const string ActionDisplaySettings = "android.settings.DISPLAY_SETTINGS";
        public const string ActionLocaleSettings = "android.settings.LOCALE_SETTINGS";
        public const string ActionNotificationListenerSettings = "android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS";
        public const string ActionNotificationPolicyAccessSettings = "android.settings.NOTIFICATION_POLICY_ACCESS_SETTINGS";

        public class SettingNotFoundException : global::System.Exception
        {
            public SettingNotFoundException(string name) : base(name) { }
        }

        /// <summary>
        /// Only these two names are known, and the System and Global readers share them; any other
        /// setting, even one Android defines, counts as missing here.
        /// </summary>
        private static int? Lookup(string name)
        {
            var p = StandIn.Device.Profile;
            switch (name)
            {
                case "screen_brightness": return p.Brightness;
                case "airplane_mode_on": return p.AirplaneMode ? 1 : 0;
                default: return null;
            }
        }

        public sealed class System
        {
            public const string ScreenBrightness = "screen_brightness";
            public static int GetInt(ContentResolver cr, string name) => Lookup(name) ?? throw new SettingNotFoundException(name);
        }

        public sealed class Global
        {
            public const string AirplaneModeOn = "airplane_mode_on";
            public static int GetInt(ContentResolver cr, string name, int def) => Lookup(name) ?? def;
        }

        public sealed class Secure
        {
            public const string EnabledNotificationListeners = "enabled_notification_listeners";

            // The enabled listener is the app's own NotificationListenerService, as "package/full.ClassName".
            public static string GetString(ContentResolver resolver, string name)
            {
                // Any other secure setting reads as null in this stub, where Android would return
                // its stored value.
                if (name != EnabledNotificationListeners || !StandIn.Device.Profile.NotificationListenerEnabled) return null;
                var type = StandIn.Device.AppTypes().FirstOrDefault(t => typeof(Android.Service.Notification.NotificationListenerService).IsAssignableFrom(t) && !t.IsAbstract);
                return type == null ? null : StandIn.Device.PackageName + "/" + type.FullName;
            }
        }
    }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification : Java.Lang.Object
    {
        internal StatusBarNotification() { }
        public int Id { get; internal set; }
        public string Tag { get; internal set; }
        public string PackageName { get; internal set; }
        public long PostTime { get; internal set; }
        public Android.App.Notification Notification { get; internal set; }
    }

    // Connected by the device when the profile enables notification access; then gets what StandIn.Device.Notify posts.
    public abstract class NotificationListenerService : Android.App.Service
    {
        internal bool Connected;
        /// <summary>
        /// Returns no binder, unlike Android's service, which returns the binder the system
        /// connects through; here the device connects the listener itself.
        /// </summary>
        public override IBinder OnBind(Intent intent) => null;
        public virtual void OnListenerConnected() { }
        public virtual void OnNotificationPosted(StatusBarNotification sbn) { }
        public StatusBarNotification[] GetActiveNotifications() => Connected ? StandIn.Device.ActiveNotifications() : null;
    }
}

namespace Android.Util
{
    // Writes nothing: the device shows no log.
    public static class Log
    {
        public static int Debug(string tag, string msg) => 0;
    }
}
