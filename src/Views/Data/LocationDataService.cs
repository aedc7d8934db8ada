/*
 * Caches the device's last known location along with when it was obtained, and reports whether
 * that cached value is younger than two minutes.
 */
using Android.Content;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Com.TalmeRex.Launcher.Windows10.Views.Data
{
    public class LocationDataService
    {
        private static bool isLoadingLocationData;
        private static readonly TimeSpan cacheExpiryDuration = new TimeSpan(0, 2, 0);

        public Location LocationData { get; private set; }
        public DateTime LastUpdated { get; private set; }

        public async Task<Location> GetFreshLocationAsync()
        {
            // This static flag is shared by every instance, so a second call made while one is
            // still in flight gets null instead of waiting.
            if (isLoadingLocationData)
            {
                return null;
            }

            isLoadingLocationData = true;
            try
            {
                this.LocationData = await Geolocation.GetLastKnownLocationAsync();
                if (this.LocationData != null)
                {
                    this.LastUpdated = DateTime.Now;
                }

                return this.LocationData;
            }
            finally
            {
                isLoadingLocationData = false;
            }
        }

        public bool IsLocationDataFresh()
        {
            // LastUpdated stays at DateTime.MinValue until a fetch returns a location, so this is
            // false before then.
            return DateTime.Now - this.LastUpdated < cacheExpiryDuration;
        }
    }
}
