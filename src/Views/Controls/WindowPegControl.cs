/*
 * Draws a taskbar button for one window and forwards its taps and long presses to a
 * WindowsManager. The constructor builds the views, but the manager and the icon arrive later
 * through Initialize. Initialize also attaches the handlers, so until it has run a tap does
 * nothing. Active changes the peg's look and decides which action a tap takes.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Services;
using JoanZapata.XamarinIconify.Widget;

namespace Com.TalmeRex.Launcher.Windows10.Views.Controls
{
    /// <summary>
    /// A window's peg in the taskbar: its icon over a bar that shows while the window is the
    /// active one. A tap minimizes the active window or brings another one to front; a long press
    /// closes the window.
    /// </summary>
    public class WindowPegControl : LinearLayout
    {
        private readonly MainActivity mainActivity;
        private WindowsManager windowsManager;
        private IconTextView iconView;
        private View activeIndicator;
        private bool active;

        public bool Active
        {
            get { return active; }
            set
            {
                // Invisible rather than Gone, so the bar keeps its height and the icon above
                // doesn't shift when the peg turns active or inactive.
                active = value;
                activeIndicator.Visibility = active ? ViewStates.Visible : ViewStates.Invisible;
                SetBackgroundColor(active ? Color.ParseColor("#33FFFFFF") : Color.Transparent);
            }
        }

        public WindowPegControl(MainActivity mainActivity) : base(mainActivity)
        {
            this.mainActivity = mainActivity;
            DrawViews();
        }

        private void DrawViews()
        {
            // Every peg gets this same id.
            Id = Resource.Id.window_peg;
            Orientation = Orientation.Vertical;
            int width = (int)Resources.GetDimension(Resource.Dimension.view_window_peg_width);
            int margin = (int)Resources.GetDimension(Resource.Dimension.window_peg_maring);
            var layoutParams = new LinearLayout.LayoutParams(width, ViewGroup.LayoutParams.MatchParent);
            layoutParams.SetMargins(margin, 0, margin, 0);
            LayoutParameters = layoutParams;

            // Zero height with weight 1 makes the icon take all the height the indicator leaves.
            iconView = new IconTextView(mainActivity)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 1)
            };
            iconView.Gravity = GravityFlags.Center;
            AddView(iconView);

            activeIndicator = new View(mainActivity)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)Resources.GetDimension(Resource.Dimension.view_window_peg_indicator_height))
            };
            activeIndicator.SetBackgroundColor(Color.White);
            AddView(activeIndicator);

            // Needs activeIndicator to exist, so it stays after the views are added.
            Active = false;
        }

        public void Initialize(WindowsManager windowsManager, string icon)
        {
            this.windowsManager = windowsManager;
            // Icon markup for Iconify, rendered by the IconTextView.
            iconView.Text = icon;
            Click += WindowPegControl_Click;
            LongClick += WindowPegControl_LongClick;
        }

        private void WindowPegControl_Click(object sender, EventArgs e)
        {
            if (Active)
            {
                windowsManager.MinimizeView(this);
            }
            else
            {
                windowsManager.MakeCorrespondingWindowViewVisible(this);
            }
        }

        private void WindowPegControl_LongClick(object sender, LongClickEventArgs e)
        {
            windowsManager.RemoveView(this);
            // Marks the long press handled, so a click doesn't also fire.
            e.Handled = true;
        }
    }
}
