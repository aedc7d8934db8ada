/*
 * A movable, resizable window frame for the launcher desktop that hosts one child view inside its
 * inner space. Its geometry is kept as a start and end corner in desktop coordinates, and
 * TrySetPosition applies those corners to the view's X/Y and layout size. SetLocation snaps the
 * window to full screen or to a half or quarter of the desktop size reported by the window
 * manager, and remembers the previous location and corners for the compress/expand button. Touch
 * drags near the top edge move the window, drags near the other edges resize it, and a finished
 * drag leaves it in FreeFlow. Initialize must run after the layout is inflated, because almost
 * every other member uses the views and the activity it looks up.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Services;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;
using Com.TalmeRex.Launcher.Windows10.Views.Data.Settings;
using JoanZapata.XamarinIconify.Widget;
using System;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    public class WindowsViewLayout : RelativeLayout
    {
        /// <summary>
        /// The snap state the window is in now; it changes only through SetLocation.
        /// </summary>
        private WindowLocation windowLocation;

        private View childView;

        /// <summary>
        /// Location and corners from just before the last SetLocation call that changed the
        /// location; compress/expand uses them to undo a switch to full screen.
        /// </summary>
        private WindowLocation oldLocation;
        private Point oldStartPosition;
        private Point oldEndPosition;

        private IconTextView windowLogo;
        private IconTextView compressExpandButton;
        private IconTextView minimizeButton;
        private IconTextView closeButton;
        private IconTextView optionsButton;
        private LinearLayout windowSpace;
        private MainActivity mainActivity;

        /// <summary>
        /// Last raw pointer position seen while dragging by the top edge; null between drags, so
        /// the first Move of a drag only records a position.
        /// </summary>
        private int? oldCurserX;
        private int? oldCurserY;
        /// <summary>
        /// Set by any Move event and read on Up to tell a drag from a plain tap.
        /// </summary>
        private bool resizing;

        public event EventHandler WindowResized;

        public string WindowType { get; private set; }
        public WindowLocation Location => this.windowLocation;
        public IWindow ChildWindow => (IWindow) this.childView;

        public WindowPegControl PegView { get; set; }

        /// <summary>
        /// Setting the current value again does nothing and raises no event, so callers can reapply
        /// a location without resetting the saved previous state.
        /// </summary>
        public void SetLocation(WindowLocation value)
        {
            if (this.Location == value)
            {
                return;
            }

            // Previous location and corners are saved before any repositioning, so they describe
            // the window as it was before this call.
            this.oldLocation = this.Location;

            this.windowLocation = value;

            this.oldStartPosition = this.StartPosition;
            this.oldEndPosition = this.EndPosition;
            var desktopWidth = this.mainActivity.WindowsManager.DesktopWidth;
            var desktopHeight = this.mainActivity.WindowsManager.DesktopHeight;

            if (value == WindowLocation.FullScreen)
            {
                this.TrySetPosition(new Point(0, 0), new Point(desktopWidth, desktopHeight));
                this.compressExpandButton.Text = "{icon_size_actual}";
            }
            else
            {
                this.compressExpandButton.Text = "{icon_size_fullscreen}";

                // Halves and quarters use integer division; for example, a 1080 x 1920 desktop
                // puts TopRight at (540, 0)-(1080, 960), and an odd width of 1081 still splits at
                // 540.
                switch (value)
                {
                    // FreeFlow keeps the current corners; callers that want a specific free
                    // position call TrySetPosition themselves afterwards.
                    case WindowLocation.FreeFlow:
                        break;
                    case WindowLocation.TopLeft:
                        this.TrySetPosition(new Point(0, 0), new Point(desktopWidth / 2, desktopHeight / 2));
                        break;
                    case WindowLocation.Top:
                        this.TrySetPosition(new Point(0, 0), new Point(desktopWidth, desktopHeight / 2));
                        break;
                    case WindowLocation.BottomLeft:
                        this.TrySetPosition(new Point(0, desktopHeight / 2), new Point(desktopWidth / 2, desktopHeight));
                        break;
                    case WindowLocation.Bottom:
                        this.TrySetPosition(new Point(0, desktopHeight / 2), new Point(desktopWidth, desktopHeight));
                        break;
                    case WindowLocation.TopRight:
                        this.TrySetPosition(new Point(desktopWidth / 2, 0), new Point(desktopWidth, desktopHeight / 2));
                        break;
                    case WindowLocation.BottomRight:
                        this.TrySetPosition(new Point(desktopWidth / 2, desktopHeight / 2), new Point(desktopWidth, desktopHeight));
                        break;
                    case WindowLocation.Left:
                        this.TrySetPosition(new Point(0, 0), new Point(desktopWidth / 2, desktopHeight));
                        break;
                    case WindowLocation.Right:
                        this.TrySetPosition(new Point(desktopWidth / 2, 0), new Point(desktopWidth, desktopHeight));
                        break;
                    default:
                        // For any location without its own case, the corners recorded at the start
                        // of this call are applied again.
                        if (this.oldEndPosition != null && this.oldStartPosition != null)
                        {
                            this.TrySetPosition(this.oldStartPosition, this.oldEndPosition);
                        }
                        break;
                }
            }

            // Raised for every real location change, including FreeFlow, where the geometry itself
            // does not move.
            this.InvokeResizedEvent();
        }

        public WindowsViewLayout(Context context) : base(context)
        {
        }

        public WindowsViewLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WindowsViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public Point StartPosition { get; private set; }

        public Point EndPosition { get; private set; }

        /// <summary>
        /// Measured in desktop coordinates from the stored corners, not from the laid-out view
        /// size.
        /// </summary>
        public int Width => this.EndPosition.X - this.StartPosition.X;

        /// <summary>
        /// 20 less than the vertical span between the corners; corners at y 100 and 700 give 580.
        /// </summary>
        public int Height => this.EndPosition.Y - this.StartPosition.Y - 20;

        public string Icon { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The title bar shows the icon markup and the name separated by one space.
        /// </summary>
        public void SetWindowLogo(string icon, string name)
        {
            this.Icon = icon;
            this.Name = name;
            this.windowLogo.Text = icon + " " + name;
        }

        /// <summary>
        /// Re-applies the current snap against the desktop size as it is now, for example after a
        /// rotation. For FreeFlow both calls are no-ops because the location does not change.
        /// The location and corners saved for the compress/expand button are kept.
        /// </summary>
        public void ReOrientWindow()
        {
            var oldLocation = this.Location;
            var saved = (this.oldLocation, this.oldStartPosition, this.oldEndPosition);
            this.SetLocation(WindowLocation.FreeFlow);
            this.SetLocation(oldLocation);
            (this.oldLocation, this.oldStartPosition, this.oldEndPosition) = saved;
        }

        /// <summary>
        /// Returns false and leaves the window untouched when either corner is null. Otherwise it
        /// stores both corners, places the view at the start corner and sizes it to the difference,
        /// so (100, 50)-(600, 450) becomes a 500 x 400 window at (100, 50). No ordering or minimum
        /// size is checked.
        /// </summary>
        public bool TrySetPosition(Point startPosition, Point endPosition)
        {
            if (startPosition != null && endPosition != null)
            {
                this.StartPosition = startPosition ?? throw new ArgumentNullException(nameof(startPosition));
                this.EndPosition = endPosition ?? throw new ArgumentNullException(nameof(endPosition));
                this.X = startPosition.X;
                this.Y = startPosition.Y;
                var width = endPosition.X - startPosition.X;
                var height = endPosition.Y - startPosition.Y;
                this.LayoutParameters = new LayoutParams(width, height);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The Context must be the MainActivity, or the cast throws. The child views are looked up
        /// before SetLocation because SetLocation writes the compress/expand button text and reads
        /// the desktop size through the activity.
        /// </summary>
        internal void Initialize(string windowType)
        {
            this.WindowType = windowType;

            this.mainActivity = (MainActivity) this.Context;
            this.windowSpace = this.FindViewById<LinearLayout>(Resource.Id.window_space);
            this.windowLogo = this.FindViewById<IconTextView>(Resource.Id.window_logo);
            this.compressExpandButton = this.FindViewById<IconTextView>(Resource.Id.window_full_screen);
            this.minimizeButton = this.FindViewById<IconTextView>(Resource.Id.window_minimize);
            this.closeButton = this.FindViewById<IconTextView>(Resource.Id.window_close);
            this.optionsButton = this.FindViewById<IconTextView>(Resource.Id.window_options);

            this.SetLocation(WindowLocation.FreeFlow);

            this.compressExpandButton.ConfigureAsyncButtonHandlers(this.mainActivity, null, this.OnCompressExpandButtonClick);
            this.closeButton.ConfigureAsyncButtonHandlers(this.mainActivity, null, this.OnCloseButtonClick);
            this.minimizeButton.ConfigureAsyncButtonHandlers(this.mainActivity, null, this.OnMinimizeButtonClick);
            this.optionsButton.ConfigureAsyncButtonHandlers(this.mainActivity, null, this.OnOptionsButtonClick);

            this.Touch += this.WindowsViewLayout_Touch;
            
            // The colours are applied once, blocking, before subscribing, so the frame is themed
            // before any settings change arrives.
            this.WinXSettingsChangedAsync().Wait();

            this.mainActivity.LauncherSettings.TransparencyChanged += this.WinXSettingsChangedAsync;
            this.mainActivity.LauncherSettings.ThemeColorChanged += this.WinXSettingsChangedAsync;
        }

        /// <summary>
        /// The optional parameters let this run both as a direct call and as the handler for the
        /// two settings events. The background must be a GradientDrawable; its gradient runs from
        /// white into the theme colour at the chosen transparency.
        /// </summary>
        private async Task WinXSettingsChangedAsync(object sender = null, EventArgs e = null)
        {
            await Task.Delay(0);
            var settings = this.mainActivity.LauncherSettings;
            var color = ThemeColorData.ThemeColors[settings.ThemeColor].GetTranslucentColor(settings.TransparencyPercentage);
            ((GradientDrawable) this.Background).SetColors(new int[] { (int) Color.White, (int) color, (int) color });
        }

        /// <summary>
        /// Down activates the window, Move drags or resizes it, and Up ends the drag.
        /// </summary>
        private void WindowsViewLayout_Touch(object sender, View.TouchEventArgs e)
        {
            if (e.Event.Action == MotionEventActions.Down)
            {
                this.mainActivity.UpdateDynamicViewsVisibility(true, null, ViewVisibilityEnum.Invisible);
                this.mainActivity.WindowsManager.BringWindowToFront(this);
            }
            else if (e.Event.Action == MotionEventActions.Move)
            {
                this.resizing = true;
                this.MoveOrResize((int) e.Event.RawX, (int) e.Event.RawY);
            }
            else if (e.Event.Action == MotionEventActions.Up)
            {
                if (this.resizing)
                {
                    // Any drag turns a snapped or full-screen window into FreeFlow at its dragged
                    // geometry.
                    this.SetLocation(WindowLocation.FreeFlow);
                    this.resizing = false;
                    // When the window was already FreeFlow, SetLocation returns early without
                    // raising, so this call makes sure listeners hear about every finished drag.
                    this.InvokeResizedEvent();
                }

                // Clearing the pointer makes the next drag start from its own first position
                // instead of jumping by the gap since the last one.
                this.oldCurserX = null;
                this.oldCurserY = null;
            }
        }

        /// <summary>
        /// Takes raw screen coordinates. The edge region hit decides whether the whole window moves
        /// or a single side follows the pointer.
        /// </summary>
        private void MoveOrResize(int newX, int newY)
        {
            var touchLocation = this.GetTouchLocation(newX, newY);

            switch (touchLocation)
            {
                case TouchLocation.None:
                    break;
                case TouchLocation.Top:
                    // Moves by the pointer's change since the last event and keeps the current
                    // laid-out size. With the pointer going from (300, 50) to (310, 45) and the
                    // start corner at (100, 40), the new start is (110, 35).
                    if (this.oldCurserX.HasValue && this.oldCurserY.HasValue)
                    {
                        var x = (newX - this.oldCurserX.Value) + this.StartPosition.X;
                        var y = (newY - this.oldCurserY.Value) + this.StartPosition.Y;
                        this.TrySetPosition(new Point(x, y), new Point(x + base.Width, y + base.Height));
                    }

                    this.oldCurserX = newX;
                    this.oldCurserY = newY;

                    break;
                case TouchLocation.Left:
                    // Side resizes put the dragged edge exactly at the pointer coordinate and keep
                    // the other three edges.
                    this.TrySetPosition(new Point(newX, this.StartPosition.Y), this.EndPosition);
                    break;
                case TouchLocation.Right:
                    this.TrySetPosition(this.StartPosition, new Point(newX, this.EndPosition.Y));
                    break;
                case TouchLocation.Bottom:
                    this.TrySetPosition(this.StartPosition, new Point(this.EndPosition.X, newY));
                    break;
            }
        }

        /// <summary>
        /// Full-screen windows report no edge, so they cannot be dragged until they leave full
        /// screen.
        /// </summary>
        private TouchLocation GetTouchLocation(int newX, int newY)
        {
            var constants = this.mainActivity.DeviceConstants;
            if (this.Location == WindowLocation.FullScreen)
            {
                return TouchLocation.None;
            }

            // The top and bottom bands only count when the pointer is strictly between the left
            // and right edges. Top is tested first and uses the move proximity, while the other
            // three edges use the resize proximity.
            if (newX > this.StartPosition.X && newX < this.EndPosition.X)
            {
                if (Math.Abs(newY - this.StartPosition.Y) < constants.WindowMoveZoneProximity)
                {
                    return TouchLocation.Top;
                }

                if (Math.Abs(newY - this.EndPosition.Y) < constants.WindowResizeZoneProximity)
                {
                    return TouchLocation.Bottom;
                }
            }

            // With corners (100, 200)-(500, 800) and a resize proximity of 30, a touch at (490,
            // 500) is 10 from the right edge and yields Right. A touch exactly on a corner fails
            // both strict span tests and yields None.
            if (newY > this.StartPosition.Y && newY < this.EndPosition.Y)
            {
                if (Math.Abs(newX - this.StartPosition.X) < constants.WindowResizeZoneProximity)
                {
                    return TouchLocation.Left;
                }

                if (Math.Abs(newX - this.EndPosition.X) < constants.WindowResizeZoneProximity)
                {
                    return TouchLocation.Right;
                }
            }

            return TouchLocation.None;
        }

        /// <summary>
        /// Active-window colours; BringBack restores the inactive grey set. The options button is
        /// not recoloured in either method.
        /// </summary>
        public override void BringToFront()
        {
            base.BringToFront();

            this.windowLogo.SetTextColor(Color.DarkGray);
            this.closeButton.SetTextColor(Color.White);
            this.compressExpandButton.SetTextColor(Color.White);
            this.minimizeButton.SetTextColor(Color.White);
        }

        /// <summary>
        /// A null or unrecognised window type adds nothing, and the window keeps its empty inner
        /// space.
        /// </summary>
        public async Task AddScenarioViewAsync(string childViewType)
        {
            await Task.Delay(0);

            if (childViewType != null)
            {
                switch (childViewType)
                {
                    case WindowsManager.PersonalizeWindow:
                        var personalizeView = new PersonalizeView(this.mainActivity);
                        this.ConfigureChildView(personalizeView, this.mainActivity.GetString(Resource.String.personalize), "{md_phonelink_setup #FF2800}");
                        break;
                    case WindowsManager.HelpPageWindow:
                        var helpPageView = new HelpPageView(this.mainActivity);
                        this.ConfigureChildView(helpPageView, this.mainActivity.GetString(Resource.String.help_title), "{md_help #FF2800}");
                        break;
                }
            }
        }

        /// <summary>
        /// The child is added to the inner space and stored before its Initialize call, so it
        /// receives a window that already holds it and shows its title. ChildWindow casts the
        /// stored view back to IWindow.
        /// </summary>
        private void ConfigureChildView(IWindow childView, string windowTitle, string icon)
        {
            this.windowSpace.AddView((View) childView);
            this.childView = (View) childView;
            this.SetWindowLogo(icon, windowTitle);
            childView.Initialize(this);
        }

        public void BringBack()
        {
            this.closeButton.SetTextColor(Color.LightGray);
            this.compressExpandButton.SetTextColor(Color.LightGray);
            this.minimizeButton.SetTextColor(Color.LightGray);
            this.windowLogo.SetTextColor(Color.LightGray);
        }

        private void InvokeResizedEvent()
        {
            this.WindowResized?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The saved corners are read before SetLocation replaces them. Expanding from FreeFlow
        /// (100, 100)-(600, 700) saves those corners. Collapsing then switches back to FreeFlow,
        /// which does not move the window, so the copies taken here put it back at (100, 100)-(600,
        /// 700). A snapped previous location is recomputed by SetLocation instead.
        /// </summary>
        private async Task OnCompressExpandButtonClick(MainActivity mainActivity, View button, int? currentViewId)
        {
            await Task.Delay(0);

            var startPosition = this.oldStartPosition;
            var endPosition = this.oldEndPosition;
            this.mainActivity.WindowsManager.BringWindowToFront(this);
            this.SetLocation(this.Location == WindowLocation.FullScreen ? this.oldLocation : WindowLocation.FullScreen);

            if (this.Location == WindowLocation.FreeFlow)
            {
                this.TrySetPosition(startPosition, endPosition);
            }
        }

        /// <summary>
        /// Unsubscribes from the settings events before removal, so theme and transparency changes
        /// stop reaching this window after it is closed.
        /// </summary>
        private async Task OnCloseButtonClick(MainActivity mainActivity, View button, int? currentViewId)
        {
            this.mainActivity.LauncherSettings.TransparencyChanged -= this.WinXSettingsChangedAsync;
            this.mainActivity.LauncherSettings.ThemeColorChanged -= this.WinXSettingsChangedAsync;
            this.childView.Visibility = ViewStates.Gone;
            this.mainActivity.WindowsManager.RemoveView(this);
            await Task.Delay(0);
        }

        private async Task OnMinimizeButtonClick(MainActivity mainActivity, View button, int? currentViewId)
        {
            await Task.Delay(0);
            this.mainActivity.WindowsManager.MinimizeView(this);
            // Gone also frees the window's layout space on the desktop while it is minimised.
            this.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// A new menu and a new handler subscription are created on every click.
        /// </summary>
        private async Task OnOptionsButtonClick(MainActivity mainActivity, View button, int? currentViewId)
        {
            await Task.Delay(0);
            var menu = new IconizedMenu(this.mainActivity, this.optionsButton);
            menu.MenuItemClicked += this.Menu_MenuItemClick;
            menu.Inflate(Resource.Menu.win_layout_options);

            this.DisablePopupMenuItemBasedOnCurrentLocation(menu);
            menu.Show();
        }

        /// <summary>
        /// Greys out the snap the window already has. FullScreen, FreeFlow and any other location
        /// leave every entry enabled.
        /// </summary>
        private void DisablePopupMenuItemBasedOnCurrentLocation(IconizedMenu menu)
        {
            switch (this.windowLocation)
            {
                case WindowLocation.TopLeft:
                    menu.DisableMenuItem(Resource.Id.popup_menu_bring_to_top_left);
                    break;
                case WindowLocation.Top:
                    menu.DisableMenuItem(Resource.Id.popup_menu_bring_to_top);
                    break;
                case WindowLocation.BottomLeft:
                    menu.DisableMenuItem(Resource.Id.popup_menu_bring_to_bottom_left);
                    break;
                case WindowLocation.Bottom:
                    menu.DisableMenuItem(Resource.Id.popup_menu_bring_to_bottom);
                    break;
                case WindowLocation.TopRight:
                    menu.DisableMenuItem(Resource.Id.popup_menu_bring_to_top_right);
                    break;
                case WindowLocation.BottomRight:
                    menu.DisableMenuItem(Resource.Id.popup_menu_bring_to_bottom_right);
                    break;
                case WindowLocation.Left:
                    menu.DisableMenuItem(Resource.Id.popup_menu_bring_to_left);
                    break;
                case WindowLocation.Right:
                    menu.DisableMenuItem(Resource.Id.popup_menu_bring_to_right);
                    break;
            }
        }

        /// <summary>
        /// The sender must be a PopupMenuItemControl. Each entry maps to one snap location, and ids
        /// without a case are ignored.
        /// </summary>
        private void Menu_MenuItemClick(object sender, EventArgs e)
        {
            PopupMenuItemControl item = (PopupMenuItemControl)sender;

            switch (item.ItemId)
            {
                case Resource.Id.popup_menu_bring_to_top_left:
                    this.SetLocation(WindowLocation.TopLeft);
                    break;
                case Resource.Id.popup_menu_bring_to_top_right:
                    this.SetLocation(WindowLocation.TopRight);
                    break;
                case Resource.Id.popup_menu_bring_to_left:
                    this.SetLocation(WindowLocation.Left);
                    break;
                case Resource.Id.popup_menu_bring_to_right:
                    this.SetLocation(WindowLocation.Right);
                    break;
                case Resource.Id.popup_menu_bring_to_bottom_left:
                    this.SetLocation(WindowLocation.BottomLeft);
                    break;
                case Resource.Id.popup_menu_bring_to_bottom_right:
                    this.SetLocation(WindowLocation.BottomRight);
                    break;
                case Resource.Id.popup_menu_bring_to_top:
                    this.SetLocation(WindowLocation.Top);
                    break;
                case Resource.Id.popup_menu_bring_to_bottom:
                    this.SetLocation(WindowLocation.Bottom);
                    break;
            }
        }
    }
}
