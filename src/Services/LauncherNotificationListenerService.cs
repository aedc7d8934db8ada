/*
 * An Android notification listener that forwards selected notifications to the rest of the app as
 * broadcasts. Once the system connects the listener, every notification that is already active is
 * replayed through OnNotificationPosted, so startup and later arrivals follow the same path. Only
 * notifications whose category is in the allowed list are sent. Each broadcast carries the
 * package, category, post time and ticker text under the public static key names, and the
 * receiving side reads them back by those same keys.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Service.Notification;
using Android.Util;

namespace Com.TalmeRex.Launcher.Windows10.Services
{
    [Service(Label = "Notification Listener", Permission = "android.permission.BIND_NOTIFICATION_LISTENER_SERVICE")]
    [IntentFilter(new[] { "android.service.notification.NotificationListenerService" })]
    public class LauncherNotificationListenerService : NotificationListenerService
    {
        // Checked against the lower-cased category, so a category matches only if its lower-case
        // form equals one of these entries.
        readonly string[] ValidNotificationCategories = new string[]
        {
            Notification.CategoryAlarm,
            Notification.CategoryCall,
            Notification.CategoryEmail,
            Notification.CategoryEvent,
            Notification.CategoryMessage,
            Notification.CategoryNavigation,
            Notification.CategoryPromo,
            Notification.CategoryReminder,
            Notification.CategorySocial,
            Notification.CategoryRecommendation,
            Notification.CategoryStatus,
            "vending"
        };
        public override IBinder OnBind(Intent intent)
        {
            Log.Debug(TAG, "OnBind called");
            return base.OnBind(intent);
        }

        static readonly string TAG = typeof(LauncherNotificationListenerService).Name;
        // The action of every broadcast sent here; a receiver must register a filter for exactly
        // this value to get the forwarded notifications.
        public static string BroadcastIntent = "WinXLauncher.Services.NotificationListener";
        public static string NotificationPackage = "NotificationPackage";
        public static string NotificationCategory = "category";
        public static string PostTime = "PostTime";
        public static string Content = "Content";

        public override void OnListenerConnected()
        {
            base.OnListenerConnected();
            PopulateNotifications();
        }

        private void PopulateNotifications()
        {
            var activeNotifs = GetActiveNotifications();
            // GetActiveNotifications can return null; nothing is replayed then.
            if (activeNotifs == null)
                return;

            foreach (var notif in activeNotifs)
            {
                OnNotificationPosted(notif);
            }
        }

        // The notification is pushed up using a broadcast, since this
        // service holds no reference to the MainActivity that updates
        // the app badges.
        public override void OnNotificationPosted(StatusBarNotification sbn)
        {
            var cat = sbn.Notification.Category;
            
            // Notifications with no category are dropped; e.g. a category of "msg"
            // (CategoryMessage) passes, while "err" is not in the list and is ignored.
            if (string.IsNullOrEmpty(cat) || !ValidNotificationCategories.Contains(cat.ToLower()))
            {
                return;
            }

            var i = new Intent(BroadcastIntent);
            i.PutExtra(NotificationPackage, sbn.PackageName);
            i.PutExtra(NotificationCategory, cat);
            i.PutExtra(PostTime, sbn.PostTime);
            // TickerText may be null; the null-conditional then leaves the Content extra null
            // instead of throwing.
            i.PutExtra(Content, sbn.Notification.TickerText?.ToString());

            Log.Debug("TAG: OnNotificationPosted", $"id = {sbn.Id}, Package Name: {sbn.PackageName}, Post time = {sbn.PostTime}, Tag = {sbn.Tag}");

            SendBroadcast(i);
        }
    }
}
