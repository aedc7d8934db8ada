/*
 * Shows a launcher tile with the mobile carrier name, the data network type and a signal-strength
 * button that also shows airplane mode. The one-time step checks location permission, creates the
 * telephone service and takes the wifi service from the wifi view. The recurring step uses both
 * services, so it depends on the one-time step having run. Tapping the button opens the
 * airplane-mode settings.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Services;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;
using Com.TalmeRex.Launcher.Windows10.Views.Data.Wifi;
using ModernAndroidLauncher;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    public class CellInfoViewLayout : DynamicViewLayoutBase
    {
        private TelephoneService telephoneService;
        private WifiService wifiService;
        private CompoundButtonControl signalStengthButton;

        public CellInfoViewLayout(Context context) : base(context)
        {
        }

        public CellInfoViewLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CellInfoViewLayout(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            signalStengthButton = FindViewById<CompoundButtonControl>(Resource.Id.cellinfoview_button_signalstrength);

            // Taps on the signal button go to OnAirplaneModeButtonClicked below.
            Utilities.ConfigureAsyncButtonHandlers(signalStengthButton, mainActivity, null, OnAirplaneModeButtonClicked);
        }

        protected override int RecurringIntervalInMilliSeconds => 10000;

        protected override async Task OneTimePopulationWorkAsync()
        {
            // Without the permission the tile is hidden and both services stay null.
            if (!mainActivity.PermissionsManager.CheckLocationPermission((int)TilePermission.GetTelephoneCarrierInformation))
            {
                Visibility = ViewStates.Gone;
                return;
            }

            await Task.Delay(0);

            // The service is created once and reused if this step runs again.
            if (telephoneService == null)
            {
                telephoneService = new TelephoneService(Context);
            }
            // Shares the WifiService of the wifi view, so this tile needs the wifi view to be
            // present in the activity layout.
            wifiService = mainActivity.FindViewById<WifiViewLayout>(Resource.Id.wifiview).WifiService;
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);
            FindViewById<TextView>(Resource.Id.cellinfoview_textview_carrier).Text =
                    (telephoneService.CarrierName + " " + telephoneService.DataNetworkType);

            // While airplane mode is on, the button is latched, shows the airplane icon and shows
            // no signal reading.
            if (wifiService.IsAirplaneModeOn())
            {
                signalStengthButton.ButtonText = mainActivity.GetString(Resource.String.airplanemode_on);
                signalStengthButton.Latched = true;
                signalStengthButton.ButtonIcon = "{md_airplanemode_active #FFFFFF}";
            }
            else
            {
                // Leaving airplane mode shows the button's own label until a reading arrives.
                if (signalStengthButton.Latched)
                {
                    signalStengthButton.ButtonText = mainActivity.GetString(Resource.String.view_cell_signal);
                }
                signalStengthButton.Latched = false;
                signalStengthButton.ButtonIcon = "{ion_connection_bars #FFFFFF}";

                // Only the first entry of the returned list is shown; the out value is discarded.
                var signalStrengths = telephoneService.GetSignalStrength(out _);

                // A null or empty list leaves the button's previous text in place.
                if (signalStrengths != null && signalStrengths.Count > 0)
                {
                    signalStengthButton.ButtonText =
                        (string.Format(Context.GetString(Resource.String.strength_format_levels),
                        signalStrengths[0].AsuLevel, signalStrengths[0].Dbm));
                }
            }
            // Every refresh reports success, even when no signal reading was available.
            return true;
        }

        private async Task OnAirplaneModeButtonClicked(MainActivity mainActivity, View button, int? currentViewId)
        {
            await Task.Delay(0);
            // The button only opens the system settings; it does not change airplane mode itself.
            wifiService.LaunchAirplanModeSettings();
        }
    }
}
