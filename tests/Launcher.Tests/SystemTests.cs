/*
 * Checks package changes, search, notification badges, system broadcasts and background services
 * through scripted device runs. Some runs share a directory from NewDataDir, so a later Run sees
 * what an earlier one saved. Output is split on layout headers to isolate single dumps.
 */
using System.Diagnostics;
using Xunit;
using static Launcher.Tests.DesktopTests;
using static Launcher.Tests.DeviceRun;

namespace Launcher.Tests
{
    /// <summary>Jobs 6, 7, 19, 20, 24: packages, search, badges, system alerts, background services.</summary>
    public class SystemTests
    {
        /// <summary>
        /// Opens the start menu, long-taps the Notes entry and pins it to the taskbar, so Notes has
        /// to be installed first.
        /// </summary>
        const string PinNotes = "tap start_button\nlongtap text:Notes\ntap pinAppToTaskbar\n";

        [Fact]
        public void InstalledAppIsFreshAndListedUntilClearedAndUninstallRemovesItEverywhere()
        {
            string output = Run("install com.example.notes Notes\ntap start_button\ndump freshAppsLayout\ndump listView\n"
                + "tap clearAllLink\ndump startViewLayout\ntap start_button\ntap search_button\ndump listViewSearchResults");
            // The text before the listView dump holds the freshAppsLayout dump, so Notes shows up
            // both as a fresh app and in the full list.
            Assert.Contains("#appLabelText \"Notes\"", output.Split("ListView #listView")[0]);
            Assert.Contains("#appItemLabel \"Notes\"", output.Split("ListView #listView")[1]);
            // The piece after the first start view header is the dump taken after clearAllLink,
            // which no longer holds the fresh section.
            Assert.DoesNotContain("#freshAppsLayout", output.Split("WindowsStartViewLayout")[1]);
            Assert.Contains("#appItemLabel \"Notes\"", output.Split("#listViewSearchResults")[1]);

            string data = NewDataDir();
            // Notes gets a desktop tile and a taskbar pin before the uninstall, so the dumps check
            // that both places are emptied.
            output = Run("install com.example.notes Notes\n" + Add("Notes") + PinNotes + "uninstall com.example.notes\n"
                + "dump viewPager\ndump startViewLayout", data);
            Assert.DoesNotContain("Notes", output);
            Assert.DoesNotContain("PinnedAppControl", output);
            // A new Run on the same data directory shows that the desktop tile's removal was also
            // saved.
            Assert.DoesNotContain("DesktopAppControl", Run("dump viewPager", data));
        }

        [Fact]
        public void SwitchedOffAppsUpdateViewKeepsInstalledAppsOutOfTheFreshSection()
        {
            // With the apps update switch off, the install still lists Notes but adds no fresh
            // section.
            string output = Run(OpenPersonalize + "check appsViewEnableSwitch off\ninstall com.example.notes Notes\ntap start_button\ndump startViewLayout");

            Assert.DoesNotContain("#freshAppsLayout", output);
            Assert.Contains("#appItemLabel \"Notes\"", output);
        }

        [Fact]
        public void NotificationsOfKnownCategoriesBadgeEveryTileOfTheirApp()
        {
            // email and MSG both count toward the badge, so the upper-case MSG category is still
            // matched. weird is not counted, and the Chrome notification belongs to another app.
            string output = Run("install com.example.notes Notes\n" + Add("Notes") + PinNotes
                + "notify com.example.notes email hi\nnotify com.example.notes MSG again\nnotify com.example.notes weird x\n"
                + "notify com.android.chrome social y\ndump startViewLayout\ndump viewPager");

            // Desktop, pinned and fresh tiles: two counted notifications each, the unknown category ignored.
            Assert.Equal(3, Lines(output, "#appBadge \"2\"").Length);
            Assert.DoesNotContain("#appBadge \"3\"", output);
        }

        [Fact]
        public void SystemAlertsToastAndPlayASound()
        {
            string output = Run("broadcast android.intent.action.BATTERY_LOW\nbroadcast android.intent.action.ACTION_POWER_CONNECTED\n"
                + "broadcast android.intent.action.ACTION_POWER_DISCONNECTED");

            Assert.Contains("sound: ", output);
            Assert.Contains("toast: Battery is low.", output);
            Assert.Contains("toast: Device is charging.", output);
            Assert.Contains("toast: Power is disconnected.", output);
        }

        [Fact]
        public void BackgroundServicesSleepOnTheirOwnWorkerThreads()
        {
            var clock = Stopwatch.StartNew();
            // BackgroundService is started twice and BackgroundIntentService once. Run in turn on
            // the calling thread, that would be fifteen seconds of sleep.
            string output = Run("startservice BackgroundService\nstartservice BackgroundService\nstartservice BackgroundIntentService\ndump clock_text");

            Assert.Contains("service: BackgroundService", output);
            Assert.Contains("service: BackgroundIntentService", output);
            Assert.Contains("#clock_text", output);
            // Each start sleeps five seconds on its worker; the device answered without waiting.
            Assert.True(clock.ElapsedMilliseconds < 5000, clock.ElapsedMilliseconds + " ms");
        }

        [Fact]
        public void SearchFiltersAppsAndOpensTheBrowserWithTheEscapedQuery()
        {
            // One script covers filtering on "MA", web and store searches for "foo bar+", clearing
            // the text, a submit with no match and launching Camera from the results.
            string output = Run("tap search_button\ntype searchText MA\ndump searchViewLayout\ntap webSearch\ntap appStoreSearch\n"
                + "type searchText foo bar+\ntap webSearch\ntap appStoreSearch\ntype searchText \ndump searchViewLayout\n"
                + "submit searchText zzz\ntype searchText cam\ntap text:Camera");
            // Piece 1 is the dump after typing MA, and piece 2 is the dump after clearing the
            // text.
            string[] dumps = output.Split("SearchViewLayout #searchViewLayout");

            Assert.Contains("keyboard: shown", output);
            // MA matches Gmail and Maps, so the filter ignores case and matches inside names.
            Assert.Equal(new[] { "Gmail", "Maps" }, System.Array.ConvertAll(Lines(dumps[1], "#appItemLabel"), l => l.Split('"')[1]));
            Assert.Contains("#webSearch", dumps[1]);
            Assert.Contains("#appStoreSearch", dumps[1]);
            Assert.Contains("browser: https://www.google.com/search?q=MA\n", output);
            // The web search escapes the space as + and the plus as %2B, while the store search
            // below uses %20 for the space.
            Assert.Contains("browser: https://www.google.com/search?q=foo+bar%2B\n", output);
            Assert.Contains("browser: https://play.google.com/store/search?q=foo%20bar%2B\n", output);
            Assert.DoesNotContain("#webSearch", dumps[2]);
            Assert.DoesNotContain("#appStoreSearch", dumps[2]);
            // With the text cleared, the list shows six apps, against two for MA.
            Assert.Equal(6, Lines(dumps[2], "#appItemLabel").Length);
            Assert.Contains("toast: No app matches 'zzz'.", output);
            Assert.Contains("activity: android.intent.action.MAIN com.android.camera", output);
        }
    }
}
