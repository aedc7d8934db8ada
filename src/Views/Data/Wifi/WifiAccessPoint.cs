/*
 * Enumerations for an access point's security kind and a four-step signal strength scale.
 */
using Android.Net.Wifi;

namespace Com.TalmeRex.Launcher.Windows10.Views.Data.Wifi
{
    public enum Security
    {
        Open,
        WPA,
        WEP
    }

    public enum SignalStrength
    {
        NoSignal,
        Week,
        Medium,
        Good
    }
}
