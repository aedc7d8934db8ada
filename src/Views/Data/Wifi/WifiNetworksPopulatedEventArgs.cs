/*
 * Event data carrying the list of WifiNetwork entries found when networks are populated; the list
 * reference is stored as passed.
 */
using System;
using System.Collections.Generic;

namespace Com.TalmeRex.Launcher.Windows10.Views.Data.Wifi
{
    public class WifiNetworksPopulatedEventArgs : EventArgs
    {
        public List<WifiNetwork> WifiConnections { get; private set; }

        public WifiNetworksPopulatedEventArgs(List<WifiNetwork> connections)
        {
            this.WifiConnections = connections;
        }
    }
}
