using System.IO;
using System.Linq;
using Xunit;
using static Launcher.Tests.DeviceRun;

namespace Launcher.Tests
{
    /// <summary>Jobs 1-5: start, start menu, desktop tiles and their cell rules, pinning.</summary>
    public class DesktopTests
    {
        const string TaskbarAndTray = "start_button search_button network_info_button wifi_button volume_button location_button battery_button languages_button notifications_button";

        [Fact]
        public void LauncherStartsOnTheDesktopWithTaskbarClockAndThePermissionRequest()
        {
            // No data folder is passed, so the device makes a new empty one and the launcher
            // starts with nothing saved.
            string output = Run("dump");

            Assert.Contains("permissions 0: android.permission.ACCESS_COARSE_LOCATION android.permission.ACCESS_FINE_LOCATION", output);
            Assert.Contains("DesktopView #desktop_layout bg=#FF0063B1", output);
            Assert.Contains("PagerTabStrip #pagerTabStrip", output);
            // No page until a tile lands: the strip shows no title.
            Assert.DoesNotContain("\"Desktop", output);
            Assert.Contains("WindowsTaskBarLayout #layout_winTaskBar", output);
            foreach (string id in TaskbarAndTray.Split(' '))
            {
                // The trailing space makes each id match whole, so an id that only begins a longer
                // id's name does not count.
                Assert.Contains("#" + id + " ", output);
            }
            Assert.Matches("#clock_text \"[0-9]{2}:[0-9]{2}\"", output);
            Assert.DoesNotContain("ViewLayout #", output);
        }

        [Fact]
        public void StartMenuListsAppsSortedAndLaunchesThem()
        {
            string output = Run("tap start_button\ndump listView\ntap text:Maps");

            // Split('"')[1] takes the text inside the first pair of quotes: a line ending in
            // #appItemLabel "Maps" gives Maps.
            var labels = Lines(output, "#appItemLabel").Select(l => l.Split('"')[1]);
            // The labels must come in this exact order, which is alphabetical.
            Assert.Equal(new[] { "Calculator", "Camera", "Chrome", "Gmail", "Maps", "Messaging" }, labels);
            Assert.Contains("activity: android.intent.action.MAIN com.google.android.apps.maps", output);
        }

        [Fact]
        public void AddedAppTakesTheFirstFreeCellIsHighlightedWhenAddedAgainAndIsKept()
        {
            string data = NewDataDir();
            // Chrome, Gmail and Maps take columns 0, 1 and 2 of page 1; the wait lets the looper
            // run what the adds queued before the long tap, and Gmail is then sent to the next
            // desktop.
            string output = Run(Add("Chrome") + Add("Gmail") + Add("Maps") + "wait 1500\nlongtap text:Gmail\ntap IncrementDesktop\ndump viewPager", data);
            // After Gmail leaves, the dumped page 1 holds a single tile at 0,0, which is Chrome's.
            Assert.Single(Lines(output, "DesktopAppControl 0,0"));
            Assert.DoesNotContain("\"Gmail\"", output.Substring(output.LastIndexOf("LauncherViewPager")));

            // Adding Gmail again adds nothing and shows the page that holds it.
            output = Run(Add("Gmail") + "dump viewPager", data);
            string pager = output.Substring(output.LastIndexOf("LauncherViewPager"));
            Assert.Contains("\"Desktop 2\"", pager);
            Assert.Single(Lines(pager, "\"Gmail\""));

            output = Run("dump viewPager", data);
            // A new start with the same data shows Maps still in column 2 (x = 2 × 270 = 540):
            // Gmail's cell 1 stays empty and nothing shifts into it.
            Assert.Equal(new[] { "DesktopAppControl 0,0 120x120", "DesktopAppControl 540,0 120x120" }, Lines(output, "DesktopAppControl"));
            Assert.Contains("\"Maps\"", output);
        }

        [Fact]
        public void DesktopTileLaunchesAndItsMenuRemovesPinsAndUninstalls()
        {
            string data = NewDataDir();
            // After the uninstall item the long tap on Chrome must still find a shown tile, or the
            // run would print an error and fail; only RemoveContextMenuItem takes the tile away.
            string output = Run(Add("Chrome") + "tap text:Chrome\nlongtap text:Chrome\ndump\ntap pinAppToTaskbar\n"
                + "longtap text:Chrome\ntap UninstallContextMenuItem\nlongtap text:Chrome\ntap RemoveContextMenuItem\ndump viewPager", data);

            Assert.Contains("activity: android.intent.action.MAIN com.android.chrome", output);
            // A tile alone on page 1 is offered neither the previous nor the next desktop.
            Assert.Contains("#RemoveContextMenuItem", output);
            Assert.DoesNotContain("#DecrementDesktop", output);
            Assert.DoesNotContain("#IncrementDesktop", output);
            Assert.Contains("activity: android.intent.action.DELETE package:com.android.chrome", output);
            Assert.DoesNotContain("\"Chrome\"", output.Substring(output.LastIndexOf("LauncherViewPager")));
            // In a later run no shown view holds the text Chrome, yet the taskbar pin made before
            // the removal remains.
            output = Run("dump viewPager\ntap start_button\ndump pinnedAppsContainer", data);
            Assert.DoesNotContain("\"Chrome\"", output);
            Assert.Contains("PinnedAppControl", output);
        }

        [Fact]
        public void PreviousDesktopMovesATileBackToPageOne()
        {
            // Chrome holds cell 0,0 and Gmail goes to page 2; adding Gmail again shows page 2,
            // where its menu offers the previous desktop.
            string output = Run(Add("Chrome") + Add("Gmail") + "wait 1500\nlongtap text:Gmail\ntap IncrementDesktop\n"
                + Add("Gmail") + "wait 1500\nlongtap text:Gmail\ndump\ntap DecrementDesktop\nhome\nhome\ndump viewPager");

            Assert.Contains("#DecrementDesktop", output);
            string pager = output.Substring(output.LastIndexOf("LauncherViewPager"));
            Assert.Contains("\"Desktop 1\"", pager);
            // Back on page 1 Gmail lands at column 1, x = 1 × 270 = 270, beside Chrome.
            Assert.Contains("DesktopAppControl 270,0", pager);
        }

        [Fact]
        public void DraggedTileSnapsToTheCellUnderItOrAFreeNeighbourAndIsSaved()
        {
            string data = NewDataDir();
            // Cells are 1080/4 = 270 wide and (1920 - 144 - 96)/5 = 336 high.
            // Dropped on Maps (cell 2,0), Chrome takes the first free neighbour: 1,0 is Gmail's, so 1,1.
            string output = Run(Add("Chrome") + Add("Gmail") + Add("Maps") + "wait 1500\ndrag text:Chrome 540 0\n"
                + "wait 1500\ndrag text:Gmail 290 350\ndump viewPager", data);
            var expected = new[] { "270,336", "540,336", "540,0" };
            // Gmail dropped at 290,350 falls in cell 1,1 (290 / 270 = 1, 350 / 336 = 1), which
            // Chrome now holds, so it ends at 2,1, that is 540,336; the order is Chrome, Gmail,
            // Maps.
            Assert.Equal(expected, Lines(output, "DesktopAppControl").Select(l => l.Split(' ')[1]));

            // A new start with the same data shows the same three places, so the drops were saved.
            Assert.Equal(expected, Lines(Run("dump viewPager", data), "DesktopAppControl").Select(l => l.Split(' ')[1]));
        }

        [Fact]
        public void NewTilesOverflowToTheNextPageAndFewerColumnsClampTilesToTheLastOne()
        {
            string data = NewDataDir();
            // A 2 x 2 grid: the fifth app finds no cell on page 1 and opens page 2.
            string output = Run(OpenPersonalize + "seek gridXCellCountBar 0\nseek gridYCellCountBar 0\ntap window_close\n"
                + string.Concat(new[] { "Calculator", "Camera", "Chrome", "Gmail", "Maps" }.Select(Add)) + Add("Maps") + "dump viewPager\n"
                + "wait 1500\nlongtap text:Maps\ntap DecrementDesktop", data);
            string pager = output.Substring(output.LastIndexOf("LauncherViewPager"));
            Assert.Contains("\"Desktop 2\"", pager);
            Assert.Equal(new[] { "DesktopAppControl 0,0 120x120" }, Lines(pager, "DesktopAppControl"));
            // Page 1 is full, so Maps cannot move back.
            Assert.Contains("toast: This is already the first desktop.", output);

            // Moved on to a full page 2, Chrome goes on to page 3 and can be removed from there.
            output = Run(Add("Messaging") + string.Concat(new[] { "Calculator", "Camera" }.Select(l => $"wait 1500\nlongtap text:{l}\ntap IncrementDesktop\nhome\nhome\n"))
                + "wait 1500\nlongtap text:Chrome\ntap IncrementDesktop\n" + Add("Chrome") + "dump viewPager\nwait 1500\nlongtap text:Chrome\ntap RemoveContextMenuItem", data);
            pager = output.Substring(output.LastIndexOf("LauncherViewPager"));
            Assert.Contains("\"Desktop 3\"", pager);
            Assert.Equal(new[] { "DesktopAppControl 0,0 120x120" }, Lines(pager, "DesktopAppControl"));

            // Three columns and three apps in a row, then two: the third is clamped to column 1, onto
            // Camera; the next start finds it a free cell.
            data = NewDataDir();
            output = Run(OpenPersonalize + "seek gridXCellCountBar 1\ntap window_close\n" + Add("Calculator") + Add("Camera") + Add("Chrome")
                + OpenPersonalize + "seek gridXCellCountBar 0\ntap window_close\ndump viewPager", data);
            // With two columns each is 1080 / 2 = 540 wide, so column 1 gives x 540 for both
            // Camera and the clamped Chrome.
            Assert.Equal(new[] { "0,0", "540,0", "540,0" }, Lines(output, "DesktopAppControl").Select(l => l.Split(' ')[1]));
            // On the next start Chrome is given the free cell 0,1, at y 336.
            Assert.Equal(new[] { "0,0", "540,0", "0,336" }, Lines(Run("dump viewPager", data), "DesktopAppControl").Select(l => l.Split(' ')[1]));

            // A stored tile beyond the columns is clamped to the last one and keeps its row.
            data = NewDataDir();
            // The stored tile asks for column 6, row 2; with the default four columns it is
            // clamped to column 3, x = 3 × 270 = 810, and row 2 gives y = 2 × 336 = 672.
            File.WriteAllText(Path.Combine(data, "MainActivity.json"), "{\"SavedToLocalStorage\": \"True\", \"desktopApps\": [\"{\\\"GridX\\\":6,\\\"GridY\\\":2,\\\"SpanX\\\":1,\\\"SpanY\\\":1,\\\"PackageName\\\":\\\"com.android.chrome\\\"}\"]}");
            // This start runs no commands; the place is read in the following run, which starts
            // from what the app stored.
            Run("", data);
            Assert.Equal(new[] { "DesktopAppControl 810,672 120x120" }, Lines(Run("dump viewPager", data), "DesktopAppControl"));
        }

        [Fact]
        public void PinnedAppsShowInTheStartMenuUnpinAndLockPinningDisablesBoth()
        {
            string output = Run("tap start_button\nlongtap text:Camera\ntap pinAppToTaskbar\ndump pinnedAppsContainer\n"
                + "longtap appIcon\ntap menu_unPinApp\ndump pinnedAppsContainer");
            // Splitting on the container's dump header gives the text before the first dump at
            // [0], the first dump at [1] and the second at [2].
            var dumps = output.Split("LinearLayout #pinnedAppsContainer");
            Assert.Contains("PinnedAppControl", dumps[1]);
            Assert.DoesNotContain("PinnedAppControl", dumps[2]);

            // Locked: Chrome cannot be pinned, nor Camera unpinned.
            output = Run("tap start_button\nlongtap text:Camera\ntap pinAppToTaskbar\ntap personalize_button\ncheck lockPinningAppsSwitch on\ntap window_close\n"
                + "tap start_button\nlongtap text:Chrome\ntap pinAppToTaskbar\nlongtap appIcon\ntap menu_unPinApp\ndump pinnedAppsContainer");
            // Only Camera's pin remains: Chrome was not pinned and Camera was not unpinned.
            Assert.Single(Lines(output, "PinnedAppControl"));
        }

        internal const string OpenPersonalize = "tap start_button\ntap personalize_button\n";

        /// <summary>Adds an app to the desktop from the start menu's app menu.</summary>
        internal static string Add(string label) => $"tap start_button\nlongtap text:{label}\ntap addToDesktop\n";
    }
}
