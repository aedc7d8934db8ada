/*
 * Hosts the launcher home screen as a ViewPager of desktop pages, each holding app and widget
 * tiles placed on a CellsCountX by CellsCountY grid. Setup runs lazily on the first DispatchDraw,
 * which wires app-service and settings events and inflates one tile per stored desktop app. Tiles
 * are tracked in packageNameToAppViewDictionary, which every placement check scans. Pages live in
 * viewPages; GetOrCreatePage creates them on demand and the nested pager adapter reads them.
 * Placement helpers find free cells, move tiles between pages and persist locations through the
 * app service, while settings changes re-apply size, label colour, background and orientation to
 * all tiles.
 */
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;
using Com.TalmeRex.Launcher.Windows10.Views.Data.App;
using Com.TalmeRex.Launcher.Windows10.Views.Data.Settings;
using JoanZapata.XamarinIconify.Widget;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    /// <summary>
    /// The view listens to its own pager, so scrolling hides grid marks and selecting a page
    /// updates ActiveDesktopId.
    /// </summary>
    public class DesktopView : RelativeLayout, ViewPager.IOnPageChangeListener
    {
        private AppService appService;
        private PagerTabStrip pagerTabStrip;
        private MainActivity mainActivity;

        /// <summary>
        /// Maps each package name to its tile and is the only record of what is on the desktop;
        /// every free-cell check, badge update and removal goes through it.
        /// </summary>
        private Dictionary<string, DesktopAppControl> packageNameToAppViewDictionary;

        /// <summary>
        /// Static, so it is shared by all instances; it starts at 1, is raised to the highest
        /// stored DesktopId plus one, and can grow further through
        /// ValidateMoveAndIncrementDesktopCount.
        /// </summary>
        private static int totalDesktopCount;

        /// <summary>
        /// Last non-zero width seen in OnDraw; a different width triggers a re-layout of all tiles.
        /// </summary>
        private int lastWidth;

        /// <summary>
        /// Time of the most recent OnPageScrolled callback, read by IsInScrollMode.
        /// </summary>
        private System.DateTime pageScrollTime;

        /// <summary>
        /// Index of the page selected in the pager; it is reset to 0 on setup, and apps added
        /// through the app service are placed on this page.
        /// </summary>
        public static int ActiveDesktopId { get; private set; }

        private LauncherViewPager viewPager;

        private DesktopPagerAdapter pagerAdapter;
        /// <summary>
        /// Pages indexed by desktop id, so entry i is the page for DesktopId i; the adapter's Count
        /// is this list's length.
        /// </summary>
        private List<DesktopPageLayout> viewPages;

        #region constructor
        /// <summary>
        /// Every constructor only inflates the layout; the wiring to MainActivity waits until the
        /// first DispatchDraw.
        /// </summary>
        public DesktopView(Context context) : base(context)
        {
            DrawViews(context);
        }

        public DesktopView(Context context, IAttributeSet attrs) :
                base(context, attrs)
        {
            DrawViews(context);
        }

        public DesktopView(Context context, IAttributeSet attrs, int defStyleAttr) :
                base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }
        #endregion

        /// <summary>
        /// Casts Context to MainActivity, so the view must live in that activity. The adapter and
        /// dictionary are created before stored apps are inflated because InflateNewDesktopApp and
        /// GetOrCreatePage use both.
        /// </summary>
        private async Task InitializeAsync()
        {
            ActiveDesktopId = 0;

            mainActivity = (MainActivity)this.Context;
            appService = mainActivity.AppService;
            pagerTabStrip = FindViewById<PagerTabStrip>(Resource.Id.pagerTabStrip);

            viewPager = (LauncherViewPager)this.FindViewById(Resource.Id.viewPager);
            viewPager.AddOnPageChangeListener(this);

            pagerAdapter = new DesktopPagerAdapter(mainActivity, this);
            viewPager.Adapter = pagerAdapter;

            packageNameToAppViewDictionary = new Dictionary<string, DesktopAppControl>();

            appService.DesktopAppAdded += OnDesktopAppAdded;
            appService.DesktopAppRemoved += OnDesktopAppRemoved;
            appService.BadgeInfoUpdated += OnBadgeInfoUpdated;
            appService.RequestToHighlightDesktopApp += AppService_RequestToHighlightDesktopApp;

            // DesktopView.totalDesktopCount is synched with persistent desktopId too
            totalDesktopCount = 1;

            // totalDesktopCount ends as the highest stored DesktopId plus one; for example, apps
            // on desktops 0 and 2 give 3.
            foreach (DesktopApp desktopApp in appService.GetDesktopApps())
            {
                InflateNewDesktopApp(desktopApp, false);
                if ((desktopApp.DesktopId + 1) > totalDesktopCount)
                {
                    totalDesktopCount = desktopApp.DesktopId + 1;
                }
            }

            // The current settings are applied once before subscribing, so the initial state
            // matches them without waiting for a change event.
            await this.OnDesktopBackgroundChangedAsync();
            this.mainActivity.LauncherSettings.DesktopBackgroundChanged += this.OnDesktopBackgroundChangedAsync;
            await this.OnHideDesktopTitleBarSettingChangedAsync(null, null);
            this.mainActivity.LauncherSettings.HideDesktopTitleBarSettingChanged += this.OnHideDesktopTitleBarSettingChangedAsync;
            this.mainActivity.LauncherSettings.CellsCountChanged += this.LauncherSettings_CellsCountChanged;
            this.mainActivity.DoubleClickOnHomeButton += this.MainActivity_DoubleClickOnHomeButton;
            this.mainActivity.LauncherSettings.DesktopAppSizeChanged += LauncherSettings_DesktopAppSizeChanged;
            this.mainActivity.LauncherSettings.DarkAppLabelsSettingChanged += LauncherSettings_DarkAppLabelsSettingChanged;
        }

        private void AppService_RequestToHighlightDesktopApp(object sender, AppPackageEventArgs e)
        {
            // The indexer throws KeyNotFoundException if the package has no tile on the desktop.
            var foundApp = this.packageNameToAppViewDictionary[e.PackageName];

            // Scrolls smoothly to the tile's page, then plays the highlight animation on the tile.
            this.viewPager.SetCurrentItem(foundApp.DesktopId, true);

            Android.Views.Animations.Animation animation =
                            Android.Views.Animations.AnimationUtils.LoadAnimation(mainActivity, Resource.Animation.tile_desktop_app_click_highlight);
            foundApp.StartAnimation(animation);
        }

        private async Task LauncherSettings_DarkAppLabelsSettingChanged(object sender, System.EventArgs e)
        {
            bool darkLabels = this.mainActivity.LauncherSettings.DarkAppLabels;
            foreach (DesktopAppControl appView in this.packageNameToAppViewDictionary.Values)
            {
                appView.ChangeLabelColor(darkLabels);
            }

            // Task.Delay(0) returns an already completed task, so this handler runs to the end
            // synchronously.
            await Task.Delay(0);
        }

        private async Task LauncherSettings_DesktopAppSizeChanged(object sender, System.EventArgs e)
        {
            int desktopAppSize = this.mainActivity.LauncherSettings.DesktopAppSize;
            foreach (DesktopAppControl appView in this.packageNameToAppViewDictionary.Values)
            {
                appView.SetAppSize(desktopAppSize);
            }

            await Task.Delay(0);
        }

        private void MainActivity_DoubleClickOnHomeButton(object sender, System.EventArgs e)
        {
            // Double-tapping home returns the pager to the first desktop.
            this.viewPager.SetCurrentItem(0, true);
        }

        private void OnBadgeInfoUpdated(object sender, AppEventArgs e)
        {
            this.UpdateAppBadge(e.App);
        }

        private void OnDesktopAppRemoved(object sender, AppPackageEventArgs e)
            => this.RemoveAppFromDesktop(e.PackageName);

        private void OnDesktopAppAdded(object sender, AppEventArgs e)
        {
            // The new tile goes on the page currently shown, and its grid position is left unset;
            // InflateNewDesktopApp moves it to a free cell if its cell is taken.
            var desktopApp = new DesktopApp
            {
                DesktopId = ActiveDesktopId,
                PackageName = e.App.PackageName,
                Icon = e.App.Icon,
                Label = e.App.Label,
                AppType = e.App.AppType,
                SpanX = 1,
                SpanY = 1
            };

            if (desktopApp.AppType == AppType.Widget)
            {
                // Widgets start as a 2 by 2 block; other apps take a single cell.
                desktopApp.SpanY = desktopApp.SpanX = 2;
            }

            InflateNewDesktopApp(desktopApp, true);
        }

        private async Task LauncherSettings_CellsCountChanged(object sender, System.EventArgs e)
        {
            await Task.Delay(0);
            // Cell sizes change with the counts, so every tile is re-laid out.
            this.CheckAppsRotation();
        }

        private async Task OnHideDesktopTitleBarSettingChangedAsync(object sender, System.EventArgs e)
        {
            await Task.Delay(0);
            this.pagerTabStrip.Visibility = mainActivity.LauncherSettings.HideDesktopTitleBar ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Optional parameters let InitializeAsync call this directly and let the settings event
        /// use it as a handler.
        /// </summary>
        private async Task OnDesktopBackgroundChangedAsync(object sender = null, System.EventArgs e = null)
        {
            var settings = this.mainActivity.LauncherSettings;
            await Task.Delay(0);
            // Wallpaper mode makes this view transparent so the wallpaper behind it shows through;
            // any other type paints the configured desktop colour.
            if (settings.DesktopBackgroundType == DesktopBackgroundType.Wallpaper)
            {
                this.SetBackgroundAsColor(true);
            }
            else
            {
                this.SetBackgroundAsColor(false);
            }
        }

        private void SetBackgroundAsColor(bool resetColorToTransparent = false)
        {
            if (resetColorToTransparent)
            {
                this.SetBackgroundColor(Color.Transparent);
                return;
            }

            // Any non-wallpaper type is written back as Color before painting.
            this.mainActivity.LauncherSettings.DesktopBackgroundType = DesktopBackgroundType.Color;
            var color = ThemeColorData.GetDesktopColor(this.mainActivity.LauncherSettings.DesktopColor);
            this.SetBackgroundColor(Color.ParseColor(color));
        }

        private void DrawViews(Context context)
        {
            // Inflates desktop_layout with this view as its parent; the returned root is not
            // needed.
            _ = ((LayoutInflater)context
                    .GetSystemService(Context.LayoutInflaterService))
                    .Inflate(Resource.Layout.desktop_layout, this);

            viewPages = new List<DesktopPageLayout>();
        }

        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {
            base.DispatchDraw(canvas);
            // Every await inside InitializeAsync is on an already completed task, so it finishes
            // synchronously and Wait returns on the UI thread. If it throws, initialized stays
            // false and the next draw tries again.
            if (!this.initialized)
            {
                this.InitializeAsync().Wait();
                this.initialized = true;
            }
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            base.OnDraw(canvas);
            // A width of 0 means the view has not been laid out yet; only a real change, such as
            // 1080 to 1920 on rotation, re-orients the tiles.
            if (this.Width != 0 && this.Width != this.lastWidth)
            {
                this.lastWidth = this.Width;
                // new width has arrived, do mesurment calculations
                this.CheckAppsRotation();
            }
        }

        private void InflateNewDesktopApp(DesktopApp desktopApp, bool persistToLocalStorage)
        {
            // Duplicate package names are ignored, so repeated add events create only one tile.
            if (packageNameToAppViewDictionary.ContainsKey(desktopApp.PackageName))
            {
                return;
            }

            var desktopAppView = new DesktopAppControl(this.mainActivity) { DesktopViewReference = this };
            desktopAppView.SetAppSize(this.mainActivity.LauncherSettings.DesktopAppSize);
            desktopAppView.ChangeLabelColor(this.mainActivity.LauncherSettings.DarkAppLabels);

            // With the default increment flag, this call keeps searching until it finds a free
            // cell and writes it into desktopApp, possibly on a later desktop id.
            if (!ValidateFreeGridSpaceForGivenApp(desktopApp))
            {
                persistToLocalStorage = true;
            }

            if (persistToLocalStorage)
            {
                this.mainActivity.AppService.AddDesktopAppToLocalStorage(desktopApp);
            }

            desktopAppView.Initialze(desktopApp, desktopApp.AppType);

            var orientation = Utilities.GetCurrentScreenOrientation(this.mainActivity);
            // Landscape lays the tile out horizontally; any other orientation lays it out
            // vertically.
            desktopAppView.Orientation = orientation == Android.Content.Res.Orientation.Landscape ? Android.Widget.Orientation.Horizontal : Android.Widget.Orientation.Vertical;

            // Uses DesktopId after any relocation above, and creates pages if that id is beyond
            // the current page count.
            this.GetOrCreatePage(desktopApp.DesktopId).AddView(desktopAppView);
            packageNameToAppViewDictionary.Add(desktopApp.PackageName, desktopAppView);
        }

        /// <summary>
        /// Grows viewPages until index desktopId exists; for example, with 1 page and desktopId 2
        /// it inflates two pages. The adapter is notified once, and only if something was added.
        /// </summary>
        private ViewGroup GetOrCreatePage(int desktopId)
        {
            var inflater = (LayoutInflater)this.Context.GetSystemService(Context.LayoutInflaterService);

            bool hasCreatedSomeNewVIewGroup = false;
            while (this.viewPages.Count <= desktopId)
            {
                // Inflated without a parent, because the pager adapter attaches it to the pager
                // container later.
                var viewGroup = (DesktopPageLayout)inflater.Inflate(Resource.Layout.page_layout, null, false);
                this.viewPages.Add(viewGroup);
                hasCreatedSomeNewVIewGroup = true;
            }

            if (hasCreatedSomeNewVIewGroup)
            {
                this.pagerAdapter.NotifyDataSetChanged();
            }

            return this.viewPages[desktopId];
        }

        private void RemoveAppFromDesktop(string appPackageName)
        {
            if (packageNameToAppViewDictionary.ContainsKey(appPackageName))
            {
                var appView = packageNameToAppViewDictionary[appPackageName];
                // Widget tiles release their widget id with the host, parsing the tile's
                // PackageName as that id, and detach the host view before the tile is removed.
                if (appView.AppType == AppType.Widget)
                {
                    ((Widgets.LauncherAppWidgetHostView)appView.WidgetHostView).AppWidgetHost.DeleteAppWidgetId(int.Parse(appView.PackageName));
                    appView.RemoveView(appView.WidgetHostView);
                }

                // Removes the tile from the page matching its current DesktopId, so DesktopId must
                // stay in step with the page that actually holds it.
                this.viewPages[appView.DesktopId].RemoveView(appView);
                packageNameToAppViewDictionary.Remove(appPackageName);
            }
        }

        private void UpdateAppBadge(App app)
        {
            // Null apps and apps with no desktop tile are ignored.
            if (app != null && packageNameToAppViewDictionary.ContainsKey(app.PackageName))
            {
                packageNameToAppViewDictionary[app.PackageName].BadgeCount = app.BadgeCount;
            }
        }

        /// <summary>
        /// Moves a tile to another desktop, keeping its grid cell if that cell is free. Otherwise
        /// the tile takes the first free cell there, or on a later desktop when
        /// incrementDesktopIdIfNeeded is set. Returns false when the ids are equal or nothing fits.
        /// </summary>
        public bool TryUpdateAppDesktopId(DesktopAppControl desktopAppView, int oldDesktopId, int newDesktopId, bool persistToStorage, bool incrementDesktopIdIfNeeded)
        {
            bool validMove = false;

            if (newDesktopId != oldDesktopId)
            {
                // A scratch DesktopApp carries the target, so the validator can rewrite its
                // position without touching the tile until the move is accepted.
                var desktopApp = new DesktopApp()
                {
                    GridX = desktopAppView.GridX,
                    GridY = desktopAppView.GridY,
                    DesktopId = newDesktopId,
                };

                // The moving tile still has oldDesktopId, so it never blocks its own target cell.
                validMove = this.ValidateFreeGridSpaceForGivenApp(desktopApp, incrementDesktopIdIfNeeded);
                if (validMove)
                {
                    // Removes the tile from its old page only if that index exists in viewPages.
                    if (this.viewPages.Count > oldDesktopId)
                    {
                        this.viewPages[oldDesktopId].RemoveView(desktopAppView);
                    }

                    this.GetOrCreatePage(desktopApp.DesktopId).AddView(desktopAppView);

                    desktopAppView.DesktopId = desktopApp.DesktopId;
                    desktopAppView.GridX = desktopApp.GridX;
                    desktopAppView.GridY = desktopApp.GridY;

                    if (persistToStorage)
                    {
                        this.mainActivity.AppService.UpdateDesktopAppLocationToLocalStorage(
                                    desktopAppView.PackageName,
                                    desktopAppView.GridX,
                                    desktopAppView.GridY,
                                    desktopAppView.SpanX,
                                    desktopAppView.SpanY,
                                    desktopAppView.DesktopId
                        );
                    }
                }
            }

            return validMove;
        }

        /// <summary>
        /// Drops the grid marks first, since their positions depend on the cell size, then
        /// re-orients every tile and the windows. This runs on width changes, cell-count changes
        /// and each page instantiation.
        /// </summary>
        private void CheckAppsRotation()
        {
            var orientation = Utilities.GetCurrentScreenOrientation(this.mainActivity);

            // clear marks
            this.ClearMarksViewList();

            foreach (DesktopAppControl appView in this.packageNameToAppViewDictionary.Values)
            {
                appView.ChangeOrientation(orientation);
            }

            this.mainActivity.WindowsManager.ReOrientWindows();

            // do not await
            this.mainActivity.LocalStorageService.SaveDeviceOrientationToStorage(orientation);
        }

        /// <summary>
        /// Grid-mark views added directly to this layout; null means they have not been drawn and
        /// will be rebuilt by ChangeGridMarksVisibility.
        /// </summary>
        private List<View> gridMarksViewList;

        private void ClearMarksViewList()
        {
            if (this.gridMarksViewList != null)
            {
                foreach (var mark in this.gridMarksViewList)
                {
                    this.RemoveView(mark);
                }

                // Setting this to null makes the next ChangeGridMarksVisibility redraw the marks
                // at the current cell size.
                this.gridMarksViewList = null;
            }
        }

        public int GetDesktopWidth() => this.Width;

        /// <summary>
        /// Returns the usable grid height: the view height minus the taskbar and, when shown, the
        /// tab strip; for example, 1800 - 120 - 60 = 1620.
        /// </summary>
        public int GetDesktopHeight()
        {
            var desktopHeight = this.Height;
            var offset = GetCellsHeightOffset();
            var taskbarHeight = mainActivity.FindViewById<WindowsTaskBarLayout>(Resource.Id.layout_winTaskBar).Height;
            return desktopHeight - taskbarHeight - offset;
        }

        private int GetCellsHeightOffset()
        {
            if (this.mainActivity.LauncherSettings.HideDesktopTitleBar)
            {
                return 0;
            }

            return this.pagerTabStrip.Height;
        }

        public int GetCellWidth()
        {
            var desktopWidth = this.GetDesktopWidth();

            var cellsCountX = this.mainActivity.LauncherSettings.CellsCountX;
            // Integer division drops leftover pixels; for example, 1080 / 4 = 270, and a count of
            // 0 throws DivideByZeroException.
            return desktopWidth / cellsCountX;
        }

        public int GetCellHeight()
        {
            var desktopHeight = this.GetDesktopHeight();

            var cellsCountY = this.mainActivity.LauncherSettings.CellsCountY;
            // Same rule on the vertical axis; for example, 1620 / 6 = 270.
            return desktopHeight / cellsCountY;
        }

        public void ChangeGridMarksVisibility(bool visible)
        {
            // Marks are built on the first call and afterwards only shown or hidden.
            if (this.gridMarksViewList == null)
            {
                this.gridMarksViewList = DrawGridMarks();
            }

            if (this.gridMarksViewList != null)
            {
                foreach (var markView in this.gridMarksViewList)
                {
                    markView.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Returns true at once if no tile covers the app's origin cell. Otherwise it scans rows,
        /// then columns, of currentDesktop for the first uncovered cell, writes it into app and
        /// returns true. If none is found, it moves to the next desktop when allowed, otherwise it
        /// returns false. Only the origin cell is tested, not the app's full span.
        /// </summary>
        private bool ValidateFreeGridSpaceForGivenApp(DesktopApp app, bool incrementDesktopIfNeeded = true)
        {
            if (!this.packageNameToAppViewDictionary.Values.Any(t => this.IsCellTakenByApp(t, app.GridX, app.GridY, app.DesktopId)))
            {
                // just in case we are good
                return true;
            }

            int cellsCountX = this.mainActivity.LauncherSettings.CellsCountX;
            int cellsCountY = this.mainActivity.LauncherSettings.CellsCountY;

            int currentDesktop = app.DesktopId;
            while (true)
            {
                for (int row = 0; row < cellsCountY; row++)
                {
                    for (int col = 0; col < cellsCountX; col++)
                    {
                        // For example, on a 4-column grid with a 2x2 widget at 0,0, the scan finds
                        // 0,0 and 1,0 taken and returns 2,0.
                        if (!this.packageNameToAppViewDictionary.Values.Any(t => this.IsCellTakenByApp(t, col, row, currentDesktop)))
                        {
                            app.GridX = col;
                            app.GridY = row;
                            app.DesktopId = currentDesktop;
                            return true;
                        }
                    }
                }

                if (incrementDesktopIfNeeded)
                {
                    currentDesktop++;
                }
                else
                {
                    // because we want to stop now
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the tile's span covers the cell on the same desktop, x in [GridX, GridX+SpanX)
        /// and y in [GridY, GridY+SpanY); for example, a tile at 1,1 spanning 2x2 covers x 1 to 2
        /// and y 1 to 2.
        /// </summary>
        private bool IsCellTakenByApp(DesktopAppControl app, int currentCellX, int currentCellY, int currentDesktopId)
        {
            return app.GridX <= currentCellX
                    && (app.GridX + app.SpanX) > currentCellX
                    && app.GridY <= currentCellY
                    && (app.GridY + app.SpanY) > currentCellY
                    && app.DesktopId == currentDesktopId;
        }

        /// <summary>
        /// Tries the requested cell first, then its in-grid neighbours, and moves the tile to the
        /// first cell that is empty or covered by this same tile. Only the first covering tile
        /// found is compared. Returns false when every candidate is taken.
        /// </summary>
        public bool ValidateSurrpoundingLocationsForEmptySpaceAndSetIt(DesktopAppControl appView, int newGridX, int newGridY)
        {
            var adjacentList = this.GetSurrondingPoints(newGridX, newGridY);

            foreach (var point in adjacentList)
            {
                var appTakingCell = this.packageNameToAppViewDictionary.Values
                        .Where(t => this.IsCellTakenByApp(t, point.X, point.Y, appView.DesktopId))
                        .FirstOrDefault();

                if (appTakingCell == null || appTakingCell == appView)
                {
                    // empty cell is for us
                    appView.GridX = point.X;
                    appView.GridY = point.Y;
                    return true;
                }
            }

            // return back the to previous gird loc
            appView.GridX = appView.GridX;
            appView.GridY = appView.GridY;

            return false;
        }

        /// <summary>
        /// The target cell comes first, so it is preferred; neighbours follow in a fixed order, and
        /// off-grid points are dropped, so corner 0,0 yields 4 points.
        /// </summary>
        private List<Point> GetSurrondingPoints(int x, int y)
        {
            var adjacenyList = new List<Point>();
            this.ValidatePointAndAddToList(adjacenyList, x, y);

            // get all objects surrounding 
            this.ValidatePointAndAddToList(adjacenyList, x - 1, y - 1);
            this.ValidatePointAndAddToList(adjacenyList, x - 1, y);
            this.ValidatePointAndAddToList(adjacenyList, x - 1, y + 1);
            this.ValidatePointAndAddToList(adjacenyList, x, y - 1);
            this.ValidatePointAndAddToList(adjacenyList, x + 1, y - 1);
            this.ValidatePointAndAddToList(adjacenyList, x + 1, y);
            this.ValidatePointAndAddToList(adjacenyList, x + 1, y + 1);
            this.ValidatePointAndAddToList(adjacenyList, x, y + 1);

            return adjacenyList;
        }

        private void ValidatePointAndAddToList(List<Point> adjacenyList, int neighBorX, int neighBorY)
        {
            var cellsX = this.mainActivity.LauncherSettings.CellsCountX;
            var cellsY = this.mainActivity.LauncherSettings.CellsCountY;

            if (neighBorX >= 0 && neighBorX < cellsX && neighBorY >= 0 && neighBorY < cellsY)
            {
                adjacenyList.Add(new Point(neighBorX, neighBorY));
            }
        }

        /// <summary>
        /// Places a plus icon at each interior grid intersection and skips the outer edges, so 4x5
        /// cells give 3x4 = 12 marks; Y is shifted down by the tab strip when it is shown.
        /// </summary>
        private List<View> DrawGridMarks()
        {
            var cellsX = this.mainActivity.LauncherSettings.CellsCountX;
            var cellsY = this.mainActivity.LauncherSettings.CellsCountY;

            // draw border for all windows tiles, so we can understand better where are we 
            var cellWidth = this.GetCellWidth();
            var cellHeight = this.GetCellHeight();

            var viewList = new List<View>();
            for (int x = 1; x < cellsX; x++)
            {
                for (int y = 1; y < cellsY; y++)
                {
                    var iconView = new IconTextView(this.mainActivity)
                    {
                        Text = "{md_add #FFFFFF}"
                    };

                    iconView.SetX(x * cellWidth);
                    iconView.SetY((y * cellHeight) + this.GetCellsHeightOffset());
                    this.AddView(iconView);
                    viewList.Add(iconView);
                }
            }

            return viewList;
        }

        /// <summary>
        /// Counts the tiles whose DesktopId equals desktopId.
        /// </summary>
        public int CountOfApps(int desktopId) => this.packageNameToAppViewDictionary.Values.Count(t => t.DesktopId == desktopId);

        /// <summary>
        /// Refuses when desktopId holds at most one app. Otherwise it adds a desktop when desktopId
        /// is the last counted one; for example, a count of 3 and id 2 gives 4.
        /// </summary>
        public bool ValidateMoveAndIncrementDesktopCount(int desktopId)
        {
            if (this.CountOfApps(desktopId) <= 1)
            {
                return false;
            }

            // be careful with this check
            if ((totalDesktopCount - 1) <= desktopId)
            {
                totalDesktopCount++;
            }

            return true;
        }

        private bool initialized;

        public void OnPageScrollStateChanged(int state)
        {

        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            // Any scroll movement stamps the time and hides the grid marks.
            this.pageScrollTime = System.DateTime.Now;
            this.ChangeGridMarksVisibility(false);
        }

        public bool IsInScrollMode()
        {
            // True while the last scroll is within the 1400 threshold used by
            // Utilities.IsTimeWithinThreshold.
            return Utilities.IsTimeWithinThreshold(this.pageScrollTime, 1400);
        }

        public void OnPageSelected(int position)
        {
            DesktopView.ActiveDesktopId = position;
        }

        /// <summary>
        /// Serves the pages in viewPages to the pager by index.
        /// </summary>
        class DesktopPagerAdapter : PagerAdapter
        {
            private readonly DesktopView desktopView;
            private readonly Context context;
            ///<summary>Used to keep track of already rendered positions</summary>
            private readonly HashSet<int> positionSet;

            public DesktopPagerAdapter(Context context, DesktopView desktopView)
            {
                this.desktopView = desktopView;
                this.context = context;
                this.positionSet = new HashSet<int>();
            }

            public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
            {
                var viewGroup = this.desktopView.viewPages[position];
                // Each page is added to the container only the first time its position is
                // instantiated. DestroyItem is empty, so pages stay attached, and adding one again
                // would fail because it already has a parent.
                if (!this.positionSet.Contains(position))
                {
                    container.AddView(viewGroup);
                    this.positionSet.Add(position);
                }

                // Every instantiation re-applies orientation to all tiles.
                desktopView.CheckAppsRotation();

                return viewGroup;
            }

            public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
            {
            }

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                // Titles are 1-based: position 0 is formatted with tile_desktop_title as desktop
                // 1.
                return new Java.Lang.String(string.Format(context.GetString(Resource.String.tile_desktop_title), position + 1));
            }

            public override int Count => this.desktopView.viewPages.Count;

            public override bool IsViewFromObject(View view, Java.Lang.Object @object)
            {
                // InstantiateItem returns the page itself as its key, so comparing identity is
                // enough.
                return view == @object;
            }
        }
    }
}
