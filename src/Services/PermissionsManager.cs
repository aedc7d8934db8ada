/*
 * The single place for the app's runtime permission checks and for the follow-up once the user
 * answers a request. Each Check method returns true at once below Android M or when the access is
 * already held. Otherwise it starts a request tagged with the caller's id, or opens a settings
 * screen, and returns false. When the activity forwards the result, OnRequestPermissionsResult
 * maps the id back to the taskbar button that asked and replays that button's click, so the
 * original action continues after a grant. The numeric ids are the only link between a request and
 * its follow-up.
 */
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Com.TalmeRex.Launcher.Windows10.Views;

namespace Com.TalmeRex.Launcher.Windows10.Services
{
    public class PermissionsManager
    {
        private readonly MainActivity mainActivity;

        // This means that any forthcoming permissions should add their request id aswell.
        internal const int AllPermissionsRequestIdFromMainActivity = 0;
        /// <summary>
        /// Each taskbar view has its own id so the result handler can tell which button to re-run;
        /// a new request source needs a new unique id and a matching case in
        /// OnRequestPermissionsResult.
        /// </summary>
        internal const int LocationPermissionRequestIdFromLocationView = 101;
        internal const int LocationPermissionRequestIdFromWifiView = 102;
        internal const int LocationPermissionRequestIdFromCellInfoView = 103;
        internal const int LocationPermissionRequestIdFromAppPurseView = 104;
        internal const int DontDisturbPermissionRequestIdFromVolumeView = 105;
        internal const int LocationPermissionRequestIdFromVolumeView = 106;

        readonly string[] LocationPermissions = 
        {
            Manifest.Permission.AccessCoarseLocation,
            Manifest.Permission.AccessFineLocation
        };
        readonly string[] StoragePermissions = 
        {
            Manifest.Permission.ReadExternalStorage,
            Manifest.Permission.WriteExternalStorage
        };

        readonly string[] AllPermissions =
        {
            Manifest.Permission.AccessCoarseLocation,
            Manifest.Permission.AccessFineLocation,
            Manifest.Permission.Camera,
            Manifest.Permission.ReadExternalStorage,
            Manifest.Permission.WriteExternalStorage,
            Manifest.Permission.MediaContentControl,
            Manifest.Permission.ManageDocuments,
            Manifest.Permission.AccessNotificationPolicy
        };

        public PermissionsManager(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
        }

        public async Task OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Only the first entry is checked, so a request counts as granted when its first
            // listed permission is, e.g. coarse location for the location pair.
            if (grantResults != null && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                int viewId = 0;
                // Coming from the Taskbar
                switch (requestCode)
                {
                    case LocationPermissionRequestIdFromLocationView:
                        viewId = Resource.Id.location_button;
                        break;
                    case LocationPermissionRequestIdFromWifiView:
                        viewId = Resource.Id.wifi_button;
                        break;
                    case LocationPermissionRequestIdFromAppPurseView:
                        viewId = Resource.Id.app_purse_button;
                        break;
                    case LocationPermissionRequestIdFromCellInfoView:
                        viewId = Resource.Id.network_info_button;
                        break;
                    case LocationPermissionRequestIdFromVolumeView:
                    // Both volume ids lead to the same button, so a grant from either re-opens the
                    // volume view.
                    case DontDisturbPermissionRequestIdFromVolumeView:
                        viewId = Resource.Id.volume_button;
                        break;
                }

                // viewId stays 0 for codes with no case, such as the all-permissions batch under
                // id 0, so nothing is replayed for them.
                if (viewId != 0)
                {
                    // The sender is passed as null; the click handler gets only the activity and
                    // the view id.
                    await WindowsTaskBarLayout.OnButtonClick(mainActivity, null, viewId);
                }
            }
        }

        internal bool CheckStoragePermission(int permisisonRequestId)
        {
            // Both storage permissions must be held; if either is missing, the two are requested
            // again together.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M || (mainActivity.CheckSelfPermission(Manifest.Permission.ReadExternalStorage) == Permission.Granted &&
                mainActivity.CheckSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted))
            {
                return true;
            }

            mainActivity.RequestPermissions(StoragePermissions, permisisonRequestId);
            return false;
        }

        public bool CheckLocationPermission(int permisisonRequestId)
        {
            // Only fine location is checked, while the request asks for coarse and fine together.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M || mainActivity.CheckSelfPermission(Manifest.Permission.AccessFineLocation) == Permission.Granted)
            {
                return true;
            }

            mainActivity.RequestPermissions(LocationPermissions, permisisonRequestId);
            return false;
        }

        internal bool CheckDontDisurbPermission(int permisisonRequestId)
        {
            // Policy access is given in the system settings, not by a permission request.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M || ((Android.App.NotificationManager)mainActivity.GetSystemService(Context.NotificationService)).IsNotificationPolicyAccessGranted)
            {
                return true;
            }

            // The settings screen sends no result callback, so the caller sees false and has to
            // check again later.
            mainActivity.StartActivity(new Intent(Settings.ActionNotificationPolicyAccessSettings));
            return false;
        }

        public void RequestAllNeededPermissions()
        {
            // Below M, permissions are granted at install time, so there is nothing to request.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                return;
            }
            mainActivity.RequestPermissions(AllPermissions, AllPermissionsRequestIdFromMainActivity);
        }

        private void CheckNLSettings()
        {
            if (!IsNotificationServiceEnabled())
            {
                Intent intent = new Intent(Settings.ActionNotificationListenerSettings);
                mainActivity.StartActivity(intent);
            }
        }

        public bool IsNotificationServiceEnabled()
        {
            string pkgName = typeof(LauncherNotificationListenerService).Name;
            // The secure setting holds the enabled listeners as one flattened string, and the
            // class's simple name is looked for in it by a plain substring test.
            string flat = Android.Provider.Settings.Secure.GetString(mainActivity.ContentResolver, Android.Provider.Settings.Secure.EnabledNotificationListeners);

            // A null setting counts as not enabled.
            return flat != null && flat.Contains(pkgName);
        }
    }
}
