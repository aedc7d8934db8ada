/*
 * A launcher settings screen, built as a vertical LinearLayout inflated from a layout resource.
 * Construction only inflates and styles the view, and Initialize must then be called with the
 * shell. Initialize needs the Context to be a MainActivity. It reads that activity's
 * LauncherSettings, loads the current values into every control and only then attaches the change
 * handlers. Most handlers write straight back to the shared settings object and refresh a label or
 * preview. A picked wallpaper image comes back through MainActivity's ActivityResultCalled event
 * and is matched by the PickImageId request code.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;
using Com.TalmeRex.Launcher.Windows10.Views.Data.App;
using Com.TalmeRex.Launcher.Windows10.Views.Data.Settings;

using static Com.TalmeRex.Launcher.Windows10.Views.Data.Settings.ThemeColorData;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    public class PersonalizeView : LinearLayout, IWindow
    {
        private static readonly string TAG = "PersonalizeView";

        /// <summary>
        /// Request code for the gallery picker. MainActivity_ActivityResultCalled acts only on
        /// results with this code, so results for the system-settings request (code 0) are ignored
        /// here.
        /// </summary>
        private static readonly int PickImageId = 1000;

        /// <summary>
        /// Null until Initialize runs, and set there by casting Context, so a view hosted outside
        /// MainActivity fails at that cast.
        /// </summary>
        public MainActivity MainActivity { get; private set; }

        public WindowsViewLayout Shell { get; private set; }

        public WindowMode WindowMode => WindowMode.Singleton;

        /// <summary>
        /// Taken from MainActivity.LauncherSettings in Initialize, and every switch, bar and color
        /// handler writes through it.
        /// </summary>
        LauncherSettings settings;

        Switch desktopTitleSwitch;

        RadioButton radioColor;
        RadioButton radioWallpaper;

        TextView transarencyScoreView;
        TextView gridXCellCountView;
        TextView gridYCellCountView;

        SeekBar gridXCellCountBar;
        SeekBar gridYCellCountBar;
        SeekBar transparencyBar;

        ThemeColorControl selectedThemeColorView;
        ThemeColorControl selectedDesktopColorView;

        Button selectWallpaperButton;

        View desktopColorsScrollView;

        /// <summary>
        /// Read from integer resources in Initialize. The grid bars run from 0 to maxCells -
        /// minCells and their progress is offset by minCells. For example, min 3 and max 8 give a
        /// 0..5 bar where progress 2 means 4 cells.
        /// </summary>
        int minCells;
        int maxCells;

        Switch lockPinningAppsSwitch;

        Button configureWallpaperButton;

        Switch borderAroundAppLabelsSwitch;

        AppControl appSample;

        Button increaseAppSizeButton;
        Button decreaseAppSizeButton;

        Switch appsUpdateViewEnabledSwitch;

        public PersonalizeView(Context context) : base(context)
        {
            DrawViews(context);
        }

        public PersonalizeView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }

        public PersonalizeView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        /// <summary>
        /// Shared by all three constructors. It inflates the layout into this view and sets
        /// fill-parent size, vertical orientation and a white background. Child views exist after
        /// this, but none are wired until Initialize.
        /// </summary>
        private void DrawViews(Context context)
        {
            ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.personailze_view_layout, this);

            this.LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            this.Orientation = Android.Widget.Orientation.Vertical;
            this.SetBackgroundResource(Android.Resource.Color.White);
        }

        /// <summary>
        /// Expects to be called once after construction. Views must be found before the helpers
        /// that write to them, and desktop colors must be populated before OnRadioButtonClicked
        /// reads the selection. Initial Progress and Checked values are set before the handlers are
        /// subscribed, so loading the screen does not write the same values back into settings.
        /// </summary>
        public void Initialize(WindowsViewLayout shell)
        {
            minCells = Context.Resources.GetInteger(Resource.Integer.gridview_minimum_cell_count);
            maxCells = Context.Resources.GetInteger(Resource.Integer.gridview_maximum_cell_count);

            Shell = shell;
            MainActivity = (MainActivity)Context;

            // The five section panels are cast to GradientDrawable, so each must have a
            // gradient/shape background, and all are tinted with this one color.
            int buttonColor = ContextCompat.GetColor(MainActivity, Resource.Color.task_switcher_item_background);
                
            foreach (int id in new int[]
            {
                Resource.Id.generalSettings,
                Resource.Id.desktopSettings,
                Resource.Id.borderAroundAppsOptions,
                Resource.Id.personaliseOptions,
                Resource.Id.desktopBackgroundTypeSettings
            })
            {
                
                ((GradientDrawable)FindViewById<LinearLayout>(id).Background).SetColor(buttonColor);
            }

            settings = MainActivity.LauncherSettings;

            // The stored ThemeColor value is used as a list index: the control whose index equals
            // it starts selected.
            PopulateColors(
                Resource.Id.personalizeThemeColors,
                ThemeColors,
                settings.ThemeColor,
                ThemeColorView_Click,
                out selectedThemeColorView);

            PopulateColors(
                Resource.Id.personalizeDesktopColors,
                DesktopColors,
                settings.DesktopColor,
                DesktopColorView_Click,
                out selectedDesktopColorView);

            transarencyScoreView = FindViewById<TextView>(Resource.Id.transparencyScoreView);
            transparencyBar = FindViewById<SeekBar>(Resource.Id.transparencyBar);
            // The transparency percentage is kept in steps of 10 and the bar holds tenths. 70%
            // shows progress 7, and integer division drops any remainder, so 75 would also show 7.
            SetTransarency(settings.TransparencyPercentage);
            transparencyBar.Progress = settings.TransparencyPercentage / 10;
            transparencyBar.ProgressChanged += TransparencyBar_ProgressChanged;

            desktopColorsScrollView = FindViewById<HorizontalScrollView>(Resource.Id.desktopColorsScrollView);

            gridXCellCountView = FindViewById<TextView>(Resource.Id.gridXCellCountView);
            gridYCellCountView = FindViewById<TextView>(Resource.Id.gridYCellCountView);
            
            gridXCellCountBar = FindViewById<SeekBar>(Resource.Id.gridXCellCountBar);
            gridYCellCountBar = FindViewById<SeekBar>(Resource.Id.gridYCellCountBar);

            SetGridXCellCount(settings.CellsCountX);
            // Bar range and start position are relative to minCells. The label is filled first
            // with the absolute count.
            gridXCellCountBar.Max = maxCells - minCells;
            gridXCellCountBar.Progress = settings.CellsCountX - minCells;
            gridXCellCountBar.ProgressChanged += GridXCellCountBar_ProgressChanged;

            SetGridYCellCount(settings.CellsCountY);
            gridYCellCountBar.Max = maxCells - minCells;
            gridYCellCountBar.Progress = settings.CellsCountY - minCells;
            gridYCellCountBar.ProgressChanged += GridYCellCountBar_ProgressChanged;

            selectWallpaperButton = FindViewById<Button>(Resource.Id.selectWallpaperButton);
            selectWallpaperButton.Click += SelectWallpaperButton_Click;

            configureWallpaperButton = FindViewById<Button>(Resource.Id.configureWallpaperButton);
            configureWallpaperButton.Click += ConfigureWallpaperButton_Click;

            desktopTitleSwitch = FindViewById<Switch>(Resource.Id.showDesktopTitleSwitch);
            // The switch shows the inverse of HideDesktopTitleBar, and its handler negates again
            // when saving.
            desktopTitleSwitch.Checked = !settings.HideDesktopTitleBar;
            desktopTitleSwitch.CheckedChange += DesktopTitleSwitch_CheckedChange;

            lockPinningAppsSwitch = FindViewById<Switch>(Resource.Id.lockPinningAppsSwitch);
            lockPinningAppsSwitch.Checked = settings.LockPinningApps;
            lockPinningAppsSwitch.CheckedChange += LockPinningAppsSwitch_CheckedChange;

            
            appsUpdateViewEnabledSwitch = FindViewById<Switch>(Resource.Id.appsViewEnableSwitch);
            // Also inverted: switch on means AppsUpdateViewDisabled is false.
            appsUpdateViewEnabledSwitch.Checked = !settings.AppsUpdateViewDisabled;
            appsUpdateViewEnabledSwitch.CheckedChange += AppsUpdateViewEnabledSwitch_CheckedChange;

            borderAroundAppLabelsSwitch = FindViewById<Switch>(Resource.Id.borderAroundAppLabelsSwitch);
            // This switch is backed by the DarkAppLabels setting.
            borderAroundAppLabelsSwitch.Checked = settings.DarkAppLabels;
            borderAroundAppLabelsSwitch.CheckedChange += BorderAroundAppLabelsSwitch_CheckedChange;

            InitializeAppSizeSettings();

            radioColor = FindViewById<RadioButton>(Resource.Id.radioColor);
            radioWallpaper = FindViewById<RadioButton>(Resource.Id.radioWallpaper);

            // Any background type other than Wallpaper checks the color option.
            if (settings.DesktopBackgroundType == DesktopBackgroundType.Wallpaper)
            {
                radioWallpaper.Checked = true;
            }
            else
            {
                radioColor.Checked = true;
            }

            // Called with null arguments only to sync panel visibility with the radio state. A
            // null e stops the handler from writing settings, so opening the screen does not
            // re-save the background.
            OnRadioButtonClicked(null, null);

            radioColor.Click += OnRadioButtonClicked;
            radioWallpaper.Click += OnRadioButtonClicked;

            // Every activity result is delivered to this view's handler, which filters by request
            // code and result.
            MainActivity.ActivityResultCalled += MainActivity_ActivityResultCalled;
        }

        private void AppsUpdateViewEnabledSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            settings.UpdateAppsUpdateViewDisabledSetting(!appsUpdateViewEnabledSwitch.Checked);
        }

        /// <summary>
        /// Builds a preview AppControl with a placeholder icon, sized to the stored DesktopAppSize
        /// and added to its container. The plus and minus buttons then resize both the preview and
        /// the setting by DeviceConstants.AppSizeIncrement.
        /// </summary>
        private void InitializeAppSizeSettings()
        {
            var appSampleContainer = FindViewById<LinearLayout>(Resource.Id.appSampleContainer);
            Data.App.App sampleApp = new Data.App.App
            {
                Icon = MainActivity.GetDrawable(Resource.Drawable.ic_face_24px)
            };

            appSample = new AppControl(MainActivity);
            appSample.Initialze(sampleApp, AppType.DesktopApp);
            appSampleContainer.AddView(appSample);
            appSample.SetAppSize(MainActivity.LauncherSettings.DesktopAppSize);

            increaseAppSizeButton = FindViewById<Button>(Resource.Id.increaseAppSizeButton);
            decreaseAppSizeButton = FindViewById<Button>(Resource.Id.decreaseAppSizeButton);

            UpdateAppSizeButtonsVisibility();

            increaseAppSizeButton.Click += IncreaseAppSizeButton_Click;
            decreaseAppSizeButton.Click += DecreaseAppSizeButton_Click;
        }

        /// <summary>
        /// Limits are enforced by hiding buttons rather than by clamping. For example, with min 40,
        /// max 80 and size 40, the decrease button is gone and the increase button is visible.
        /// </summary>
        private void UpdateAppSizeButtonsVisibility()
        {
            int appSize = MainActivity.LauncherSettings.DesktopAppSize;

            decreaseAppSizeButton.Visibility = appSize <= MainActivity.DeviceConstants.AppMinSize 
                ? ViewStates.Gone 
                : ViewStates.Visible;

            increaseAppSizeButton.Visibility = appSize >= MainActivity.DeviceConstants.AppMaxSize 
                ? ViewStates.Gone 
                : ViewStates.Visible;
        }

        /// <summary>
        /// SetDesktopAppSize must run before UpdateAppSizeButtonsVisibility, because the latter
        /// reads the stored size. In the other order the buttons would reflect the previous size.
        /// </summary>
        private void DecreaseAppSizeButton_Click(object sender, EventArgs e)
        {
            int newSize = MainActivity.LauncherSettings.DesktopAppSize - MainActivity.DeviceConstants.AppSizeIncrement;

            appSample.SetAppSize(newSize);
            MainActivity.LauncherSettings.SetDesktopAppSize(newSize);

            UpdateAppSizeButtonsVisibility();
        }

        private void IncreaseAppSizeButton_Click(object sender, EventArgs e)
        {
            int newSize = MainActivity.LauncherSettings.DesktopAppSize + MainActivity.DeviceConstants.AppSizeIncrement;

            appSample.SetAppSize(newSize);
            MainActivity.LauncherSettings.SetDesktopAppSize(newSize);

            UpdateAppSizeButtonsVisibility();
        }

        private void BorderAroundAppLabelsSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            settings.UpdateDarkAppLabelsSetting(borderAroundAppLabelsSwitch.Checked);
        }

        private void ConfigureWallpaperButton_Click(object sender, EventArgs e)
        {
            // Opens the system Settings screen with request code 0, and no result for that code is
            // handled here.
            MainActivity.StartActivityForResult(new Intent(Android.Provider.Settings.ActionSettings), 0);
        }

        private void LockPinningAppsSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            settings.UpdateLockPinningAppsSetting(lockPinningAppsSwitch.Checked);
        }

        private void GridXCellCountBar_ProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            // Progress 0 maps to minCells, the inverse of the offset applied in Initialize.
            int cellCount = e.Progress + minCells;

            settings.SetGridCellsCountX(cellCount);
            SetGridXCellCount(cellCount);
        }

        private void GridYCellCountBar_ProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            int cellCount = e.Progress + minCells;

            settings.SetGridCellsCountY(cellCount);
            SetGridYCellCount(cellCount);
        }

        private void DesktopTitleSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            settings.UpdateHideDesktopTitleBarSetting(!desktopTitleSwitch.Checked);
        }

        /// <summary>
        /// Acts only on a successful result for PickImageId that carries data. The chosen content
        /// URI is opened and its stream handed to WallpaperManager.SetStream. The using block
        /// disposes the stream even if SetStream throws. Exceptions from opening or setting are not
        /// caught here.
        /// </summary>
        private void MainActivity_ActivityResultCalled(object sender, ActivityResultEventArgs e)
        {
            if (e.RequestCode == PickImageId && e.ResultCode == Result.Ok)
            {
                if (e.Data != null)
                {
                    Android.Net.Uri uri = e.Data.Data;

                    using (Stream stream = MainActivity.ContentResolver.OpenInputStream(uri))
                    {
                        WallpaperManager.GetInstance(MainActivity).SetStream(stream);
                    }
                }
            }
        }

        private void SelectWallpaperButton_Click(object sender, EventArgs e)
        {
            // A pick intent filtered to any image MIME type, wrapped in a chooser titled with a
            // localized string.
            var galleryIntent = new Intent(Intent.ActionPick);

            galleryIntent.SetType("image/*");
            MainActivity.StartActivityForResult(Intent.CreateChooser(galleryIntent, Context.GetString(Resource.String.launcher_personalize_SelectPhotoText)), PickImageId);
        }

        /// <summary>
        /// Creates one ThemeColorControl per color string, initialized with its index and color,
        /// adds it to the container and attaches the given handler. The out value stays null when
        /// selectedColorPosition matches no index, such as a negative value, one past the end, or
        /// an empty list.
        /// </summary>
        void PopulateColors(int containerId, List<string> colorList, int selectedColorPosition, Action<object, EventArgs> action, out ThemeColorControl selectedColorView)
        {
            selectedColorView = null;

            var container = FindViewById<LinearLayout>(containerId);

            for (int size = colorList.Count, i = 0; i < size; i++)
            {
                ThemeColorControl themeColorView = new ThemeColorControl(MainActivity);

                themeColorView.Initialize(i, colorList[i]);
                container.AddView(themeColorView);

                // Wraps the Action in an EventHandler delegate so it can be attached to Click,
                // which needs that delegate type.
                themeColorView.Click += new EventHandler(action);
                
                if(selectedColorPosition == i)
                {
                    themeColorView.Selected = true;
                    selectedColorView = themeColorView;
                }
            }
        }

        /// <summary>
        /// Shows the color strip when the color radio is checked and the wallpaper container when
        /// the wallpaper radio is checked. If neither is checked, nothing changes. Settings are
        /// written only for real clicks (non-null e).
        /// </summary>
        void OnRadioButtonClicked(object sender, EventArgs e)
        {
            var chooseWallpaperContainer = FindViewById<LinearLayout>(Resource.Id.chooseWallpaperContainer);

            if (radioColor.Checked)
            {
                desktopColorsScrollView.Visibility = ViewStates.Visible;
                chooseWallpaperContainer.Visibility = ViewStates.Gone;

                if (e != null)
                {
                    // Saves the currently highlighted desktop color. If PopulateColors found no
                    // selection, it falls back to the stored DesktopColor.
                    settings.SetBackgroundColor(selectedDesktopColorView?.ThemeColor.Id ?? settings.DesktopColor);
                }
            }
            else if (radioWallpaper.Checked)
            {
                desktopColorsScrollView.Visibility = ViewStates.Gone;
                chooseWallpaperContainer.Visibility = ViewStates.Visible;

                if (e != null)
                {
                    settings.SetBackgroundAsWallpaper();
                }
            }
        }

        /// <summary>
        /// Keeps a single selection: it unhighlights the previous control, highlights the sender
        /// and stores its ThemeColor.Id. The sender must be a ThemeColorControl, or the cast
        /// throws.
        /// </summary>
        private void ThemeColorView_Click(object sender, EventArgs e)
        {
            var newSelectedThemeColor = (ThemeColorControl)sender;

            if(selectedThemeColorView != null)
            {
                selectedThemeColorView.Selected = false;
            }

            selectedThemeColorView = newSelectedThemeColor;
            selectedThemeColorView.Selected = true;

            settings.SetThemeColors(newSelectedThemeColor.ThemeColor.Id);
        }

        /// <summary>
        /// Same single-selection logic for desktop colors. It also applies the color as the
        /// background, and the strip is visible only in color mode.
        /// </summary>
        private void DesktopColorView_Click(object sender, EventArgs e)
        {
            var newSelectedDesktopColor = (ThemeColorControl)sender;

            if (selectedDesktopColorView != null)
            {
                selectedDesktopColorView.Selected = false;
            }

            selectedDesktopColorView = newSelectedDesktopColor;
            selectedDesktopColorView.Selected = true;

            settings.SetBackgroundColor(newSelectedDesktopColor.ThemeColor.Id);
        }

        /// <summary>
        /// Converts progress back to a percentage (progress 4 gives 40). The label then reads the
        /// value back from settings, so it shows whatever SetTransparency actually stored.
        /// </summary>
        private void TransparencyBar_ProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            Log.Debug(TAG, $"TransparencyBar_ProgressChanged: progress number = {e.Progress}");

            settings.SetTransparency((e.Progress) * 10);
            SetTransarency(settings.TransparencyPercentage);
        }

        /// <summary>
        /// Fills the localized subtitle format with the percentage. It is used both at load time
        /// and after each bar change.
        /// </summary>
        void SetTransarency(int transparencyPercentage)
        {
            transarencyScoreView.Text = String.Format(
                Context.GetString(Resource.String.format_launcherpersonalize_transparency_subtitle),
                transparencyPercentage);
        }

        /// <summary>
        /// Writes the absolute column count into its localized label. Callers pass the value
        /// already offset by minCells.
        /// </summary>
        void SetGridXCellCount(int cellCount)
        {
            gridXCellCountView.Text = String.Format(
                Context.GetString(Resource.String.format_launcherpersonalizeCellsXCountText),
                cellCount);
        }
        /// <summary>
        /// Row counterpart of SetGridXCellCount, with its own format string and label.
        /// </summary>
        void SetGridYCellCount(int cellCount)
        {
            gridYCellCountView.Text = String.Format(
                Context.GetString(Resource.String.format_launcherpersonalizeCellsYCountText),
                cellCount);
        }
    }
}
