using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Services;
using Com.TalmeRex.Launcher.Windows10.Utility;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    /// <summary>
    /// The taskbar: start and search buttons, the window pegs, the system tray buttons and the
    /// clock. OnButtonClick is the one dispatcher for its buttons and for the start panel's.
    /// </summary>
    public class WindowsTaskBarLayout : LinearLayout
    {
        /// <summary>
        /// The panel that each panel button toggles, in the taskbar or the start panel.
        /// </summary>
        private static readonly Dictionary<int, int> PanelOfButton = new Dictionary<int, int>
        {
            { Resource.Id.start_button, Resource.Id.startViewLayout },
            { Resource.Id.search_button, Resource.Id.searchViewLayout },
            { Resource.Id.network_info_button, Resource.Id.cellInfoViewLayout },
            { Resource.Id.wifi_button, Resource.Id.wifiview },
            { Resource.Id.volume_button, Resource.Id.volumeViewLayout },
            { Resource.Id.location_button, Resource.Id.locationViewLayout },
            { Resource.Id.battery_button, Resource.Id.batteryViewLayout },
            { Resource.Id.languages_button, Resource.Id.languagesViewLayout },
            { Resource.Id.notifications_button, Resource.Id.notificationViewLayout },
            { Resource.Id.about_button, Resource.Id.aboutPageView }
        };

        /// <summary>
        /// Every button that OnButtonClick dispatches.
        /// </summary>
        private static readonly IEnumerable<int> ButtonIds = PanelOfButton.Keys.Concat(new[]
        {
            Resource.Id.personalize_button,
            Resource.Id.help_button,
            Resource.Id.add_widget_button
        });

        private MainActivity mainActivity;
        private LinearLayout systemTray;
        private TextView clockText;
        private Handler clockHandler;
        private Action clockRunnable;

        public WindowsTaskBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void Initialize()
        {
            mainActivity = (MainActivity)Context;
            systemTray = FindViewById<LinearLayout>(Resource.Id.system_tray_layout);
            clockText = FindViewById<TextView>(Resource.Id.clock_text);

            foreach (int buttonId in ButtonIds)
            {
                // The start panel's buttons live outside the taskbar, so they are found from the
                // activity.
                mainActivity.FindViewById(buttonId)?.ConfigureAsyncButtonHandlers(mainActivity, null, OnButtonClick);
            }

            clockHandler = new Handler(Looper.MainLooper);
            clockRunnable = UpdateClock;
            UpdateClock();
        }

        /// <summary>
        /// Shows the time and comes back at the start of the next minute.
        /// </summary>
        private void UpdateClock()
        {
            var now = DateTime.Now;
            clockText.Text = now.ToString("HH:mm", CultureInfo.InvariantCulture);
            var nextMinute = now.AddSeconds(60 - now.Second).AddMilliseconds(-now.Millisecond);
            clockHandler.PostDelayed(clockRunnable, (long)Math.Max(1, (nextMinute - now).TotalMilliseconds));
        }

        public void OnDestroy()
        {
            clockHandler?.RemoveCallbacks(clockRunnable);
        }

        /// <summary>
        /// The start panel lists the installed apps, so it is filled again when it is shown.
        /// </summary>
        public void OnAppInstallOrUninstall()
        {
            var startView = mainActivity.FindViewById<WindowsStartViewLayout>(Resource.Id.startViewLayout);
            if (startView != null && startView.IsShown)
            {
                startView.Show();
            }
        }

        /// <summary>
        /// The width left to the system tray (tray buttons and clock) beside the window pegs.
        /// </summary>
        public void AdjustSystemTrayWidth(int width)
        {
            if (systemTray == null || width < 0)
            {
                return;
            }

            var layoutParams = systemTray.LayoutParameters;
            layoutParams.Width = width;
            systemTray.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// A panel button toggles its panel and hides the others; without a view (a permission
        /// just granted, from PermissionsManager) the panel is shown. The start panel's window
        /// buttons open their windows.
        /// </summary>
        public static async Task OnButtonClick(MainActivity mainActivity, View view, int? viewId)
        {
            int id = viewId ?? view?.Id ?? View.NoId;
            var visibility = view == null ? ViewVisibilityEnum.Visible : ViewVisibilityEnum.Toggle;
            if (PanelOfButton.TryGetValue(id, out int panelId))
            {
                var panel = mainActivity.FindViewById<DynamicViewLayoutBase>(panelId);
                Utilities.UpdateDynamicViewsVisibility(mainActivity, true, panel, visibility);
                return;
            }

            switch (id)
            {
                case Resource.Id.personalize_button:
                    await mainActivity.WindowsManager.CreateNewWindowAsync(WindowsManager.PersonalizeWindow);
                    break;
                case Resource.Id.help_button:
                    await mainActivity.WindowsManager.CreateNewWindowAsync(WindowsManager.HelpPageWindow);
                    break;
                case Resource.Id.add_widget_button:
                    Utilities.UpdateDynamicViewsVisibility(mainActivity, true);
                    mainActivity.AppService.PickWidget();
                    break;
            }
        }
    }
}
