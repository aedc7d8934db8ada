/*
 * Drives the launcher through scripted device runs and checks the tray panels against the text
 * each run returns. Each test passes Run a newline-separated script of taps, permission answers,
 * broadcasts, waits and dumps. Some tests also pass a profile edited by plain string replacement.
 * The output is then split or filtered to reach the dump a check needs. Permission flows are
 * checked by matching the code in a "permissions N:" line with the grant or deny that answers it,
 * and settings shortcuts by the "activity:" lines they print.
 */
using Xunit;
using static Launcher.Tests.DeviceRun;

namespace Launcher.Tests
{
    /// <summary>Jobs 8-15: the tray panels, their permission flows and the data behind them.</summary>
    public class PanelTests
    {
        [Fact]
        public void BatteryPanelShowsChargeStateAndBrightnessAndRefreshesEveryTenSeconds()
        {
            // The 10.5 s wait lets one ten-second refresh pick up the unplugging. The second tap
            // on battery_button closes the panel before the last full dump.
            string output = Run("tap battery_button\ndump batteryViewLayout\ntap powerSaverButton\ntap brightnessButton\n"
                + "broadcast android.intent.action.ACTION_POWER_DISCONNECTED\nwait 10500\ndump batteryViewLayout\ntap battery_button\ndump");
            // Splitting on the panel header gives the text before the first panel dump, then one
            // piece per dump: piece 1 is the dump before unplugging and piece 2 the dump after it.
            string[] dumps = output.Split("BatteryViewLayout #batteryViewLayout");

            Assert.Contains("#batteryPercent \"87%\"", dumps[1]);
            Assert.Contains("#chargingStatus \"Plugged in, charging\"", dumps[1]);
            Assert.Contains("#batteryPercentIcon \"{mdi_battery_charging_80 #FFFFFF}\"", dumps[1]);
            Assert.Contains("#buttonText \"50%\"", dumps[1]);
            Assert.Contains("#powerSaverButton bg=#FF3A3A3A", dumps[1]);
            Assert.Contains("activity: android.settings.BATTERY_SAVER_SETTINGS", output);
            Assert.Contains("activity: android.settings.DISPLAY_SETTINGS", output);
            Assert.Contains("#chargingStatus \"Not charging\"", dumps[2]);
            // Three pieces mean exactly two battery dumps, so the final full dump, taken after the
            // closing tap, holds no battery panel.
            Assert.Equal(3, dumps.Length);

            // The profile edit flips only the power saver flag, so the button background changes
            // from #FF3A3A3A to #FF0078D7 and the extra power saver icon appears.
            output = Run("tap battery_button\ndump batteryViewLayout", profile: Profile(p => p.Replace("\"powerSaver\": false", "\"powerSaver\": true")));
            Assert.Contains("#powerSaverButton bg=#FF0078D7", output);
            Assert.Contains("#powerSaverIcon", output);
        }

        [Fact]
        public void CellPanelAsksForLocationThenShowsCarrierAndTheRegisteredCell()
        {
            // The first full dump is taken before the grant. 103 answers the location request
            // printed for this panel, and the signal button then opens the airplane mode settings.
            string output = Run("tap network_info_button\ndump\ngrant 103\ndump cellInfoViewLayout\ntap cellinfoview_button_signalstrength");

            Assert.Contains("permissions 103: android.permission.ACCESS_COARSE_LOCATION android.permission.ACCESS_FINE_LOCATION", output);
            // Hidden until the grant: only the dump after it holds the panel.
            Assert.Single(Lines(output, "#cellInfoViewLayout"));
            Assert.Contains("#cellinfoview_textview_carrier \"Carrier Lte\"", output);
            Assert.Contains("#buttonText \"30 asu, -90 dBm\"", output);
            Assert.Contains("activity: android.settings.AIRPLANE_MODE_SETTINGS", output);

            // With airplane mode on in the profile, the signal button takes the #FF0078D7
            // background, and the status reads airplane mode instead of a signal strength.
            output = Run("tap network_info_button\ngrant 103\ndump cellInfoViewLayout", profile: Profile(p => p.Replace("\"airplaneMode\": false", "\"airplaneMode\": true")));
            Assert.Contains("#cellinfoview_button_signalstrength bg=#FF0078D7", output);
            Assert.Contains("{md_airplanemode_active #FFFFFF}", output);
            Assert.Contains("\"Airplane mode on\"", output);
        }

        [Fact]
        public void PermissionAnswersReopenOnlyThePanelThatAsked()
        {
            // The start-up request (0) grants location to every panel but opens none.
            string output = Run("tap location_button\ndeny 101\ndump\ngrant 0\ndump\ntap network_info_button\ndump");
            // Each full dump starts with the root FrameLayout, so pieces 1 to 3 are the dumps
            // after deny 101, after grant 0 and after tapping the cell button.
            string[] dumps = output.Split("FrameLayout 0,0");

            Assert.DoesNotContain("ViewLayout #", dumps[1]);
            Assert.DoesNotContain("ViewLayout #", dumps[2]);
            Assert.Contains("CellInfoViewLayout #cellInfoViewLayout", dumps[3]);
            Assert.DoesNotContain("#locationViewLayout", dumps[3]);
            // The start-up grant already covers location, so the cell button opens its panel at
            // once without printing a new request 103.
            Assert.DoesNotContain("permissions 103", output);
        }

        [Fact]
        public void WifiPanelListsTheScannedNetworksByStrengthAndSecurityAndMarksTheConnectedOne()
        {
            // Levels on each side of the -60, -75 and -90 boundaries.
            string networks = "[{\"ssid\":\"HomeNet\",\"capabilities\":\"[WPA3-SAE]\",\"level\":-60},{\"ssid\":\"B\",\"capabilities\":\"[WPA2-EAP-CCMP]\",\"level\":-61},"
                + "{\"ssid\":\"C\",\"capabilities\":\"\",\"level\":-75},{\"ssid\":\"D\",\"capabilities\":\"[WEP]\",\"level\":-90},{\"ssid\":\"E\",\"capabilities\":\"[ESS]\",\"level\":-91}]";
            // The lazy Singleline regex replaces the profile's whole networks array, up to the
            // first closing bracket indented by four spaces, with the five networks above.
            string output = Run("tap wifi_button\ngrant 102\ndump wifiview",
                profile: Profile(p => System.Text.RegularExpressions.Regex.Replace(p, "\"networks\": \\[.*?\n    \\]", "\"networks\": " + networks,
                    System.Text.RegularExpressions.RegexOptions.Singleline)));

            Assert.Contains("permissions 102: ", output);
            Assert.Contains("#wifiCurrentNetwork \"Connected to HomeNet\"", output);
            // Traced from the levels: -60 is good, -61 and -75 are medium, -90 is weak and -91 has
            // no signal. The WPA3 and WPA2 capabilities read as WPA, while the empty string and
            // [ESS] read as open.
            Assert.Equal(new[] { "Good signal, secured (WPA), connected", "Medium signal, secured (WPA)", "Medium signal, open", "Weak signal, secured (WEP)", "No signal, open" },
                System.Array.ConvertAll(Lines(output, "signal,"), l => l.Split('"')[1]));
        }

        [Fact]
        public void VolumePanelSetsStreamVolumesAndOpensThePolicySettingsWithoutPolicyAccess()
        {
            string policy = Profile(p => p.Replace("\"notificationPolicyAccess\": false", "\"notificationPolicyAccess\": true"));
            // Tapping volume_button twice closes and reopens the panel, so the dumped bars show
            // that the seeked values stay set after a reopen.
            string output = Run("tap volume_button\ngrant 106\nseek text:Ringer 2\nseek text:Media 9\n"
                + "tap volume_button\ntap volume_button\ndump volumeControlsContainer", profile: policy);
            Assert.Contains("permissions 106: ", output);
            Assert.Equal(new[] { "Ringer", "Voice call", "Media", "Notifications", "System" }, System.Array.ConvertAll(Lines(output, "#volumeLabel"), l => l.Split('"')[1]));
            // Each bar reads value/maximum: Ringer and Media show the seeked 2 and 9 against their
            // maxima of 7 and 15.
            Assert.Equal(new[] { "2/7", "3/5", "9/15", "4/7", "3/7" }, System.Array.ConvertAll(Lines(output, "#volumeBar"), l => l.Split('=')[1].Split(' ')[0]));

            // Without policy access the panel stays closed and the policy settings open.
            output = Run("tap volume_button\ngrant 106\ndump layout_main");
            Assert.Contains("activity: android.settings.NOTIFICATION_POLICY_ACCESS_SETTINGS", output);
            Assert.DoesNotContain("#volumeControlsContainer", output);

            // Without a registered cell there is no voice call stream.
            output = Run("tap volume_button\ngrant 106\ndump volumeControlsContainer", profile: Profile(p => p.Replace("\"registered\": true", "\"registered\": false")
                .Replace("\"notificationPolicyAccess\": false", "\"notificationPolicyAccess\": true")));
            Assert.Equal(new[] { "Ringer", "Media", "Notifications", "System" }, System.Array.ConvertAll(Lines(output, "#volumeLabel"), l => l.Split('"')[1]));
        }

        [Fact]
        public void LocationPanelAsksForLocationThenShowsTheCoordinates()
        {
            // Grant 101 answers the request printed by the location button, and only then is the
            // panel dumped.
            string output = Run("tap location_button\ngrant 101\ndump locationViewLayout");

            Assert.Contains("permissions 101: ", output);
            Assert.Contains("#locationLatitude \"Latitude: 52.52\"", output);
            Assert.Contains("#locationLongitude \"Longitude: 13.405\"", output);
        }

        [Fact]
        public void LanguagesPanelListsTheLanguagesSortedAndOpensTheLocaleSettings()
        {
            // One panel at a time: opening languages hides battery.
            string output = Run("tap battery_button\ntap languages_button\ndump layout_main\ndump supportedLanguages\ntap languagesSettings");
            Assert.Equal(new[] { "LanguagesViewLayout" }, System.Array.ConvertAll(Lines(output, "ViewLayout #"), l => l.Split(' ')[0]));
            // Keeping only the text after the last supportedLanguages header leaves the language
            // list plus the activity line printed by the later settings tap.
            output = System.Linq.Enumerable.Last(output.Split("#supportedLanguages"));

            string[] languages = System.Array.ConvertAll(Lines(output, "TextView \""), l => l.Split('"')[1]);
            Assert.Equal(8, languages.Length);
            // Comparing the names with a copy sorted by OrderBy under the current culture proves
            // the eight names were already in that order.
            Assert.Equal(languages, System.Linq.Enumerable.OrderBy(languages, l => l, System.StringComparer.CurrentCulture));
            Assert.Contains("activity: android.settings.LOCALE_SETTINGS", output);
        }

        [Fact]
        public void NotificationsPanelShowsWhetherTheListenerIsEnabledAndOpensBothSettings()
        {
            // The listener flag is true in the unedited profile, as the replacement below shows,
            // which gives the #FF0078D7 background and the bell icon.
            string output = Run("tap notifications_button\ndump notificationViewLayout\ntap notificationListner\ntap appsSettings");
            Assert.Contains("#notificationListner bg=#FF0078D7", output);
            Assert.Contains("{mdi_bell #FFFFFF}", output);
            Assert.Contains("activity: android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS", output);
            Assert.Contains("activity: android.settings.APPLICATION_SETTINGS", output);

            // Setting the flag to false switches the button to #FF3A3A3A and the icon to bell_off.
            output = Run("tap notifications_button\ndump notificationViewLayout", profile: Profile(p => p.Replace("\"notificationListenerEnabled\": true", "\"notificationListenerEnabled\": false")));
            Assert.Contains("#notificationListner bg=#FF3A3A3A", output);
            Assert.Contains("{mdi_bell_off #FFFFFF}", output);
        }

        [Fact]
        public void AboutPanelShowsTheManifestVersion()
        {
            // The About page is reached through the start menu; the test expects its version text
            // to read 1.0.0.
            Assert.Contains("#launcherVersion \"Version 1.0.0\"", Run("tap start_button\ntap about_button\ndump aboutPageView"));
        }
    }
}
