/*
 * Runs a notification settings panel. One button opens the system notification-listener settings
 * and another opens the application settings list. The one-time population pass asks
 * PermissionsManager whether the notification service is enabled. It shows the answer as the
 * listener button's latched state and bell icon. The recurring hook does nothing, so that state is
 * not re-read while the view stays up.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    public class NotificationViewLayout : DynamicViewLayoutBase
    {
        private CompoundButtonControl notificationListnerSettings;

        public NotificationViewLayout(Context context)
                : base(context)
        {
        }

        public NotificationViewLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public NotificationViewLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            this.notificationListnerSettings = FindViewById<CompoundButtonControl>(Resource.Id.notificationListner);
            // A null id is passed because neither handler reads buttonId.
            this.notificationListnerSettings.ConfigureAsyncButtonHandlers(this.mainActivity, null, this.NotificationListerSettings_Click);
            CompoundButtonControl appsSettings = FindViewById<CompoundButtonControl>(Resource.Id.appsSettings);
            appsSettings.ConfigureAsyncButtonHandlers(this.mainActivity, null, this.AppsNotificationsSettings_Click);
            appsSettings.SetWidth(ViewGroup.LayoutParams.MatchParent);// this will ensure this is the only control that will occupy its line.
        }

        private async Task NotificationListerSettings_Click(MainActivity mainActivity, View button, int? buttonId)
        {
            await Task.Delay(0);
            // StartActivity is used instead of StartActivityForResult, so nothing comes back to
            // this view when the user returns.
            this.mainActivity.StartActivity(new Intent(Android.Provider.Settings.ActionNotificationListenerSettings));
        }

        private async Task AppsNotificationsSettings_Click(MainActivity mainActivity, View button, int? buttonId)
        {
            await Task.Delay(0);
            this.mainActivity.StartActivity(new Intent(Android.Provider.Settings.ActionApplicationSettings));
        }

        protected override int RecurringIntervalInMilliSeconds => 0;

        protected override async Task OneTimePopulationWorkAsync()
        {
            await Task.Delay(0);

            bool isEnabled = this.mainActivity.PermissionsManager.IsNotificationServiceEnabled();

            this.notificationListnerSettings.Latched = isEnabled;
            // The icon is chosen from Latched right after it is set, so it always matches
            // isEnabled. Each string is Iconify markup naming a material icon and a white color.
            this.notificationListnerSettings.ButtonIcon = this.notificationListnerSettings.Latched ? "{mdi_bell #FFFFFF}" : "{mdi_bell_off #FFFFFF}";
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);

            return false;
        }

    }
}
