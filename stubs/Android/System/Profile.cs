// Stand-in for the phone's own state (the hub's device profile; there is no Android device here).
using System.Collections.Generic;

namespace StandIn
{
    // The device's state, read from the profile JSON (camelCase keys) and changed for real at run time.
    public class Profile
    {
        public ScreenSpec Screen { get; set; } = new ScreenSpec();
        public string Locale { get; set; } = "en-US";
        public int Sdk { get; set; } = 28;
        public List<PackageSpec> Packages { get; set; } = new List<PackageSpec>();
        public List<WidgetProviderSpec> WidgetProviders { get; set; } = new List<WidgetProviderSpec>();
        public BatterySpec Battery { get; set; } = new BatterySpec();
        public int Brightness { get; set; } = 128;
        public TelephonySpec Telephony { get; set; } = new TelephonySpec();
        public bool AirplaneMode { get; set; }
        public WifiSpec Wifi { get; set; } = new WifiSpec();
        public LocationSpec Location { get; set; }
        public List<string> Granted { get; set; } = new List<string>();
        public bool NotificationListenerEnabled { get; set; }
        public bool NotificationPolicyAccess { get; set; }
        public string RingerMode { get; set; } = "Normal";
        public Dictionary<string, VolumeSpec> Volumes { get; set; } = new Dictionary<string, VolumeSpec>();
        // Allocated app widget id (decimal) -> bound provider ("pkg/.Class"), null while unbound.
        public Dictionary<string, string> WidgetIds { get; set; } = new Dictionary<string, string>();

        public class ScreenSpec { public int Width { get; set; } = 1080; public int Height { get; set; } = 1920; public float Density { get; set; } = 3f; }
        public class PackageSpec { public string Package { get; set; } public string Label { get; set; } public string Version { get; set; } }
        public class WidgetProviderSpec { public string Provider { get; set; } public string Label { get; set; } }
        public class BatterySpec { public double Level { get; set; } = 1; public string State { get; set; } = "Unknown"; public bool PowerSaver { get; set; } }
        public class TelephonySpec { public string Operator { get; set; } = ""; public string NetworkType { get; set; } = "Unknown"; public List<CellSpec> Cells { get; set; } = new List<CellSpec>(); }
        public class CellSpec { public string Type { get; set; } public bool Registered { get; set; } public int Asu { get; set; } public int Dbm { get; set; } }
        public class WifiSpec { public bool Enabled { get; set; } = true; public string Connected { get; set; } public List<WifiNetworkSpec> Networks { get; set; } = new List<WifiNetworkSpec>(); }
        public class WifiNetworkSpec { public string Ssid { get; set; } public string Capabilities { get; set; } = ""; public int Level { get; set; } }
        public class LocationSpec { public double Latitude { get; set; } public double Longitude { get; set; } }
        public class VolumeSpec { public int Current { get; set; } public int Max { get; set; } }
    }
}
