// Stand-in for Xamarin.Essentials (Battery, Browser, Geolocation, Location) over the device profile
// (the NuGet package only throws off a device).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BatteryState { Unknown, Charging, Discharging, Full, NotCharging }
    public enum EnergySaverStatus { On, Off }
    /// <summary>
    /// Only SystemPreferred exists in this stub; Xamarin.Essentials also offers External.
    /// </summary>
    public enum BrowserLaunchMode { SystemPreferred }

    public static class Battery
    {
        private static StandIn.Profile.BatterySpec Spec => StandIn.Device.Profile.Battery ?? new StandIn.Profile.BatterySpec();
        public static double ChargeLevel => Spec.Level;
        public static BatteryState State => Enum.TryParse(Spec.State, true, out BatteryState s) ? s : BatteryState.Unknown;
        public static EnergySaverStatus EnergySaverStatus => Spec.PowerSaver ? EnergySaverStatus.On : EnergySaverStatus.Off;
    }

    // Opening a page is printed as `browser: URI`.
    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            // No browser opens here; Xamarin.Essentials would hand the URI to the system or an
            // in-app browser.
            StandIn.Device.Print("browser: " + uri);
            return Task.CompletedTask;
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public static class Geolocation
    {
        // The profile's location; needs a location permission (API 23+), null when the device knows none.
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var p = StandIn.Device.Profile;
            if (p.Sdk >= 23 && !p.Granted.Contains(Android.Manifest.Permission.AccessFineLocation) && !p.Granted.Contains(Android.Manifest.Permission.AccessCoarseLocation))
                return Task.FromException<Location>(new PermissionException("LocationWhenInUse permission was not granted: Denied"));
            var l = p.Location;
            return Task.FromResult(l == null ? null : new Location(l.Latitude, l.Longitude));
        }
    }
}
