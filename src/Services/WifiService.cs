using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Net.Wifi;
using Com.TalmeRex.Launcher.Windows10.Views.Data.Wifi;

namespace Com.TalmeRex.Launcher.Windows10.Services
{
    /// <summary>
    /// The wifi panel's view of the WifiManager: ScanWifiNetworks raises WifiNetworksPopulated
    /// with the networks in range (strongest first, one per SSID) and then
    /// CurrentWifiNetworkRefreshed with the connected one (null when not connected).
    /// </summary>
    public class WifiService
    {
        private readonly Context context;
        private readonly WifiManager wifiManager;

        public event EventHandler<WifiNetworksPopulatedEventArgs> WifiNetworksPopulated;
        public event EventHandler<CurrentWifiNetworkRefreshedEventArgs> CurrentWifiNetworkRefreshed;

        public WifiService(Context context)
        {
            this.context = context;
            this.wifiManager = (WifiManager)context.GetSystemService(Context.WifiService);
        }

        public bool IsAirplaneModeOn()
        {
            return Android.Provider.Settings.Global.GetInt(this.context.ContentResolver, Android.Provider.Settings.Global.AirplaneModeOn, 0) != 0;
        }

        public void LaunchAirplanModeSettings()
        {
            this.context.StartActivity(new Intent(Android.Provider.Settings.ActionAirplaneModeSettings));
        }

        public void ScanWifiNetworks()
        {
            this.wifiManager.StartScan();

            var networks = new List<WifiNetwork>();
            var scanResults = this.wifiManager.ScanResults;
            if (scanResults != null)
            {
                foreach (var result in scanResults.OrderByDescending(t => t.Level))
                {
                    if (string.IsNullOrEmpty(result.Ssid) || networks.Any(t => t.Ssid == result.Ssid))
                    {
                        continue;
                    }

                    networks.Add(WifiNetwork.FromScanResult(result.Ssid, result.Capabilities, result.Level));
                }
            }

            this.WifiNetworksPopulated?.Invoke(this, new WifiNetworksPopulatedEventArgs(networks));

            // The platform gives the connected SSID in quotes, or "<unknown ssid>" when there is
            // none.
            var connectedSsid = this.wifiManager.ConnectionInfo?.SSID?.Trim('"');
            var current = networks.FirstOrDefault(t => t.Ssid == connectedSsid);
            this.CurrentWifiNetworkRefreshed?.Invoke(this, new CurrentWifiNetworkRefreshedEventArgs(current));
        }
    }
}
