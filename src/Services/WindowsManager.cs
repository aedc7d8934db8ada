/*
 * Tracks the windows shown inside the launcher's desktop and their pegs in the taskbar tray.
 * Windows are grouped by type in windowsList, and each peg is mapped to its window in
 * pegToWindowDictionary, so a peg click can find its window and a removal can clean up both. At
 * most one window is active: BringWindowToFront pushes the previous window back and marks the new
 * peg, while minimizing or removing the active window clears that mark. After pegs are added or
 * removed, the width left for the system tray is recomputed from the tray's position and width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;

namespace Com.TalmeRex.Launcher.Windows10.Services
{
    public class WindowsManager
    {
        public int DesktopWidth => desktopView.Width;
        /// <summary>
        /// The taskbar's height is subtracted, so this is the height windows can use; both values
        /// read live view sizes and are 0 before layout.
        /// </summary>
        public int DesktopHeight => desktopView.Height - taskbarView.Height;

        /// <summary>
        /// Each window type key must also be listed in windowTypes in the constructor, because
        /// windowsList lookups throw for a type that has no entry.
        /// </summary>
        public const string PersonalizeWindow = "WinXLauncher.Personalize.Window";
        public const string HelpPageWindow = "WinXLauncher.HelpPage.Window";
        
        private readonly IList<string> windowTypes;
        private WindowsViewLayout activeView = null;
        private readonly Dictionary<string, List<WindowsViewLayout>> windowsList;
        private readonly Dictionary<WindowPegControl, WindowsViewLayout> pegToWindowDictionary;
        private readonly MainActivity mainActivity;
        private readonly DesktopView desktopView;
        private readonly WindowsTaskBarLayout taskbarView;
        private readonly LinearLayout windowPegsTray;
        /// <summary>
        /// The peg currently drawn as active; null when no window is active.
        /// </summary>
        private WindowPegControl activePegView;

        public WindowsManager(MainActivity mainActivity)
        {
            windowTypes = new List<string>()
            {
                PersonalizeWindow,
                HelpPageWindow
            };

            this.mainActivity = mainActivity;
            windowsList = new Dictionary<string, List<WindowsViewLayout>>();
            // Every known type gets an empty list up front, so indexing by type later never
            // misses.
            foreach (string windowType in windowTypes)
            {
                windowsList.Add(windowType, new List<WindowsViewLayout>());
            }

            // These lookups run once, so the manager must be built after the activity's content
            // view is set, or they return null.
            desktopView = this.mainActivity.FindViewById<DesktopView>(Resource.Id.desktop_layout);
            taskbarView = this.mainActivity.FindViewById<WindowsTaskBarLayout>(Resource.Id.layout_winTaskBar);
            windowPegsTray = this.mainActivity.FindViewById<LinearLayout>(Resource.Id.pegs_container_layout);

            pegToWindowDictionary = new Dictionary<WindowPegControl, WindowsViewLayout>();
        }

        public void ReOrientWindows()
        {
            foreach (List<WindowsViewLayout> layouts in windowsList.Values)
            {
                // All is used here only to walk the list; the lambda always returns true, so every
                // window is visited.
                layouts.All((t) =>
                {
                    t.ReOrientWindow();
                    return true;
                });
            }

            AdjustSystemTrayWidth();
        }

        public async Task CreateNewWindowAsync(string windowType)
        {
            // First thing:
            Utilities.UpdateDynamicViewsVisibility(mainActivity, true);

            WindowsViewLayout view;
            // For a type that already has a window and is not multi-instance, the existing window
            // is brought forward instead of creating another.
            bool shouldCreateNewInstance = ShouldCreateNewInstance(windowType, out view);
            if (!shouldCreateNewInstance)
            {
                MakeCorrespondingWindowViewVisible(view.PegView);
                return;
            }

            // Create a new app window and start it in full screen mode
            WindowsViewLayout windowView = (WindowsViewLayout)mainActivity.LayoutInflater.Inflate(Resource.Layout.WindowsView_layout, null);
            windowView.Initialize(windowType);
            windowView.SetLocation(WindowLocation.FullScreen);
            desktopView.AddView(windowView);        // Adding, here, takes care of loading and resizing the control's desktop display frame; important for the next bit.
            await windowView.AddScenarioViewAsync(windowType);

            // Add the new app window to the window tracking list
            windowsList[windowType].Add(windowView);

            // Create a new window peg
            WindowPegControl peg = new WindowPegControl(mainActivity);
            // The peg gets this manager and the window's icon.
            peg.Initialize(this, windowView.Icon);

            // Add the window peg to the window pegs tray
            windowPegsTray.AddView(peg);

            // Place both the app window and its peg into the dictionary to detemine act of bringing the correct window forward later
            pegToWindowDictionary.Add(peg, windowView);

            // Connect the peg with its corresponding window
            windowView.PegView = peg;

            // Adjust taskbar system tray width
            BringWindowToFront(windowView);
            // The -1 takes one peg margin off the clock area, e.g. desktop width 1080, tray at x
            // 200 with width 300 and margin 8 gives 1080 - 200 - 300 - 8 = 572.
            AdjustSystemTrayWidth(-1);
        }

        private bool ShouldCreateNewInstance(string windowType, out WindowsViewLayout view)
        {
            List<WindowsViewLayout> list = windowsList[windowType];
            view = null;
            if (list == null || list.Count == 0)
            {
                return true;
            }

            view = list[0];
            // Only the first window's mode is read, so all windows of one type share that
            // decision.
            return view.ChildWindow.WindowMode == WindowMode.MultiInstance;
        }

        public void BringWindowToFront(WindowsViewLayout windowView)
        {
            // Minimize active window if necessary
            if (activeView != null && activeView != windowView)
            {
                // The previous window is pushed back only when it differs from the new one;
                // re-fronting the active window leaves it as it is.
                activeView.BringBack();
            }

            // Bring window to front
            windowView.Visibility = ViewStates.Visible;
            // BringToFront reorders it within the desktop so that it draws above the other
            // windows.
            windowView.BringToFront();
            activeView = windowView;

            SetActiveWindowPeg(windowView.PegView);
        }

        public void MakeCorrespondingWindowViewVisible(WindowPegControl windowPegLayout)
        { 
            // The dictionary indexer throws KeyNotFoundException for a peg that is no longer
            // tracked.
            WindowsViewLayout window = pegToWindowDictionary[windowPegLayout];
            BringWindowToFront(window);
        }

        internal void RemoveView(WindowPegControl windowPegLayout)
        {
            WindowsViewLayout windowView = pegToWindowDictionary[windowPegLayout];
            RemoveView(windowView);
        }

        internal void RemoveView(WindowsViewLayout windowsViewLayout)
        {
            if (windowsViewLayout == null)
            {
                return;
            }

            // Remove this app from the app window tracking list
            windowsList[windowsViewLayout.WindowType].Remove(windowsViewLayout);

            // Close AKA, remove the window from the desktop
            desktopView.RemoveView(windowsViewLayout);

            // Locate the correct peg
            WindowPegControl peg = windowsViewLayout.PegView;
            pegToWindowDictionary.Remove(peg);

            // Remove peg from pegs tray
            windowPegsTray.RemoveView(peg);

            // The active mark is cleared only when the removed window's peg held it.
            if (activePegView == peg)
            {
                SetActiveWindowPeg(null);
            }

            // Adjust taskbar system tray width
            AdjustSystemTrayWidth(1);
        }

        void AdjustSystemTrayWidth(int adjustment = 0)
        {
            int pegMargin = (int)mainActivity.Resources.GetDimension(Resource.Dimension.window_peg_maring);
            // The adjustment is counted in peg margins, e.g. -1 with a margin of 8 becomes -8
            // pixels.
            adjustment = adjustment * pegMargin;
            int x = (int)windowPegsTray.GetX();
            int width = windowPegsTray.Width;
            // The clock area is what is left of the desktop width to the right of the peg tray,
            // plus the adjustment.
            int systemClockWidth = DesktopWidth - x - width + adjustment;
            taskbarView.AdjustSystemTrayWidth(systemClockWidth);
        }

        void SetActiveWindowPeg(WindowPegControl peg)
        {
            // The old peg is cleared before the new one is set, so at most one peg is marked;
            // passing null only clears.
            if (activePegView != null)
                activePegView.Active = false;

            if (peg != null)
                peg.Active = true;

            activePegView = peg;
        }

        internal void MinimizeView(WindowPegControl windowPegLayout)
        {
            WindowsViewLayout windowView = pegToWindowDictionary[windowPegLayout];
            MinimizeView(windowView);
        }

        internal void MinimizeAllWindows()
        {
            foreach (List<WindowsViewLayout> layouts in windowsList.Values)
            {
                layouts.All((t) =>
                {
                    // Every window of every type is hidden; the pegs stay in the tray.
                    MinimizeView(t);
                    return true;
                });
            }
        }

        public void ShowDesktop()
        {
            IconizedMenu.CurrentMenu?.DismissMenu();
            MinimizeAllWindows();
            Utilities.UpdateDynamicViewsVisibility(mainActivity, true);
        }

        internal void MinimizeView(WindowsViewLayout windowView)
        {
            // Gone rather than Invisible, so a minimized window takes no layout space.
            windowView.Visibility = ViewStates.Gone;

            // Determine if the view being taken down belongs to the active peg.
            // If it does, remove its active state.
            WindowPegControl windowPegLayout = pegToWindowDictionary.Where(p => p.Value == windowView).Select(p => p.Key).FirstOrDefault();
            if (windowPegLayout != null && activePegView == windowPegLayout)
            {
                SetActiveWindowPeg(null);
            }
        }
    }
}
