// Stand-in for Android.Net.Uri and Android.Net.Wifi (WifiManager over the profile's networks, ScanResult,
// WifiInfo) (the Android platform is not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Net
{
    // scheme:scheme-specific-part#fragment, kept as text.
    public class Uri : Java.Lang.Object
    {
        private readonly string text;
        public string Scheme { get; }
        public string SchemeSpecificPart { get; }

        private Uri(string text, string scheme, string ssp)
        {
            this.text = text; Scheme = scheme; SchemeSpecificPart = ssp;
        }

        public static Uri Parse(string uriString)
        {
            if (uriString == null) throw new ArgumentNullException(nameof(uriString));
            int colon = uriString.IndexOf(':');
            int stop = uriString.IndexOfAny(new[] { '/', '?', '#' });
            string scheme = colon > 0 && (stop < 0 || colon < stop) ? uriString.Substring(0, colon) : null;
            string rest = scheme == null ? uriString : uriString.Substring(colon + 1);
            int hash = rest.IndexOf('#');
            return new Uri(uriString, scheme, hash < 0 ? rest : rest.Substring(0, hash));
        }

        /// <summary>
        /// The parts are joined as given in this stub, whereas Android's Uri.fromParts encodes the
        /// scheme-specific part and the fragment.
        /// </summary>
        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new Uri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment), scheme, ssp);

        // The path of "//authority/path?query" (or of a plain path).
        public string Path
        {
            get
            {
                string s = SchemeSpecificPart;
                if (s.StartsWith("//")) { int slash = s.IndexOf('/', 2); s = slash < 0 ? "" : s.Substring(slash); }
                else if (Scheme != null && !s.StartsWith("/")) return null;
                int q = s.IndexOf('?');
                return global::System.Uri.UnescapeDataString(q < 0 ? s : s.Substring(0, q));
            }
        }

        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }
}

namespace Android.Net.Wifi
{
    public class ScanResult : Java.Lang.Object
    {
        public string Ssid { get; set; }
        public string Capabilities { get; set; }
        public int Level { get; set; }
    }

    public class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo() { }
        public string SSID { get; internal set; }
    }

    public class WifiManager : Java.Lang.Object
    {
        internal WifiManager() { }

        private static StandIn.Profile.WifiSpec Wifi => StandIn.Device.Profile.Wifi ?? new StandIn.Profile.WifiSpec { Enabled = false };

        private static bool MayLocate =>
            StandIn.Device.Profile.Sdk < 23 || StandIn.Device.Profile.Granted.Contains(Manifest.Permission.AccessFineLocation)
            || StandIn.Device.Profile.Granted.Contains(Manifest.Permission.AccessCoarseLocation);

        // The networks in range; apps without location permission see none (as on API 23+).
        public IList<ScanResult> ScanResults =>
            !Wifi.Enabled || !MayLocate ? new List<ScanResult>() :
            Wifi.Networks.Select(n => new ScanResult { Ssid = n.Ssid, Capabilities = n.Capabilities, Level = n.Level }).ToList();

        // The connected network's SSID in quotes, or "<unknown ssid>".
        public WifiInfo ConnectionInfo =>
            new WifiInfo { SSID = Wifi.Enabled && Wifi.Networks.Any(n => n.Ssid == Wifi.Connected) ? "\"" + Wifi.Connected + "\"" : "<unknown ssid>" };

        // Plain stand-in: a scan's results are in ScanResults at once.
        public bool StartScan() => Wifi.Enabled;
    }
}
