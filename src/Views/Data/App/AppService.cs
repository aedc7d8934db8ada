using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Com.TalmeRex.Launcher.Windows10.Services;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Data.Settings;

namespace Com.TalmeRex.Launcher.Windows10.Views.Data.App
{
    /// <summary>
    /// The launcher's view of the installed apps: the launchable apps from the PackageManager,
    /// the desktop and pinned apps kept in LocalStorageService, the freshly installed apps (in
    /// memory) and the notification badges.
    /// </summary>
    public class AppService
    {
        /// <summary>
        /// The request code of the system widget picker started by PickWidget.
        /// </summary>
        public const int PickAppWidgetRequestCode = 2001;

        private readonly MainActivity mainActivity;

        /// <summary>
        /// Sorted by label; the badge counts are kept on these objects.
        /// </summary>
        private List<App> installedApps = new List<App>();

        private readonly List<App> freshApps = new List<App>();

        private List<DesktopApp> desktopApps;

        private List<App> pinnedApps;

        public event EventHandler<AppEventArgs> DesktopAppAdded;
        public event EventHandler<AppPackageEventArgs> DesktopAppRemoved;
        public event EventHandler<AppEventArgs> BadgeInfoUpdated;
        public event EventHandler<AppPackageEventArgs> RequestToHighlightDesktopApp;
        public event EventHandler<AppEventArgs> AppPinned;
        public event EventHandler<AppPackageEventArgs> AppUnpinned;
        public event EventHandler<AppEventArgs> FreshAppAdded;
        public event EventHandler<AppPackageEventArgs> FreshAppRemoved;
        public event EventHandler AppsRemovedOrAdded;

        public AppService(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
            this.mainActivity.ActivityResultCalled += this.MainActivity_ActivityResultCalled;
            this.LoadApps();
        }

        private LocalStorageService Storage => this.mainActivity.LocalStorageService;

        // AppService is created before MainActivity.LauncherSettings is set, so it asks for the
        // shared instance itself.
        private LauncherSettings Settings => this.mainActivity.LauncherSettings ?? LauncherSettings.GetInstance(this.Storage);

        /// <summary>
        /// Reads the launchable apps again (one entry per package), keeping the badge counts.
        /// </summary>
        public void LoadApps()
        {
            var packageManager = this.mainActivity.PackageManager;
            var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
            var resolveInfos = packageManager.QueryIntentActivities(intent, 0);

            var apps = new List<App>();
            foreach (var resolveInfo in resolveInfos)
            {
                var packageName = resolveInfo.ActivityInfo.PackageName;
                if (apps.Any(t => t.PackageName == packageName))
                {
                    continue;
                }

                apps.Add(new App
                {
                    PackageName = packageName,
                    Label = resolveInfo.LoadLabel(packageManager),
                    Icon = resolveInfo.LoadIcon(packageManager),
                    AppType = AppType.StartViewApp,
                    BadgeCount = this.FindInstalledApp(packageName)?.BadgeCount ?? 0
                });
            }

            apps.Sort((a, b) => string.Compare(a.Label, b.Label, StringComparison.CurrentCultureIgnoreCase));
            this.installedApps = apps;

            this.AppsRemovedOrAdded?.Invoke(this, EventArgs.Empty);
        }

        public List<App> GetAllInstalledApps() => this.installedApps.Select(t => this.CopyApp(t, AppType.StartViewApp)).ToList();

        /// <summary>
        /// The stored desktop apps (none when nothing was stored), with label and icon from the
        /// installed list; apps no longer installed are left out, widgets are kept.
        /// </summary>
        public List<DesktopApp> GetDesktopApps() => this.DesktopApps.Select(this.CopyDesktopApp).ToList();

        public List<App> GetPinnedApps() => this.PinnedApps.Select(t => this.CopyApp(t, AppType.PinnedApp)).ToList();

        public List<App> GetFreshlyInstalledApps() => this.freshApps.Select(t => this.CopyApp(t, AppType.StartViewApp)).ToList();

        public void LaunchApp(string packageName)
        {
            var intent = this.mainActivity.PackageManager.GetLaunchIntentForPackage(packageName);
            if (intent == null)
            {
                Utilities.ShowToast(this.mainActivity, string.Format(this.mainActivity.GetString(Resource.String.app_cannot_launch), packageName));
                return;
            }

            this.mainActivity.StartActivity(intent);
        }

        /// <summary>
        /// Asks the system to uninstall the package; the removal itself arrives later as a
        /// package-removed broadcast.
        /// </summary>
        public void RequestUninstall(string packageName)
        {
            var intent = new Intent(Intent.ActionDelete, Android.Net.Uri.Parse("package:" + packageName));
            this.mainActivity.StartActivity(intent);
        }

        /// <summary>
        /// Puts the app on the desktop (DesktopView places and stores it), or asks for its tile
        /// to be highlighted when it is already there.
        /// </summary>
        public void AddAppToDesktop(App app)
        {
            if (this.IsAppOnDesktop(app.PackageName))
            {
                this.RequestToHighlightDesktopApp?.Invoke(this, new AppPackageEventArgs(app.PackageName));
                return;
            }

            this.DesktopAppAdded?.Invoke(this, new AppEventArgs(this.CopyApp(app, AppType.DesktopApp)));
        }

        /// <summary>
        /// Puts a bound widget on the desktop; its tile's PackageName is the widget id.
        /// </summary>
        public void AddWidgetToDesktop(int appWidgetId)
        {
            var app = new App
            {
                PackageName = appWidgetId.ToString(),
                AppType = AppType.Widget
            };

            this.DesktopAppAdded?.Invoke(this, new AppEventArgs(app));
        }

        /// <summary>
        /// Allocates a widget id and asks the system widget picker for a widget to bind to it; the
        /// answer comes back through MainActivity.ActivityResultCalled.
        /// </summary>
        public void PickWidget()
        {
            int appWidgetId = this.mainActivity.AppWidgetHost.AllocateAppWidgetId();
            var intent = new Intent(AppWidgetManager.ActionAppwidgetPick);
            intent.PutExtra(AppWidgetManager.ExtraAppwidgetId, appWidgetId);
            this.mainActivity.StartActivityForResult(intent, PickAppWidgetRequestCode);
        }

        private void MainActivity_ActivityResultCalled(object sender, ActivityResultEventArgs e)
        {
            if (e.RequestCode != PickAppWidgetRequestCode || e.Data == null)
            {
                return;
            }

            int appWidgetId = e.Data.GetIntExtra(AppWidgetManager.ExtraAppwidgetId, -1);
            if (appWidgetId == -1)
            {
                return;
            }

            if (e.ResultCode == Result.Ok)
            {
                this.AddWidgetToDesktop(appWidgetId);
            }
            else
            {
                // A cancelled pick leaves the allocated id unused.
                this.mainActivity.AppWidgetHost.DeleteAppWidgetId(appWidgetId);
            }
        }

        /// <summary>
        /// Stores the app (replacing an entry of the same package) with its current location.
        /// </summary>
        public void AddDesktopAppToLocalStorage(DesktopApp desktopApp)
        {
            this.DesktopApps.RemoveAll(t => t.PackageName == desktopApp.PackageName);
            this.DesktopApps.Add(this.CopyDesktopApp(desktopApp));
            this.SaveDesktopApps();
        }

        public void UpdateDesktopAppLocationToLocalStorage(string packageName, int gridX, int gridY, int spanX, int spanY, int desktopId)
        {
            var desktopApp = this.DesktopApps.FirstOrDefault(t => t.PackageName == packageName);
            if (desktopApp == null)
            {
                return;
            }

            desktopApp.GridX = gridX;
            desktopApp.GridY = gridY;
            desktopApp.SpanX = spanX;
            desktopApp.SpanY = spanY;
            desktopApp.DesktopId = desktopId;
            this.SaveDesktopApps();
        }

        /// <summary>
        /// Takes the app off the stored desktop and tells DesktopView to remove its tile.
        /// </summary>
        public void RemoveAppFromDesktopView(string packageName)
        {
            this.DesktopApps.RemoveAll(t => t.PackageName == packageName);
            this.SaveDesktopApps();
            this.DesktopAppRemoved?.Invoke(this, new AppPackageEventArgs(packageName));
        }

        public bool IsAppPinned(string packageName) => this.PinnedApps.Any(t => t.PackageName == packageName);

        public void PinApp(App app)
        {
            if (this.IsAppPinned(app.PackageName))
            {
                return;
            }

            var pinnedApp = this.CopyApp(app, AppType.PinnedApp);
            this.PinnedApps.Add(pinnedApp);
            this.SavePinnedApps();
            this.AppPinned?.Invoke(this, new AppEventArgs(this.CopyApp(pinnedApp, AppType.PinnedApp)));
        }

        public void UnpinApp(string packageName)
        {
            if (this.PinnedApps.RemoveAll(t => t.PackageName == packageName) == 0)
            {
                return;
            }

            this.SavePinnedApps();
            this.AppUnpinned?.Invoke(this, new AppPackageEventArgs(packageName));
        }

        /// <summary>
        /// Called after LoadApps for a newly added package: it becomes a fresh app, unless the
        /// apps update view is switched off in the settings.
        /// </summary>
        public void AppInstalled(string packageName)
        {
            if (this.Settings.AppsUpdateViewDisabled)
            {
                return;
            }

            var app = this.FindInstalledApp(packageName);
            if (app == null || this.freshApps.Any(t => t.PackageName == packageName))
            {
                return;
            }

            this.freshApps.Add(app);
            this.FreshAppAdded?.Invoke(this, new AppEventArgs(this.CopyApp(app, AppType.StartViewApp)));
        }

        /// <summary>
        /// Takes a removed package off the desktop, the pinned apps and the fresh apps.
        /// </summary>
        public void AppUnstalled(string packageName)
        {
            if (this.IsAppOnDesktop(packageName))
            {
                this.RemoveAppFromDesktopView(packageName);
            }

            this.UnpinApp(packageName);

            if (this.freshApps.RemoveAll(t => t.PackageName == packageName) > 0)
            {
                this.FreshAppRemoved?.Invoke(this, new AppPackageEventArgs(packageName));
            }
        }

        /// <summary>
        /// One more badge on the app for each notification posted for its package; packages that
        /// are not launchable apps are ignored.
        /// </summary>
        public void UpdateAppBadgeInfo(string packageName)
        {
            var app = this.FindInstalledApp(packageName);
            if (app == null)
            {
                return;
            }

            app.BadgeCount++;
            this.BadgeInfoUpdated?.Invoke(this, new AppEventArgs(this.CopyApp(app, app.AppType)));
        }

        private List<DesktopApp> DesktopApps
        {
            get
            {
                if (this.desktopApps == null)
                {
                    var stored = this.Storage.LoadDesktopAppsFromStorage() ?? new List<DesktopApp>();
                    this.desktopApps = stored
                        .Where(t => t.AppType == AppType.Widget || this.FindInstalledApp(t.PackageName) != null)
                        .ToList();
                }

                return this.desktopApps;
            }
        }

        private List<App> PinnedApps
        {
            get
            {
                if (this.pinnedApps == null)
                {
                    var stored = this.Storage.LoadPinnedAppsFromStorage() ?? new List<App>();
                    this.pinnedApps = stored.Where(t => this.FindInstalledApp(t.PackageName) != null).ToList();
                }

                return this.pinnedApps;
            }
        }

        private bool IsAppOnDesktop(string packageName) => this.DesktopApps.Any(t => t.PackageName == packageName);

        private void SaveDesktopApps()
        {
            this.Storage.SaveDesktopAppsToStorage(this.DesktopApps);
        }

        /// <summary>
        /// Pinned apps are only read back once the desktop has been stored, so the desktop is
        /// stored with them.
        /// </summary>
        private void SavePinnedApps()
        {
            this.Storage.SavePinnedAppsToStorage(this.PinnedApps);
            this.SaveDesktopApps();
        }

        private App FindInstalledApp(string packageName) => this.installedApps.FirstOrDefault(t => t.PackageName == packageName);

        /// <summary>
        /// A copy for a caller, with label, icon and badge count from the installed app.
        /// </summary>
        private App CopyApp(App app, AppType appType)
        {
            var installed = this.FindInstalledApp(app.PackageName);
            return new App
            {
                PackageName = app.PackageName,
                Label = installed?.Label ?? app.Label,
                Icon = installed?.Icon ?? app.Icon,
                AppType = appType,
                BadgeCount = installed?.BadgeCount ?? app.BadgeCount
            };
        }

        private DesktopApp CopyDesktopApp(DesktopApp app)
        {
            var installed = this.FindInstalledApp(app.PackageName);
            return new DesktopApp
            {
                PackageName = app.PackageName,
                Label = installed?.Label ?? app.Label,
                Icon = installed?.Icon ?? app.Icon,
                AppType = app.AppType,
                BadgeCount = installed?.BadgeCount ?? app.BadgeCount,
                DesktopId = app.DesktopId,
                GridX = app.GridX,
                GridY = app.GridY,
                SpanX = app.SpanX,
                SpanY = app.SpanY
            };
        }
    }
}
