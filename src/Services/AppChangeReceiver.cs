/*
 * Listens for package install, removal and change broadcasts and refreshes the launcher's app
 * state when one arrives. The constructor builds the filter this receiver is meant to be
 * registered with. Each broadcast first reloads the app list, then reports an add or a removal by
 * package name, then tells the taskbar to refresh.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Newtonsoft.Json;
using Com.TalmeRex.Launcher.Windows10.Views;
using Com.TalmeRex.Launcher.Windows10.Views.Data.App;

namespace Com.TalmeRex.Launcher.Windows10.Services
{
    public class AppChangeReceiver : BroadcastReceiver
    {
        public IntentFilter IntentFilter { get; private set; }

        public AppChangeReceiver()
        {
            this.IntentFilter = new IntentFilter();
            this.IntentFilter.AddAction(Intent.ActionPackageAdded);
            this.IntentFilter.AddAction(Intent.ActionPackageRemoved);
            this.IntentFilter.AddAction(Intent.ActionPackageChanged);
            // Package broadcasts carry a package: URI, so without this scheme the filter would not
            // match them.
            this.IntentFilter.AddDataScheme("package");
        }

        public override void OnReceive(Context context, Intent intent)
        {
            // Expects the receiving context to be the MainActivity; any other context makes this
            // cast throw.
            var mainActivity = (MainActivity)context;
            mainActivity.AppService.LoadApps();
            // For package: URIs the scheme-specific part is the bare package name.
            string appPkgName = intent.Data.SchemeSpecificPart;

            if (intent.Action == Intent.ActionPackageAdded)
            {
                mainActivity.AppService.AppInstalled(appPkgName);
            }
            else if (intent.Action == Intent.ActionPackageRemoved)
            {
                mainActivity.AppService.AppUnstalled(appPkgName);
            }

            mainActivity.FindViewById<WindowsTaskBarLayout>(Resource.Id.layout_winTaskBar).OnAppInstallOrUninstall();
        }
    }
}
