/*
 * Event data carrying the WifiNetwork reported as current after a refresh; it is fixed once
 * constructed.
 */
using System;

namespace Com.TalmeRex.Launcher.Windows10.Views.Data.Wifi
{
    public class CurrentWifiNetworkRefreshedEventArgs : EventArgs
    {
        public WifiNetwork CurrentWifiNetwork { get; private set; }

        public CurrentWifiNetworkRefreshedEventArgs(WifiNetwork currentWifiNetwork)
        {
            this.CurrentWifiNetwork = currentWifiNetwork;
        }
    }
}
