namespace Com.TalmeRex.Launcher.Windows10.Views.Data.Wifi
{
    /// <summary>
    /// A wifi network as the wifi panel lists it.
    /// </summary>
    public class WifiNetwork
    {
        public string Ssid { get; set; }

        public Security Security { get; set; }

        public SignalStrength SignalStrength { get; set; }

        /// <summary>
        /// From a scan result: "[WEP]" is WEP, any "WPA" (WPA, WPA2, WPA3) is WPA, else open; a
        /// level of -60 dBm or more is good, -75 medium, -90 weak, below that no signal.
        /// </summary>
        public static WifiNetwork FromScanResult(string ssid, string capabilities, int level)
        {
            return new WifiNetwork
            {
                Ssid = ssid,
                Security = GetSecurity(capabilities),
                SignalStrength = GetSignalStrength(level)
            };
        }

        public static Security GetSecurity(string capabilities)
        {
            capabilities = capabilities ?? string.Empty;
            if (capabilities.Contains("WEP"))
            {
                return Security.WEP;
            }

            if (capabilities.Contains("WPA") || capabilities.Contains("SAE") || capabilities.Contains("EAP"))
            {
                return Security.WPA;
            }

            return Security.Open;
        }

        public static SignalStrength GetSignalStrength(int level)
        {
            if (level >= -60)
            {
                return SignalStrength.Good;
            }

            if (level >= -75)
            {
                return SignalStrength.Medium;
            }

            if (level >= -90)
            {
                return SignalStrength.Week;
            }

            return SignalStrength.NoSignal;
        }
    }
}
