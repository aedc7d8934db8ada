/*
 * Checks windows, Personalize, Help, widgets, the home press and rotation by dumping layouts after
 * scripted runs. Windows reduces each window line to its last two tokens, position and size, so
 * most checks compare lists of "x,y wxh" strings in dump order. Several tests share a data
 * directory between runs to prove that settings, widgets and orientation are saved and loaded
 * back. The traced sizes follow a 1080 x 1920 root with a 144-pixel taskbar.
 */
using System.IO;
using System.Linq;
using Xunit;
using static Launcher.Tests.DesktopTests;
using static Launcher.Tests.DeviceRun;

namespace Launcher.Tests
{
    /// <summary>Jobs 16-18 and 21-23: windows, Personalize, Help, widgets, home press and rotation.</summary>
    public class WindowTests
    {
        const string OpenHelp = "tap start_button\ntap help_button\n";

        /// <summary>
        /// Keeps the last two space-separated tokens of each window background line, so a line
        /// ending in 0,0 540x1776 yields "0,0 540x1776".
        /// </summary>
        static string[] Windows(string output) => Lines(output, "WindowsViewLayout bg=").Select(l => string.Join(' ', l.Split(' ')[^2..])).ToArray();

        [Fact]
        public void WindowsOpenWithPegsOnceEachAndMinimizeRestoreAndClose()
        {
            // Personalize is opened twice with Help in between. The later taps use the Personalize
            // peg's icon text to restore it, then long-tap it before closing.
            string output = Run(OpenPersonalize + OpenHelp + OpenPersonalize + "dump\ntap window_minimize\ndump layout_main\n"
                + "tap text:{md_phonelink_setup #FF2800}\ndump layout_main\nlongtap text:{md_phonelink_setup #FF2800}\ntap window_close\ndump layout_main");
            // Pieces 1 to 4 are the full dump and the three layout_main dumps taken after
            // minimize, restore and close.
            string[] dumps = output.Split("MainLayout #layout_main");

            // Two pegs for three opens: reopening Personalize adds no peg.
            Assert.Equal(2, Lines(dumps[1], "WindowPegControl").Length);
            // Personalize, opened again, is brought to the front: the last child of the desktop.
            Assert.Contains("Personalize\"", dumps[1].Split("WindowsViewLayout").Last());
            Assert.Single(Windows(dumps[2]));
            Assert.Equal(2, Windows(dumps[3]).Length);
            Assert.Empty(Windows(dumps[4]));
            Assert.Empty(Lines(dumps[4], "WindowPegControl"));
        }

        [Fact]
        public void SnapMenuPutsTheWindowOnEachHalfAndQuarterAndFullScreenToggles()
        {
            string[] items = { "left", "right", "top", "bottom", "top_left", "top_right", "bottom_left", "bottom_right" };
            // A dump follows each of the eight snap items. Then bottom_right is chosen again, and
            // full screen is toggled on and off.
            string output = Run(OpenPersonalize + string.Concat(items.Select(i => $"tap window_options\ntap popup_menu_bring_to_{i}\ndump\n"))
                + "tap window_options\ntap popup_menu_bring_to_bottom_right\ndump\ntap window_full_screen\ndump\ntap window_full_screen\ndump");

            // The desktop above the taskbar is 1080 x (1920 - 144) = 1776.
            Assert.Equal(new[] { "0,0 540x1776", "540,0 540x1776", "0,0 1080x888", "0,888 1080x888", "0,0 540x888", "540,0 540x888",
                "0,888 540x888", "540,888 540x888", "540,888 540x888", "0,0 1080x1776", "540,888 540x888" }, Windows(output));
            // The current position's item is disabled: the menu stays open.
            Assert.Contains("#popup_menu_bring_to_bottom_right", output.Split("540,888 540x888")[2]);
        }

        [Fact]
        public void TouchOnTheTopBandMovesTheWindowAndOnAnEdgeResizesIt()
        {
            string output = Run(OpenPersonalize + "tap window_options\ntap popup_menu_bring_to_right\n"
                + "touch window_title_bar 800 50 700 150\ndump\ntouch window_title_bar 800 900 700 1000\ndump\n"
                + "touch window_title_bar 990 900 1040 900\ndump\ntouch window_title_bar 700 1866 700 1500\ndump\n"
                + "touch window_title_bar 450 1000 300 1000\ndump\ntap window_full_screen\nrotate\ntap window_full_screen\ndump\n"
                + "rotate\ntap window_full_screen\ntouch window_title_bar 500 20 100 20\ndump");

            // The first Move of a drag only records the cursor, so the window follows 9 of 10 steps.
            // Leaving full screen after a rotation restores the window as it was.
            Assert.Equal(new[] { "450,90 540x1776", "450,90 540x1776", "450,90 590x1776", "450,90 590x1410", "300,90 740x1410", "300,90 740x1410", "0,0 1080x1776" },
                Windows(output));
        }

        [Fact]
        public void PersonalizeSettingsApplySaveAndStayAfterASecondRun()
        {
            string data = NewDataDir();
            string image = Path.Combine(data, "wall.png");
            // The 1234 zero bytes give the picked image a known size, which the wallpaper line
            // reports back.
            File.WriteAllBytes(image, new byte[1234]);
            // The result line answers the picture pick opened by selectWallpaperButton, passing
            // the image's file URI.
            string output = Run(Add("Chrome") + Add("Gmail") + OpenPersonalize
                + "seek transparencyBar 5\ntap themeColorLayout\ndump desktop_layout\nseek gridXCellCountBar 3\nseek gridYCellCountBar 0\n"
                + "check showDesktopTitleSwitch off\ncheck borderAroundAppLabelsSwitch on\ntap increaseAppSizeButton\ndump viewPager\n"
                + "check radioWallpaper on\ntap configureWallpaperButton\ntap themeColorLayout\ntap selectWallpaperButton\n"
                + $"result 1000 ok file://{image}\ndump", data);

            Assert.Contains("DesktopView #desktop_layout bg=#FF881798", output);
            // Seek 3 gives five columns, so Gmail sits at 1080/5 = 216, and one increase grows the
            // tiles from 120 to 144.
            Assert.Equal(new[] { "DesktopAppControl 0,0 144x144", "DesktopAppControl 216,0 144x144" }, Lines(output.Split("LauncherViewPager")[2], "DesktopAppControl"));
            Assert.DoesNotContain("PagerTabStrip", output.Split("LauncherViewPager")[2]);
            Assert.Contains("activity: android.settings.SETTINGS", output);
            Assert.Contains("activity: android.intent.action.PICK", output);
            Assert.Contains("wallpaper: 1234 bytes", output);
            string last = output.Split("FrameLayout 0,0 1080x1920").Last();
            // After a wallpaper is chosen, the last full dump shows the desktop background as
            // transparent.
            Assert.Contains("DesktopView #desktop_layout bg=#00000000", last);
            Assert.Contains("WindowsViewLayout bg=#FFFFFFFF/#7F2D7D9A/#7F2D7D9A", last);

            output = Run(OpenPersonalize + "dump", data);
            // Seek 5 reads as 50%, and grid seeks 3 and 0 read as 5 columns and 2 rows, so each
            // bar's position is offset from the value it shows.
            foreach (string kept in new[] { "\"Transparency: 50%\"", "\"Columns: 5\"", "\"Rows: 2\"", "#showDesktopTitleSwitch \"Show desktop titles\" 0",
                "#borderAroundAppLabelsSwitch \"Dark app labels\" checked", "#radioWallpaper \"Wallpaper\" checked", "DesktopAppControl 216,0 144x144",
                "WindowsViewLayout bg=#FFFFFFFF/#7F2D7D9A/#7F2D7D9A", "#decreaseAppSizeButton" })
            {
                Assert.Contains(kept, output);
            }
        }

        [Fact]
        public void AppSizeButtonsStepTheSampleAndHideAtTheLimits()
        {
            // Five taps take the sample from 120 to 240, which is 24 pixels a tap.
            string output = Run(OpenPersonalize + "dump appSampleContainer\n" + string.Concat(Enumerable.Repeat("tap increaseAppSizeButton\n", 5)) + "dump personaliseOptions");

            Assert.Contains("AppControl 0,0 120x120", output);
            // At the 120 minimum the decrease button is absent before the personaliseOptions dump,
            // and at 240 the increase button is gone from that dump.
            Assert.DoesNotContain("#decreaseAppSizeButton", output.Split("#personaliseOptions")[0]);
            Assert.Contains("AppControl 0,0 240x240", output);
            Assert.DoesNotContain("#increaseAppSizeButton", output.Split("#personaliseOptions")[1]);
        }

        [Fact]
        public void StoredSettingsOutOfRangeLoadAsTheirFallbacks()
        {
            string data = NewDataDir();
            // The settings value is itself a JSON string, hence the doubled escaping. The
            // out-of-range 12 columns, 1 row and size 999 load as 3, 3 and 120.
            File.WriteAllText(Path.Combine(data, "MainActivity.json"), "{\"settings\": \"{\\\"CellsCountX\\\":12,\\\"CellsCountY\\\":1,\\\"DesktopAppSize\\\":999}\"}");
            string output = Run(OpenPersonalize + "dump", data);
            Assert.Contains("\"Columns: 3\"", output);
            Assert.Contains("\"Rows: 3\"", output);
            Assert.Contains("AppControl 0,0 120x120", output);

            // 8 columns, 2 rows and 168 pixels are kept as stored, so they lie within the accepted
            // ranges.
            File.WriteAllText(Path.Combine(data, "MainActivity.json"), "{\"settings\": \"{\\\"CellsCountX\\\":8,\\\"CellsCountY\\\":2,\\\"DesktopAppSize\\\":168}\"}");
            output = Run(OpenPersonalize + "dump", data);
            Assert.Contains("\"Columns: 8\"", output);
            Assert.Contains("\"Rows: 2\"", output);
            Assert.Contains("AppControl 0,0 168x168", output);

            // Unparseable settings give 4 columns, unlike the 3 given for an out-of-range count
            // above.
            File.WriteAllText(Path.Combine(data, "MainActivity.json"), "{\"settings\": \"{not json\"}");
            Assert.Contains("\"Columns: 4\"", Run(OpenPersonalize + "dump", data));

            // A desktop colour beyond the list shows the first; choosing colour keeps it.
            File.WriteAllText(Path.Combine(data, "MainActivity.json"), "{\"settings\": \"{\\\"DesktopColor\\\":9,\\\"DesktopBackgroundType\\\":1}\"}");
            Assert.Contains("DesktopView #desktop_layout bg=#FF0063B1", Run(OpenPersonalize + "check radioColor on\ndump desktop_layout", data));
        }

        [Fact]
        public void HelpShowsEachQuestionCollapsedAndExpandsOnTap()
        {
            string output = Run(OpenHelp + "dump help_query_section\ntap text:How do I move a tile?\ndump help_query_section");
            // Piece 1 is the dump before tapping the question, and piece 2 is the dump after it.
            string[] dumps = output.Split("#help_query_section");

            // Five questions, no answer shown; the tapped one shows its answer.
            Assert.Equal(5, Lines(dumps[1], "{fa_chevron_right}").Length);
            Assert.Equal(5, Lines(dumps[1], "#buttonText").Length);
            Assert.Empty(Lines(dumps[1], "TextView \""));
            Assert.Single(Lines(dumps[2], "{fa_chevron_up}"));
            Assert.Single(Lines(dumps[2], "TextView \""));
        }

        [Fact]
        public void WidgetIsAddedAsATwoByTwoTileResizedMovedAndRemoved()
        {
            string data = NewDataDir();
            // result 2001 ok completes the widget pick. The touch from 100,100 to the same point
            // ends the move, and the data directory keeps the widget for the second run.
            string output = Run("tap start_button\ntap add_widget_button\nresult 2001 ok\ndump viewPager\ntap text:{ion_more #FFFFFF}\n"
                + "tap MenuItemIncrementX\ntap text:{ion_more #FFFFFF}\ntap Move\ndump viewPager\n"
                + "touch text:{ion_more #FFFFFF} 100 100 100 100\ndump viewPager", data);
            string[] dumps = output.Split("LauncherViewPager");

            Assert.Contains("activity: android.appwidget.action.APPWIDGET_PICK", output);
            // Portrait cells are 1080/4 = 270 wide and (1920 - 144 - 96)/5 = 336 high, so the new
            // 2 x 2 widget is 540 x 672, and one IncrementX makes it 810 wide.
            Assert.Contains("DesktopAppControl 0,0 540x672", dumps[1]);
            Assert.Contains("LauncherAppWidgetHostView", dumps[1]);
            Assert.Contains("\"Clock\"", dumps[1]);
            Assert.Matches("DesktopAppControl .*0,0 810x672", dumps[2]);
            // Move hides the widget's content until the next touch up.
            Assert.DoesNotContain("LauncherAppWidgetHostView", dumps[2]);
            Assert.Contains("LauncherAppWidgetHostView", dumps[3]);

            // The second run reloads the 810-wide widget, widens it to the full 1080, then tries
            // once more.
            output = Run("dump viewPager\ntap text:{ion_more #FFFFFF}\ntap MenuItemIncrementX\ntap text:{ion_more #FFFFFF}\n"
                + "tap MenuItemIncrementX\ndump\ntap RemoveContextMenuItem\ndump viewPager", data);
            dumps = output.Split("LauncherViewPager");
            Assert.Contains("DesktopAppControl 0,0 810x672", dumps[1]);
            // At the grid edge the wider item is disabled: the menu stays open.
            Assert.Matches("DesktopAppControl .*0,0 1080x672", dumps[2]);
            Assert.Contains("#MenuItemIncrementX", dumps[2]);
            Assert.DoesNotContain("DesktopAppControl", dumps[3]);
            // Removing the widget also rewrites appwidgets.json.
            Assert.DoesNotContain("\"1\"", File.ReadAllText(Path.Combine(data, "appwidgets.json")));
        }

        [Fact]
        public void HomeHidesPanelsAndMinimizesWindowsAndADoublePressGoesToPageOne()
        {
            // Adding Gmail again shows its page, Desktop 2.
            string output = Run(Add("Chrome") + Add("Gmail") + "wait 1500\nlongtap text:Gmail\ntap IncrementDesktop\n" + Add("Gmail")
                + OpenPersonalize + "tap start_button\nhome\ndump layout_main\nwait 1500\nhome\ndump pagerTabStrip\nhome\ndump pagerTabStrip");
            // The text before the first pagerTabStrip dump is the layout_main dump taken right
            // after the first home press.
            string main = output.Split("\nPagerTabStrip #pagerTabStrip")[0];

            Assert.Contains("\"Desktop 2\"", main);
            Assert.DoesNotContain("ViewLayout #", main);
            Assert.Empty(Windows(main));
            // One peg remains for the minimized Personalize window.
            Assert.Single(Lines(main, "WindowPegControl"));
            // Two presses 1.5 s apart stay on page 2; two within 1.4 s go to page 1.
            Assert.Equal(new[] { "Desktop 2", "Desktop 2", "Desktop 1" }, Lines(output, "TextView \"Desktop").Select(l => l.Split('"')[1]));
        }

        [Fact]
        public void RotationRelaysTilesAndSnappedWindowsAndSavesTheOrientation()
        {
            string data = NewDataDir();
            // Gmail is dragged 400 pixels down, more than one 336-pixel portrait row, before the
            // window is snapped right and the screen rotated.
            string output = Run(Add("Chrome") + Add("Gmail") + "drag text:Gmail 0 400\n" + OpenPersonalize
                + "tap window_options\ntap popup_menu_bring_to_right\nrotate\ndump", data);

            // Landscape: cells 1920/4 = 480 wide and (1080 - 144 - 96)/5 = 168 high; the desktop 1920 x 936.
            Assert.Equal(new[] { "DesktopAppControl 0,0 120x120", "DesktopAppControl 480,168 120x120" }, Lines(output, "DesktopAppControl"));
            // The right half of the 1920-wide landscape desktop starts at 1920/2 = 960.
            Assert.Equal(new[] { "960,0 960x936" }, Windows(output));
            // The orientation is written to MainActivity.json in the shared data directory.
            Assert.Contains("\"orientation\": \"Landscape\"", File.ReadAllText(Path.Combine(data, "MainActivity.json")));
        }
    }
}
