/*
 * Shows the device's latitude and longitude as two lines of text. Initialize creates the location
 * service and finds both text views. The one-time work checks the location permission with this
 * panel's own request id and hides the panel when that check fails. The recurring work reads a new
 * location only when the stored one is stale, then writes the coordinates, or an unavailable
 * message, formatted in the activity's culture.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Services;
using Com.TalmeRex.Launcher.Windows10.Views.Data;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    /// <summary>
    /// The location panel: latitude and longitude of the last known location, read again once
    /// the data is no longer fresh. Needs the location permission; without it the panel hides and
    /// asks.
    /// </summary>
    public class LocationViewLayout : DynamicViewLayoutBase
    {
        private LocationDataService locationDataService;
        private TextView latitudeText;
        private TextView longitudeText;

        public LocationViewLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// 10000 ms, so the base class is given a ten-second interval for the recurring work.
        /// </summary>
        protected override int RecurringIntervalInMilliSeconds => 10000;

        public override void Initialize()
        {
            base.Initialize();
            locationDataService = new LocationDataService();
            latitudeText = FindViewById<TextView>(Resource.Id.locationLatitude);
            longitudeText = FindViewById<TextView>(Resource.Id.locationLongitude);
        }

        protected override async Task OneTimePopulationWorkAsync()
        {
            // Task.Delay(0) completes at once; it only gives the async method something to await.
            await Task.Delay(0);
            if (!mainActivity.PermissionsManager.CheckLocationPermission(PermissionsManager.LocationPermissionRequestIdFromLocationView))
            {
                Visibility = ViewStates.Gone;
            }
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            // A new read happens only when the data is stale, so runs within the freshness window
            // reuse the stored LocationData.
            if (!locationDataService.IsLocationDataFresh())
            {
                await locationDataService.GetFreshLocationAsync();
            }

            var location = locationDataService.LocationData;
            // Null means no location could be had: the latitude line carries the message and the
            // longitude line is emptied so no old value stays on screen.
            if (location == null)
            {
                latitudeText.Text = mainActivity.GetString(Resource.String.view_location_unavailable);
                longitudeText.Text = string.Empty;
            }
            else
            {
                // Formatting uses the activity's culture, so the decimal separator follows it;
                // 52.5 may show as 52,5.
                latitudeText.Text = string.Format(mainActivity.CurrentCulture, mainActivity.GetString(Resource.String.view_location_latitude), location.Latitude);
                longitudeText.Text = string.Format(mainActivity.CurrentCulture, mainActivity.GetString(Resource.String.view_location_longitude), location.Longitude);
            }

            return true;
        }
    }
}
