/*
 * Builds a start-menu view with two groups of app controls, pinned apps and freshly installed
 * apps, plus a list of all installed apps. Each group's controls are tracked in a dictionary keyed
 * by package name. Initialize fills both groups from the app service, then subscribes to its
 * events so that later pins, unpins, fresh additions, removals and badge changes update the
 * matching container. The fresh-apps section is made visible when a control is added and hidden
 * when its last control is removed. The installed-app list is loaded once through the base class's
 * one-time population hook, while the recurring hook does no work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Adapters;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;
using Com.TalmeRex.Launcher.Windows10.Views.Data.App;
using Java.Lang;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    public class WindowsStartViewLayout : DynamicViewLayoutBase
    {
        AppService appService;
        ListView listView;
        LinearLayout pinnedAppContainer;
        LinearLayout freshAppsLayout;
        LinearLayout freshAppsContainer;
        TextView clearAllLink;

        /// <summary>
        /// These maps record which controls are currently in each container; the inflate methods
        /// check them to skip duplicates, and the remove methods use them to find the view to
        /// detach.
        /// </summary>
        Dictionary<string, PinnedAppControl> packageNameToPinnedAppsDictionary;
        Dictionary<string, AppControl> packageNameToFreshAppsDictionary;

        public WindowsStartViewLayout(Context context) : base(context)
        {
        }

        public WindowsStartViewLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WindowsStartViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public override void Initialize()
        {
            // Without this guard, a second call would replace both dictionaries and attach a
            // second set of event handlers.
            if (initialized) return;
            base.Initialize();
            // The dictionaries must exist before the initial inflate calls and the event handlers
            // below use them.
            packageNameToPinnedAppsDictionary = new Dictionary<string, PinnedAppControl>();
            packageNameToFreshAppsDictionary = new Dictionary<string, AppControl>();
            this.appService = mainActivity.AppService;
            pinnedAppContainer = FindViewById<LinearLayout>(Resource.Id.pinnedAppsContainer);
            freshAppsLayout = FindViewById<LinearLayout>(Resource.Id.freshAppsLayout);
            freshAppsContainer = FindViewById<LinearLayout>(Resource.Id.freshAppsContainer);
            clearAllLink = FindViewById<TextView>(Resource.Id.clearAllLink);
            clearAllLink.Click += ClearAllLink_Click;
            List<App> pinnedApps = appService.GetPinnedApps();
            foreach (var pinnedApp in pinnedApps)
            {
                InflateNewPinnedApp(pinnedApp);
            }
            List<App> freshlyInstalledApps = appService.GetFreshlyInstalledApps();
            foreach (var freshApp in freshlyInstalledApps)
            {
                InflateNewFreshApp(freshApp);
            }

            // Handlers are attached after the initial fill. If an event repeats an app that is
            // already shown, the ContainsKey check in the inflate methods ignores it.
            appService.AppPinned += (sender, e) =>
            {
                InflateNewPinnedApp(e.App);
            };

            appService.AppUnpinned += (sender, e) =>
            {
                RemovePinnedApp(e.PackageName);
            };

            appService.FreshAppAdded += (sender, e) =>
            {
                InflateNewFreshApp(e.App);
            };

            appService.FreshAppRemoved += (sender, e) =>
            {
                RemoveFreshApp(e.PackageName);
            };

            appService.BadgeInfoUpdated += (sender, e) =>
            {
                UpdatePinnedAppBadge(e.App);
            };
        }

        private void ClearAllLink_Click(object sender, EventArgs e)
        {
            // ToList copies the values first because RemoveFreshApp deletes entries from the
            // dictionary being walked, which would otherwise break the enumeration. The last
            // removal hides the fresh-apps section.
            packageNameToFreshAppsDictionary.Values.ToList().ForEach(t => RemoveFreshApp(t.PackageName));
        }

        private void UpdatePinnedAppBadge(App app)
        {
            // A package may appear in both maps, so each map is checked separately. A null app or
            // an unknown package changes nothing.
            if (app!=null && packageNameToPinnedAppsDictionary.ContainsKey(app.PackageName))
            {
                packageNameToPinnedAppsDictionary[app.PackageName].BadgeCount = app.BadgeCount;
            }
            if (app != null && packageNameToFreshAppsDictionary.ContainsKey(app.PackageName))
            {
                packageNameToFreshAppsDictionary[app.PackageName].BadgeCount = app.BadgeCount;
            }
        }

        void RemovePinnedApp(string appPackageName)
        {
            // Unknown package names are ignored, so a repeated unpin event has no effect.
            if (packageNameToPinnedAppsDictionary.ContainsKey(appPackageName))
            {
                var pApp = packageNameToPinnedAppsDictionary[appPackageName];
                pinnedAppContainer.RemoveView(pApp);
                packageNameToPinnedAppsDictionary.Remove(appPackageName);
            }
        }

        void RemoveFreshApp(string appPackageName)
        {
            if (packageNameToFreshAppsDictionary.ContainsKey(appPackageName))
            {
                var fApp = packageNameToFreshAppsDictionary[appPackageName];
                freshAppsContainer.RemoveView(fApp);
                packageNameToFreshAppsDictionary.Remove(appPackageName);
                // For example, with two fresh apps, removing one leaves a Count of 1 and the
                // section stays visible. Removing the second leaves 0 and hides the section.
                if (packageNameToFreshAppsDictionary.Count <= 0)
                {
                    freshAppsLayout.Visibility = ViewStates.Gone;
                }
            }
        }

        void InflateNewPinnedApp(App app)
        {
            // A package already shown is skipped, so the same app coming from both the initial
            // list and a later AppPinned event yields only one control.
            if (packageNameToPinnedAppsDictionary.ContainsKey(app.PackageName))
            {
                return;
            }
            PinnedAppControl newPinnedApp = new PinnedAppControl(mainActivity)
            {
                WindowsStartViewReference = this,
            };
            newPinnedApp.Initialze(app, AppType.PinnedApp);
            pinnedAppContainer.AddView(newPinnedApp);
            packageNameToPinnedAppsDictionary.Add(app.PackageName, newPinnedApp);
        }

        void InflateNewFreshApp(App app)
        {
            if (packageNameToFreshAppsDictionary.ContainsKey(app.PackageName))
            {
                return;
            }
            AppControl newFreshApps = new AppControl(mainActivity);
            newFreshApps.Initialze(app, AppType.StartViewApp);
            freshAppsContainer.AddView(newFreshApps);
            packageNameToFreshAppsDictionary.Add(app.PackageName, newFreshApps);
            // Adding any fresh app shows the section again after RemoveFreshApp has hidden it.
            freshAppsLayout.Visibility = ViewStates.Visible;
        }

        void LoadListView()
        {
            listView = FindViewById<ListView>(Resource.Id.listView);
            List<App> installedApps = appService.GetAllInstalledApps();
            AppsFilterableAdapter filterableCustomAdapter = new AppsFilterableAdapter(mainActivity, Resource.Layout.AppItemViewStartView, installedApps);
            listView.Adapter = filterableCustomAdapter;
        }

        protected override int RecurringIntervalInMilliSeconds => 0;

        protected override async Task OneTimePopulationWorkAsync()
        {
            // Task.Delay(0) returns an already completed task, so LoadListView runs straight after
            // it.
            await Task.Delay(0);
            LoadListView();
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);
            // Always returns false and does no work.
            return false;
        }
    }
}
