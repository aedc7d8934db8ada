/*
 * Holds the launcher's settings. GetInstance hands out the shared object for a
 * LocalStorageService, loading it from that storage only the first time and binding it to the
 * storage. Each Set or Update method assigns its property or properties and then calls
 * SaveAndRaiseAsync, which writes the whole object back before calling the matching event.
 * Assigning a property directly neither saves nor raises anything. An object made with new or
 * DefaultSettings has no storage, so its setters save nothing but still raise their events.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Com.TalmeRex.Launcher.Windows10.Services;
using Com.TalmeRex.Launcher.Windows10.Utility;

namespace Com.TalmeRex.Launcher.Windows10.Views.Data.Settings
{
    /// <summary>
    /// The launcher's settings, stored as JSON by LocalStorageService. Each setter saves the
    /// settings and then raises its event, awaiting every handler in turn.
    /// </summary>
    public class LauncherSettings
    {
        /// <summary>
        /// Handlers return a Task so SaveAndRaiseAsync can await each one before the next starts; a
        /// plain EventHandler could not be awaited.
        /// </summary>
        public delegate Task AsyncEventHandler(object sender, EventArgs e);

        /// <summary>
        /// One instance per storage, so every view sees the same settings object.
        /// </summary>
        private static readonly ConditionalWeakTable<LocalStorageService, LauncherSettings> Instances =
            new ConditionalWeakTable<LocalStorageService, LauncherSettings>();

        /// <summary>
        /// Set only by GetInstance; while it is null, SaveAndRaiseAsync skips the save.
        /// </summary>
        private LocalStorageService localStorageService;

        public event AsyncEventHandler DesktopBackgroundChanged;
        public event AsyncEventHandler HideDesktopTitleBarSettingChanged;
        /// <summary>
        /// Shared by SetGridCellsCountX and SetGridCellsCountY, so a handler cannot tell which axis
        /// changed and should read both counts.
        /// </summary>
        public event AsyncEventHandler CellsCountChanged;
        public event AsyncEventHandler DesktopAppSizeChanged;
        public event AsyncEventHandler DarkAppLabelsSettingChanged;
        public event AsyncEventHandler TransparencyChanged;
        public event AsyncEventHandler ThemeColorChanged;

        public int CellsCountX { get; set; }

        public int CellsCountY { get; set; }

        /// <summary>
        /// In px; LoadLauncherSettings puts a value outside the device's limits back to
        /// DeviceConstants.AppMinSize (the default 0 included).
        /// </summary>
        public int DesktopAppSize { get; set; }

        public bool DarkAppLabels { get; set; }

        public bool HideDesktopTitleBar { get; set; }

        public bool LockPinningApps { get; set; }

        public bool AppsUpdateViewDisabled { get; set; }

        public DesktopBackgroundType DesktopBackgroundType { get; set; }

        /// <summary>
        /// Index into ThemeColorData.DesktopColors.
        /// </summary>
        public int DesktopColor { get; set; }

        /// <summary>
        /// Index into ThemeColorData.ThemeColors.
        /// </summary>
        public int ThemeColor { get; set; }

        public int TransparencyPercentage { get; set; }

        /// <summary>
        /// A new object on every read, so changing the result never alters the defaults; it has no
        /// storage of its own.
        /// </summary>
        public static LauncherSettings DefaultSettings => new LauncherSettings
        {
            CellsCountX = 4,
            CellsCountY = 5,
            DesktopAppSize = 0,
            DarkAppLabels = false,
            HideDesktopTitleBar = false,
            LockPinningApps = false,
            AppsUpdateViewDisabled = false,
            DesktopBackgroundType = DesktopBackgroundType.Color,
            DesktopColor = 0,
            ThemeColor = 0,
            TransparencyPercentage = 20
        };

        public static LauncherSettings GetInstance(LocalStorageService localStorageService)
        {
            // GetValue runs the factory only when this storage has no entry yet, so later calls
            // return the same object with any unsaved changes. The entry lasts as long as the
            // storage object does.
            return Instances.GetValue(localStorageService, storage =>
            {
                var settings = storage.LoadLauncherSettings();
                // This binding is what lets the setters save; settings loaded any other way stay
                // unbound.
                settings.localStorageService = storage;
                return settings;
            });
        }

        public Task SetGridCellsCountX(int cellsCountX)
        {
            this.CellsCountX = cellsCountX;
            return this.SaveAndRaiseAsync(this.CellsCountChanged);
        }

        public Task SetGridCellsCountY(int cellsCountY)
        {
            this.CellsCountY = cellsCountY;
            return this.SaveAndRaiseAsync(this.CellsCountChanged);
        }

        public Task SetDesktopAppSize(int desktopAppSize)
        {
            this.DesktopAppSize = desktopAppSize;
            return this.SaveAndRaiseAsync(this.DesktopAppSizeChanged);
        }

        public Task UpdateHideDesktopTitleBarSetting(bool hide)
        {
            this.HideDesktopTitleBar = hide;
            return this.SaveAndRaiseAsync(this.HideDesktopTitleBarSettingChanged);
        }

        public Task UpdateDarkAppLabelsSetting(bool darkAppLabels)
        {
            this.DarkAppLabels = darkAppLabels;
            return this.SaveAndRaiseAsync(this.DarkAppLabelsSettingChanged);
        }

        /// <summary>
        /// No event: the tile menus read the setting each time they open.
        /// </summary>
        public Task UpdateLockPinningAppsSetting(bool lockPinningApps)
        {
            this.LockPinningApps = lockPinningApps;
            return this.SaveAndRaiseAsync(null);
        }

        /// <summary>
        /// No event: AppService reads the setting on each install.
        /// </summary>
        public Task UpdateAppsUpdateViewDisabledSetting(bool disabled)
        {
            this.AppsUpdateViewDisabled = disabled;
            return this.SaveAndRaiseAsync(null);
        }

        public Task SetBackgroundColor(int desktopColor)
        {
            // Not range-checked here; GetDesktopColor turns an index outside the list into the
            // first colour.
            this.DesktopColor = desktopColor;
            // Picking a colour always switches the background back to Color.
            this.DesktopBackgroundType = DesktopBackgroundType.Color;
            return this.SaveAndRaiseAsync(this.DesktopBackgroundChanged);
        }

        public Task SetBackgroundAsWallpaper()
        {
            // DesktopColor is left as it was, so the last colour is still stored when the type
            // returns to Color.
            this.DesktopBackgroundType = DesktopBackgroundType.Wallpaper;
            return this.SaveAndRaiseAsync(this.DesktopBackgroundChanged);
        }

        public Task SetThemeColors(int themeColor)
        {
            this.ThemeColor = themeColor;
            return this.SaveAndRaiseAsync(this.ThemeColorChanged);
        }

        public Task SetTransparency(int transparencyPercentage)
        {
            // Not clamped here; GetTranslucentColor clamps the value to 0..100 when it is used, so
            // 150 acts as 100.
            this.TransparencyPercentage = transparencyPercentage;
            return this.SaveAndRaiseAsync(this.TransparencyChanged);
        }

        private async Task SaveAndRaiseAsync(AsyncEventHandler handler)
        {
            // Saving comes before any handler runs, so a handler that reads storage sees the new
            // value, and the save also happens when nobody subscribes.
            this.localStorageService?.SaveSettings(this);

            // Null both for the Update methods that raise no event and for an event that has no
            // subscribers.
            if (handler == null)
            {
                return;
            }

            // Subscribers are called in the order they subscribed. Because each one is awaited, a
            // slow handler delays the later ones, and an exception stops the rest and faults the
            // returned Task.
            foreach (AsyncEventHandler single in handler.GetInvocationList())
            {
                await single(this, EventArgs.Empty);
            }
        }
    }
}
