/*
 * Persists launcher state in the activity's private shared preferences as strings and string sets.
 * Apps and settings are stored as JSON text, and the orientation as its enum name. A single flag,
 * set only when desktop apps are saved, tells the load methods whether anything was ever stored.
 * The last saved orientation is read once, in the constructor, so it reflects the state before the
 * current run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Content.Res;
using Com.TalmeRex.Launcher.Windows10.Views.Data.App;
using Com.TalmeRex.Launcher.Windows10.Views.Data.Settings;
using Newtonsoft.Json;

namespace Com.TalmeRex.Launcher.Windows10.Services
{
    public class LocalStorageService
    {
        /// <summary>
        /// Flag key whose presence marks that desktop apps were saved at least once; it gates both
        /// app load methods.
        /// </summary>
        private const string SavedToLocalStorageKey = "SavedToLocalStorage";

        private const string DesktopAppsKey = "desktopApps";

        private const string PinnedAppsKey = "pinnedApps";

        private const string ScreenOrientationKey = "orientation";

        private const string SettingsKey = "settings";

        private readonly ISharedPreferences sharedPreferences;

        public Android.Content.Res.Orientation ScreenOrientationDuringStarting { get; private set; }

        private MainActivity MainActivity { get; set; }

        public LocalStorageService(MainActivity activity)
        {
            this.MainActivity = activity;
            // Private mode keeps the preferences file readable only by this app.
            this.sharedPreferences = this.MainActivity.GetPreferences(FileCreationMode.Private);
            this.ScreenOrientationDuringStarting = this.GetLastDeviceOrientationFromStorage();
        }

        private void SetBoolAsTrue(string key)
        {
            // Stored as "True"; bool.TryParse in GetBool accepts it case-insensitively.
            this.PutString(key, true.ToString());
        }

        private void PutString(string key, string value)
        {
            var editor = this.sharedPreferences.Edit();
            editor.Remove(key);
            editor.Apply();

            editor.PutString(key, value);
            editor.Commit();
        }

        private void PutStringSet(string key, ICollection<string> value)
        {
            var editor = this.sharedPreferences.Edit();
            editor.Remove(key);
            editor.Apply();

            editor.PutStringSet(key, value);
            editor.Commit();
        }

        /// <summary>
        /// A missing key reads as an empty string, which fails to parse, so absent or unparsable
        /// values give false.
        /// </summary>
        private bool GetBool(string key)
        {
            if (bool.TryParse(this.GetString(key), out var result))
            {
                return result;
            }
            return false;
        }

        private string GetString(string key)
        {
            return this.sharedPreferences.GetString(key, string.Empty);
        }

        private ICollection<string> GetStringSet(string key)
        {
            // Null when the key was never written, which the load methods treat as "no entries".
            return sharedPreferences.GetStringSet(key, null);
        }

        internal void SavePinnedAppsToStorage(List<App> apps)
        {
            var appsForStorage = new List<string>();
            foreach (var app in apps)
            {
                appsForStorage.Add(JsonConvert.SerializeObject(app));
            }

            // Preferences store a set, so entries with identical JSON collapse into one and the
            // saved order is not guaranteed on load.
            this.PutStringSet(PinnedAppsKey, appsForStorage);
        }

        internal List<App> LoadPinnedAppsFromStorage()
        {
            // Returns null until desktop apps have been saved once, even if pinned apps were
            // written earlier; callers can thus tell "never saved" (null) from "saved but empty"
            // (empty list).
            if (!this.GetBool(SavedToLocalStorageKey))
            {
                return null;
            }

            var loadedAppsAsJsonStrings = this.GetStringSet(PinnedAppsKey);
            var toReturn = new List<App>();
            if (loadedAppsAsJsonStrings != null)
            {
                foreach (var app in loadedAppsAsJsonStrings)
                {
                    var convertedApp = JsonConvert.DeserializeObject<App>(app);
                    toReturn.Add(convertedApp);
                }
            }
            return toReturn;
        }

        public void SaveDesktopAppsToStorage(List<DesktopApp> desktopApps)
        {
            // Marks storage as populated before writing, so later loads of both app lists no
            // longer return null.
            this.SetBoolAsTrue(SavedToLocalStorageKey);

            var appsForStorage = new List<string>();
            foreach (var app in desktopApps)
            {
                appsForStorage.Add(JsonConvert.SerializeObject(app));
            }

            this.PutStringSet(DesktopAppsKey, appsForStorage);
        }

        public List<DesktopApp> LoadDesktopAppsFromStorage()
        {
            if(!this.GetBool(SavedToLocalStorageKey))
            {
                return null;
            }

            var loadedAppsAsJsonStrings = this.GetStringSet(DesktopAppsKey);
            var toReturn = new List<DesktopApp>();
            if(loadedAppsAsJsonStrings != null)
            {
                foreach (var app in loadedAppsAsJsonStrings)
                {
                    var convertedApp = JsonConvert.DeserializeObject<DesktopApp>(app);
                    // Entries saved without span values deserialize with 0, so they are normalized
                    // to a 1x1 cell footprint.
                    if(convertedApp.SpanX == 0)
                    {
                        convertedApp.SpanX = 1;
                    }
                    if (convertedApp.SpanY == 0)
                    {
                        convertedApp.SpanY = 1;
                    }
                    toReturn.Add(convertedApp);
                }
            }
            return toReturn;
        }

        public void SaveDeviceOrientationToStorage(Orientation orientation)
        {
            // Saved as the enum member name, for example "Landscape", which Enum.TryParse reads
            // back.
            PutString(ScreenOrientationKey, orientation.ToString());
        }

        private Android.Content.Res.Orientation GetLastDeviceOrientationFromStorage()
        {
            var fromStorage = this.GetString(ScreenOrientationKey);
            if(!string.IsNullOrEmpty(fromStorage) && Enum.TryParse<Orientation>(fromStorage, out var parsed))
            {
                return parsed;
            }

            // No saved value, or one that is not a member name, yields Undefined.
            return Orientation.Undefined;
        }

        public void SaveSettings(LauncherSettings settings)
        {
            var converted = JsonConvert.SerializeObject(settings);
            this.PutString(SettingsKey, converted);
        }

        public LauncherSettings LoadLauncherSettings()
        {
            var loadSettings = this.GetString(SettingsKey);

            LauncherSettings launcherSettings;
            try
            {
                launcherSettings = JsonConvert.DeserializeObject<LauncherSettings>(loadSettings);

                // An empty or "null" JSON string can deserialize to null instead of throwing, so
                // both paths fall back to the defaults.
                if(launcherSettings == null)
                {
                    launcherSettings = LauncherSettings.DefaultSettings;
                }
            }
            catch (JsonReaderException)
            {
                // json is malformed or empty
                launcherSettings = LauncherSettings.DefaultSettings;
            }

            // Grid counts outside the resource range are reset to one above the minimum; if the
            // minimum were 3, a stored count of 20 would become 4.
            var minValues = MainActivity.Resources.GetInteger(Resource.Integer.tile_grid_min);
            var maxValues = MainActivity.Resources.GetInteger(Resource.Integer.tile_grid_max);
            if(launcherSettings.CellsCountX < minValues || launcherSettings.CellsCountX > maxValues)
            {
                launcherSettings.CellsCountX = minValues + 1;
            }
            if (launcherSettings.CellsCountY < minValues || launcherSettings.CellsCountY > maxValues)
            {
                launcherSettings.CellsCountY = minValues + 1;
            }

            // Out-of-range app sizes fall back to the device's minimum app size rather than to a
            // clamped value.
            if(launcherSettings.DesktopAppSize < MainActivity.DeviceConstants.AppMinSize ||
                launcherSettings.DesktopAppSize > MainActivity.DeviceConstants.AppMaxSize)
            {
                launcherSettings.DesktopAppSize = MainActivity.DeviceConstants.AppMinSize;
            }

            return launcherSettings;
        }
    }
}
