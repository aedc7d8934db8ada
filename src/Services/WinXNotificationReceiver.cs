/*
 * Receives the broadcasts sent by the notification listener service and turns each one into a
 * badge refresh for the app that posted it. Its filter matches only the listener's action, and the
 * extras are read back with the listener's own key constants, so both sides must keep those names
 * matched.
 */
using Android.Content;

using Com.TalmeRex.Launcher.Windows10;
using Com.TalmeRex.Launcher.Windows10.Services;

namespace Com.TalmeRex.Launcher.Windows10.Services
{
    public class WinXNotificationReceiver : BroadcastReceiver
    {
        private readonly MainActivity mainActivity;

        public IntentFilter IntentFilter
        {
            get;
            private set;
        }

        public WinXNotificationReceiver(Context context)
        {
            // The context must be the MainActivity itself; any other context fails this cast.
            mainActivity = (MainActivity)context;

            IntentFilter = new IntentFilter();
            IntentFilter.AddAction(LauncherNotificationListenerService.BroadcastIntent);
        }

        public override void OnReceive(Context context, Intent intent)
        {
            var notification = new ReceivedNotification
            {
                PackageName = intent.GetStringExtra(LauncherNotificationListenerService.NotificationPackage),
                Content = intent.GetStringExtra(LauncherNotificationListenerService.Content),
                PostTime = intent.GetLongExtra(LauncherNotificationListenerService.PostTime, 0),
                Category = intent.GetStringExtra(LauncherNotificationListenerService.NotificationCategory)
            };

            // The badge refresh is keyed by package name alone.
            mainActivity.AppService.UpdateAppBadgeInfo(notification.PackageName);
        }
    }

    public class ReceivedNotification
    {
        public string PackageName { get; set; }
        public string Content { get; set; }
        public string Category { get; set; }
        public long PostTime { get; set; }
    }
}
