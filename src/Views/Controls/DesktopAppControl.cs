/*
 * Lays out a desktop app icon or widget on a grid of cells taken from DesktopView, turns touch
 * input into taps, long presses and drags, and offers a context menu for removing the item, moving
 * it between desktops and resizing widgets. Column, row and spans are kept in cell units and
 * turned into pixel position or size by multiplying by the current cell width or height, so
 * reassigning them recomputes layout. A Down event records the start location and time and posts a
 * callback after 700 ms that opens the menu if the finger is still held. Move drags the control by
 * pointer deltas while the static move flag is set. Up snaps to the nearest cell, persisting only
 * when the control travelled past the distance threshold, and otherwise treats a short press as a
 * click. Position, spans and desktop index are saved through AppService.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Controls.Events;
using Com.TalmeRex.Launcher.Windows10.Views.Data.App;
using System;
using JoanZapata.XamarinIconify.Widget;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.Windows10.Views.Controls
{
    public class DesktopAppControl : AppControl, View.IOnTouchListener
    {
        /// <summary>
        /// Column, row and span values are in grid cells, not pixels.
        /// </summary>
        private int gridX;
        private int gridY;
        private int spanY;
        private int spanX;

        public DesktopView DesktopViewReference { get; set; }

        /// <summary>
        /// Static, so it is shared by every instance; set by a long press or the Move menu item and
        /// cleared on touch Up or by the options button, and dragging in OnTouch only happens while
        /// it is true.
        /// </summary>
        public static bool CanAppBeMovedWithTouch { get; private set; }

        /// <summary>
        /// Pixel position at touch Down, compared on Move and Up against the distance threshold to
        /// tell a real drag from a tap.
        /// </summary>
        private Point lastAppRawLocationBeforeMove;
        private static readonly string TAG = typeof(DesktopAppControl).Name;
        /// <summary>
        /// Compared against 700 ms on Up to detect a click and in the delayed callback to detect a
        /// long press.
        /// </summary>
        private DateTime timeOfClickingDown;
        /// <summary>
        /// True from Down until Up, so the delayed callback can tell whether the finger is still
        /// held.
        /// </summary>
        private bool touchDownHappened = false;

        public int DesktopId { get; set; }

        public int GridX
        {
            get
            {
                return gridX;
            }
            set
            {
                // A column at or past CellsCountX is clamped to the last column and saved at once;
                // for example CellsCountX 5 and value 7 become column 4.
                if (mainActivity.LauncherSettings.CellsCountX <= value)
                {
                    value = mainActivity.LauncherSettings.CellsCountX - 1;
                    // Assigned before persisting because PersistToLocalStorage reads GridX back.
                    this.gridX = value;
                    // since we might changed the app location within the view, we should persist
                    this.PersistToLocalStorage();
                }

                this.gridX = value;
                // Needs DesktopViewReference set; pixel X is column times cell width, so column 3
                // with 120 px cells gives 360.
                int width = DesktopViewReference.GetCellWidth();
                int x = width * value;
                this.SetX(x);
            }
        }
        public int GridY
        {
            get
            {
                return gridY;
            }
            set
            {
                // Same clamping as GridX, against CellsCountY and the last row.
                if (mainActivity.LauncherSettings.CellsCountY <= value)
                {
                    value = mainActivity.LauncherSettings.CellsCountY - 1;
                    this.gridY = value;
                    // since we might changed the app location within the view, we should persist
                    this.PersistToLocalStorage();
                }

                this.gridY = value;
                // Pixel Y is row times cell height.
                int height = DesktopViewReference.GetCellHeight();
                int y = height * value;
                this.SetY(y);
            }
        }

        public int SpanX
        {
            get
            {
                return spanX;
            }
            set
            {
                // Spans never drop below 1; only widgets resize their layout, for example span 2
                // with 120 px cells gives a width of 240, while other app types just keep the
                // stored span.
                spanX = Math.Max(1, value);

                if (this.AppType == Utility.AppType.Widget)
                {
                    var width = DesktopViewReference.GetCellWidth();
                    LayoutParameters.Width = SpanX * width;
                    RequestLayout();
                }
            }
        }
        public int SpanY
        {
            get
            {
                return spanY;
            }
            set
            {
                // Same lower bound of 1 as SpanX; only widgets get a new height.
                spanY = Math.Max(1, value);

                if (this.AppType == Utility.AppType.Widget)
                {
                    var height = DesktopViewReference.GetCellHeight();
                    LayoutParameters.Height = SpanY * height;
                    RequestLayout();
                }
            }
        }

        /// <summary>
        /// Created by the app widget host in Initialze and set only for widgets.
        /// </summary>
        public View WidgetHostView { get; private set; }

        public DesktopAppControl(MainActivity context) : base(context) { }
        public DesktopAppControl(MainActivity context, IAttributeSet attrs) : base(context, attrs) { }
        public DesktopAppControl(MainActivity context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        /// <summary>
        /// Registers the control as its own touch listener, so every touch goes through OnTouch.
        /// </summary>
        protected override void SetCustomConfiguration()
        {
            SetOnTouchListener(this);
            SetGravity(GravityFlags.Left);
            var currentOrientation = Utilities.GetCurrentScreenOrientation(mainActivity);
            SetTextViewPadding(currentOrientation);
        }

        public void ChangeOrientation(Android.Content.Res.Orientation orientation)
        {
            Orientation = orientation == Android.Content.Res.Orientation.Landscape? Android.Widget.Orientation.Horizontal: Android.Widget.Orientation.Vertical;
            // Reassigning each property to itself reruns the setters, which recompute pixel
            // position and widget size from the new cell size and clamp to the cell counts.
            GridX = GridX;
            GridY = GridY;
            SpanX = SpanX;
            SpanY = SpanY;
            this.SetTextViewPadding(orientation);

            if (AppType == Utility.AppType.Widget)
            {
                WidgetHostView.RefreshDrawableState();
            }
        }

        private void SetTextViewPadding(Android.Content.Res.Orientation orientation)
        {
            // Landscape adds a top padding to the label; portrait keeps only the left margin.
            if (orientation == Android.Content.Res.Orientation.Landscape)
            {
                labelTextView.SetPadding(mainActivity.DeviceConstants.ControlMargin, mainActivity.DeviceConstants.AppViewLabelTopPadding, 0, 0);
            }
            else
            {
                labelTextView.SetPadding(mainActivity.DeviceConstants.ControlMargin, 0, 0, 0);
            }
        }

        public override void SetGravity([GeneratedEnum] GravityFlags gravity)
        {
            base.SetGravity(gravity);
        }
        internal void ChangeLabelColor(bool darkColor)
        {
            if (darkColor)
            {
                labelTextView.SetTextColor(Color.Black);
            }
            else
            {
                labelTextView.SetTextColor(Color.White);
            }
        }

        public override void Initialze(App app, AppType appType)
        {
            base.Initialze(app, appType);
            if (app is DesktopApp desktopApp)
            {
                DesktopId = desktopApp.DesktopId;
                // Grid values are assigned after DesktopId and depend on DesktopViewReference
                // being set, because the setters read the cell size from it.
                // The stored row and spans are taken first, so a clamped column is saved with them.
                gridY = desktopApp.GridY;
                spanX = desktopApp.SpanX;
                spanY = desktopApp.SpanY;
                GridX = desktopApp.GridX;
                GridY = desktopApp.GridY;
                SpanX = desktopApp.SpanX;
                SpanY = desktopApp.SpanY;

                // Widgets hide the base controls and get a frame holding the widget host view plus
                // an options button, brought to front so it stays above the widget content and
                // receives taps.
                if (AppType == Utility.AppType.Widget)
                {
                    HideControls();

                    widgetFramelayout = new FrameLayout(mainActivity)
                    {
                        LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
                    };
                    AddView(widgetFramelayout);

                    WidgetHostView = mainActivity.AppWidgetHost.CreateView(desktopApp.PackageName);

                    optionsButton = new IconTextView(Context);
                    optionsButton.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                    int textPadding = mainActivity.DeviceConstants.WideMargin;
                    optionsButton.SetPadding(textPadding, textPadding, textPadding, textPadding);
                    // Taps on the options button are routed to OptionsButton_Click.
                    Utilities.ConfigureAsyncButtonHandlers(optionsButton, mainActivity, null, OptionsButton_Click);
                    optionsButton.Text = "{ion_more #FFFFFF}";
                    var buttonTextSize = (int)mainActivity.Resources.GetDimension(Resource.Dimension.button_text_size);
                    optionsButton.SetTextSize(ComplexUnitType.Px, buttonTextSize);
                    widgetFramelayout.AddView(optionsButton);
                    widgetFramelayout.AddView(WidgetHostView);
                    optionsButton.BringToFront();
                }
            }
            // The handler and runnable made here are what touch Down uses to schedule
            // OnTouchCallback.
            handler = new Handler();
            runnable = () => OnTouchCallback();
        }
        /// <summary>
        /// Opens the same menu as a long press, anchored on the options button, then clears the
        /// move flag that OnLongClick set so a tap on the button does not arm dragging; it also
        /// restores the widget content that the Move item hides.
        /// </summary>
        private async Task OptionsButton_Click(MainActivity mainActivity, View button, int? buttonId)
        {
            await Task.Delay(0);
            OnLongClick(optionsButton);
            CanAppBeMovedWithTouch = false;
            if (AppType == Utility.AppType.Widget)
            {
                WidgetHostView.Visibility = ViewStates.Visible;
                widgetFramelayout.SetBackgroundColor(Color.Transparent);
            }
        }

        protected override void OnMenuItemClick(object sender, EventArgs e)
        {
            switch (((PopupMenuItemControl)sender).ItemId)
            {
                case Resource.Id.RemoveContextMenuItem:
                    // Removes an app from desktop view
                    mainActivity.AppService.RemoveAppFromDesktopView(PackageName);
                    break;
                // DesktopView checks the move first; when it refuses, a toast explains the desktop
                // is too full.
                case Resource.Id.IncrementDesktop:
                    if (DesktopViewReference.ValidateMoveAndIncrementDesktopCount(DesktopId))
                    {
                        TryChangingDesktopId(DesktopId + 1, true, true);
                    }
                    else
                    {
                        // Since this is UI thread
                        Utilities.ShowToast(mainActivity, Context.GetString(Resource.String.desktop_overly_populated));
                    }
                    break;
                case Resource.Id.DecrementDesktop:
                    // On desktop 0 there is no previous desktop, so moved stays false and the
                    // toast shows; it also shows when DesktopView rejects the update.
                    var moved = false;
                    if (DesktopId > 0)
                    {
                        moved = TryChangingDesktopId(DesktopId - 1, true, false);
                    }
                    if (!moved)
                    {
                        // Since this is UI thread
                        Utilities.ShowToast(mainActivity, Context.GetString(Resource.String.desktop_it_is_the_first_one));
                    }
                    break;

                case Resource.Id.MenuItemIncrementX:
                    // The span setters resize widgets and keep the span at least 1, so
                    // decrementing at span 1 leaves it at 1; the result is persisted each time.
                    SpanX = SpanX + 1;
                    PersistToLocalStorage();
                    break;
                case Resource.Id.MenuItemDecrementX:
                    SpanX = SpanX - 1;
                    PersistToLocalStorage();
                    break;                
                case Resource.Id.MenuItemIncrementY:
                    SpanY = SpanY + 1;
                    PersistToLocalStorage();
                    break;
                case Resource.Id.MenuItemDecrementY:
                    SpanY = SpanY - 1;
                    PersistToLocalStorage();
                    break;

                case Resource.Id.Move:
                    // Arms dragging, hides the widget content and draws a border so only the
                    // outline moves; touch Up restores both. OnLongClick shows this item only for
                    // widgets, which have WidgetHostView.
                    CanAppBeMovedWithTouch = true;
                    WidgetHostView.Visibility = ViewStates.Gone;
                    widgetFramelayout.SetBackgroundResource(Resource.Drawable.drawable_line_border);
                    break;
                default:
                    base.OnMenuItemClick(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Returns false without asking DesktopView when the target equals the current desktop;
        /// otherwise returns its TryUpdateAppDesktopId result.
        /// </summary>
        private bool TryChangingDesktopId(int newDesktopId, bool persistToStorage = true, bool incrementDesktopIdIfNeeded = false)
        {
            int currentDesktopId = DesktopId;
            return currentDesktopId != newDesktopId && DesktopViewReference.TryUpdateAppDesktopId(this, currentDesktopId, newDesktopId, persistToStorage, incrementDesktopIdIfNeeded);
        }

        private void SetNewAppPosition(int rawX, int rawY, bool snap, bool persistToLocalStorage)
        {
            var valid = true;
            // Without snapping the pixel position is set directly, which is what happens during a
            // drag.
            if (snap == false)
            {
                this.SetX(rawX);
                this.SetY(rawY);
            }
            else
            {
                // Snap the app to one of the grid cells

                rawX = rawX + DesktopViewReference.GetCellWidth() / 2;
                var targetX = rawX / DesktopViewReference.GetCellWidth();
                rawY = rawY + DesktopViewReference.GetCellHeight() / 2;
                var targetY = rawY / DesktopViewReference.GetCellHeight();
                // DesktopView decides whether the target cells can take the app and places it;
                // persisting below happens only when it reports valid.
                valid = DesktopViewReference.ValidateSurrpoundingLocationsForEmptySpaceAndSetIt(this, targetX, targetY);
            }
            if (persistToLocalStorage && valid)
            {
                PersistToLocalStorage();
            }
        }
        
        /// <summary>
        /// Writes the current column, row, spans and desktop index for this package.
        /// </summary>
        private void PersistToLocalStorage()
        {
            mainActivity.AppService.UpdateDesktopAppLocationToLocalStorage(PackageName, GridX, GridY, SpanX, SpanY, DesktopId);
        }

        /// <summary>
        /// Set on the first dragging Move so border and grid marks are shown once per drag; cleared
        /// on Up and long press.
        /// </summary>
        bool isMoving;
        protected Handler handler;
        protected Action runnable;
        /// <summary>
        /// Last raw pointer position; null between gestures, so the first Move after a reset only
        /// records a baseline.
        /// </summary>
        private int? oldCurserX;
        private int? oldCurserY;
        private IconizedMenu menu;
        private IconTextView optionsButton;
        private FrameLayout widgetFramelayout;

        /// <summary>
        /// Returns true for every event, so the control consumes all touches it receives.
        /// </summary>
        public virtual bool OnTouch(View v, MotionEvent e)
        {
            int rawX = (int)e.RawX;
            int rawY = (int)e.RawY;
            switch (e.Action)
            {
                case MotionEventActions.Move:
                    // Dragging applies only to apps on the desktop while the move flag is set.
                    if (Utilities.AppOnDesktop(this) && CanAppBeMovedWithTouch)
                    {
                        if (!isMoving)
                        {
                            isMoving = true;
                            if (AppType == Utility.AppType.Widget)
                            {
                                SetBackgroundResource(Resource.Drawable.drawable_line_border);
                            }
                            DesktopViewReference.ChangeGridMarksVisibility(true);
                        }
                        Move(rawX, rawY, false, false);
                        var newAppLocation = new Point((int)GetX(), (int)GetY());
                        // Once the drag passes the distance threshold, the menu opened by the long
                        // press is dismissed.
                        if (Utilities.IsQualifiedForMotion(lastAppRawLocationBeforeMove, newAppLocation, mainActivity.DeviceConstants.DistanceThresholdForAppMotion))
                        {
                            if (this.menu != null)
                            {
                                // App is being moved dismiss the menu if showing
                                menu.DismissMenu();
                                menu = null;
                            }
                        }
                    }
                    break;
                case MotionEventActions.Down:
                    Log.Debug(TAG, "Inside OnTouch: Down motion detected");
                    lastAppRawLocationBeforeMove = new Point((int)GetX(), (int)GetY());
                    timeOfClickingDown = DateTime.Now;
                    touchDownHappened = true;
                    try
                    {
                        // Schedules OnTouchCallback 700 ms after Down; if posting throws, a new
                        // Handler is made and the post is retried.
                        handler.PostDelayed(runnable, 700);
                    }
                    catch
                    {
                        handler = new Handler();
                        handler.PostDelayed(runnable, 700);
                    }
                    break;
                case MotionEventActions.Up:
                    // Up ends the gesture: clears the held flag, the drag state, the grid marks
                    // and the move flag, and restores widget content.
                    touchDownHappened = false;
                    if (Utilities.AppOnDesktop(this))
                    {
                        isMoving = false;
                        if (AppType == Utility.AppType.Widget)
                        {
                            SetBackgroundColor(Color.Transparent);
                        }
                        DesktopViewReference.ChangeGridMarksVisibility(false);
                    }
                    CanAppBeMovedWithTouch = false;
                    if (AppType == Utility.AppType.Widget)
                    {
                        WidgetHostView.Visibility = ViewStates.Visible;
                        widgetFramelayout.SetBackgroundColor(Color.Transparent);
                    }
                    Log.Debug(TAG, "OnTouch: Up motion detected");
                    var currentAppLocation = new Point((int)GetX(), (int)GetY());
                    // A move past the threshold snaps to a cell and persists; otherwise the
                    // control still snaps back onto the grid without saving.
                    if (Utilities.AppOnDesktop(this) && Utilities.IsQualifiedForMotion(lastAppRawLocationBeforeMove, currentAppLocation, mainActivity.DeviceConstants.DistanceThresholdForAppMotion))
                    {
                        // App has been moved, force snapping to nodes
                        // and persisting locations
                        Move(rawX, rawY, true, true);
                    }
                    else
                    {
                        Move(rawX, rawY, true, false);
                        // A release within 700 ms of Down with no real movement counts as a click.
                        if (Utilities.IsTimeWithinThreshold(timeOfClickingDown,700))
                        {
                            OnClick(v);
                        }
                    }
                    // Cleared so the next gesture starts from a fresh baseline.
                    oldCurserX = null;
                    oldCurserY = null;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Adds the pointer delta since the previous event to the current position: old cursor 300,
        /// new 320 and X 100 give 120. The first call after a reset only stores the cursor.
        /// </summary>
        protected virtual void Move(int newRawX, int newRawY, bool snap, bool persistToLocalStorage)
        {
            if (oldCurserX.HasValue && oldCurserY.HasValue)
            {
                int x = (newRawX - oldCurserX.Value) + (int)GetX();
                int y = (newRawY - oldCurserY.Value) + (int)GetY();

                SetNewAppPosition(x, y, snap, persistToLocalStorage);
            }
            oldCurserX = newRawX;
            oldCurserY = newRawY;
        }

        public override void OnClick(View v)
        {
            Utilities.UpdateDynamicViewsVisibility(mainActivity, true);
            // Desktop and pinned apps play a click sound and open through the base click; widgets
            // pass the click to their host view; other types only update the dynamic views.
            if (AppType == Utility.AppType.DesktopApp || AppType == Utility.AppType.PinnedApp)
            {
                PlaySoundEffect(SoundEffects.Click);
                base.OnClick(v);
            }
            else if (AppType == Utility.AppType.Widget)
            {
                WidgetHostView.PerformClick();
            }
        }

        /// <summary>
        /// Sets the move flag so a drag right after the long press moves the item, then builds a
        /// fresh menu each time with items hidden or disabled to match the item's state.
        /// </summary>
        public override bool OnLongClick(View v)
        {
            Utilities.UpdateDynamicViewsVisibility(mainActivity, true);
            CanAppBeMovedWithTouch = true;
            PlaySoundEffect(SoundEffects.Click);
            menu = new IconizedMenu(mainActivity, v);
            menu.MenuItemClicked += OnMenuItemClick;
            isMoving = false;
            if (AppType == Utility.AppType.Widget)
            {
                SetBackgroundColor(Color.Transparent);
            }
            DesktopViewReference.ChangeGridMarksVisibility(false);
            menu.Inflate(Resource.Menu.desktop_app_context_menu);
            // The previous-desktop item is hidden on desktop 0, and the next-desktop item when
            // this is the only app on its desktop.
            if (DesktopId <= 0)
            {
                menu.HideMenuItem(Resource.Id.DecrementDesktop);
            }
            if (DesktopViewReference.CountOfApps(DesktopId) <= 1)
            {
                menu.HideMenuItem(Resource.Id.IncrementDesktop);
            }
            if (mainActivity.AppService.IsAppPinned(PackageName))
            {
                menu.HideMenuItem(Resource.Id.pinAppToTaskbar);
            }
            if (mainActivity.LauncherSettings.LockPinningApps)
            {
                menu.DisableMenuItem(Resource.Id.pinAppToTaskbar);
            }

            if (AppType == Utility.AppType.Widget)
            {
                menu.HideMenuItem(Resource.Id.pinAppToTaskbar);
                menu.HideMenuItem(Resource.Id.UninstallContextMenuItem);
                if (spanX == 1)
                {
                    menu.DisableMenuItem(Resource.Id.MenuItemDecrementX);
                }
                if (spanY == 1)
                {
                    menu.DisableMenuItem(Resource.Id.MenuItemDecrementY);
                }
                // Growing is disabled once the widget reaches the last column or row: column 3
                // with span 2 and CellsCountX 5 gives 5 >= 5.
                if (spanX + gridX >= mainActivity.LauncherSettings.CellsCountX)
                {
                    menu.DisableMenuItem(Resource.Id.MenuItemIncrementX);
                }
                if (spanY + gridY >= mainActivity.LauncherSettings.CellsCountY)
                {
                    menu.DisableMenuItem(Resource.Id.MenuItemIncrementY);
                }
            }
            else
            {
                // Non-widget apps get no move or resize items.
                menu.HideMenuItem(Resource.Id.Move);
                menu.HideMenuItem(Resource.Id.MenuItemIncrementY);
                menu.HideMenuItem(Resource.Id.MenuItemIncrementX);
                menu.HideMenuItem(Resource.Id.MenuItemDecrementY);
                menu.HideMenuItem(Resource.Id.MenuItemDecrementX);
            }
            

            menu.Show();
            return true;
        }

        /// <summary>
        /// Runs 700 ms after Down. While the desktop is scrolling, reassigning the grid snaps the
        /// app back to its cell; otherwise, if the finger is still down and the time has passed, it
        /// opens the long-press menu on the icon.
        /// </summary>
        private void OnTouchCallback()
        {
            var isPastTimeThreshold = !Utilities.IsTimeWithinThreshold(timeOfClickingDown, 700);
            var inScrollMode = (Utilities.AppOnDesktop(this) && DesktopViewReference.IsInScrollMode());
            if (inScrollMode)
            {
                // while in move/scroll mode, snap back to where the app
                // was located
                GridX = GridX;
                GridY = GridY;
            }
            else if (touchDownHappened && isPastTimeThreshold)
            {
                OnLongClick(this.IconView);
            }
        }
    }
}
