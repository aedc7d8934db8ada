/*
 * Lists the wifi networks that WifiService reports, one row per network with a signal icon, the
 * SSID and a details line, and marks the connected network. The recurring work only starts a scan.
 * The service's WifiNetworksPopulated event rebuilds every row and two SSID-keyed dictionaries.
 * Its CurrentWifiNetworkRefreshed event rewrites the connected-to line and each row's details from
 * those dictionaries. The one-time work checks the location permission and hides the panel when
 * that check fails.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Services;
using Com.TalmeRex.Launcher.Windows10.Views.Data.Wifi;
using JoanZapata.XamarinIconify.Widget;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    /// <summary>
    /// The wifi panel: the networks in range with their signal and security, the connected one
    /// marked. Scanning needs the location permission; without it the panel hides and asks.
    /// </summary>
    public class WifiViewLayout : DynamicViewLayoutBase
    {
        private LinearLayout networksContainer;
        private TextView currentNetworkText;
        /// <summary>
        /// Both dictionaries are keyed by SSID and filled together for each row. The refresh
        /// handler looks up a network for every details text, so the two must hold the same keys.
        /// </summary>
        private readonly Dictionary<string, TextView> detailsBySsid = new Dictionary<string, TextView>();
        private readonly Dictionary<string, WifiNetwork> networksBySsid = new Dictionary<string, WifiNetwork>();

        /// <summary>
        /// Created in Initialize, so the cell panel can borrow it even before this panel opens.
        /// </summary>
        public WifiService WifiService { get; private set; }

        public WifiViewLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override int RecurringIntervalInMilliSeconds => 10000;

        public override void Initialize()
        {
            base.Initialize();
            networksContainer = FindViewById<LinearLayout>(Resource.Id.wifiNetworksContainer);
            currentNetworkText = FindViewById<TextView>(Resource.Id.wifiCurrentNetwork);

            WifiService = new WifiService(mainActivity);
            WifiService.WifiNetworksPopulated += WifiService_WifiNetworksPopulated;
            WifiService.CurrentWifiNetworkRefreshed += WifiService_CurrentWifiNetworkRefreshed;
        }

        protected override async Task OneTimePopulationWorkAsync()
        {
            await Task.Delay(0);
            if (!mainActivity.PermissionsManager.CheckLocationPermission(PermissionsManager.LocationPermissionRequestIdFromWifiView))
            {
                Visibility = ViewStates.Gone;
            }
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);
            // No rows are touched here; they are built in the WifiNetworksPopulated handler when
            // the service raises it.
            WifiService.ScanWifiNetworks();
            return true;
        }

        private void WifiService_WifiNetworksPopulated(object sender, WifiNetworksPopulatedEventArgs e)
        {
            // Each result rebuilds everything, so the dictionaries are cleared with the container
            // and networks that have left range drop out.
            networksContainer.RemoveAllViews();
            detailsBySsid.Clear();
            networksBySsid.Clear();

            // One padding value serves the row's left, top and right sides and the gap between
            // icon and texts. The bottom is 0, so rows are separated only by their top padding.
            int padding = (int)Resources.GetDimension(Resource.Dimension.settings_item_left_right_padding);
            foreach (var network in e.WifiConnections)
            {
                var row = new LinearLayout(mainActivity)
                {
                    Orientation = Orientation.Horizontal
                };
                row.SetPadding(padding, padding, padding, 0);

                var signalIcon = new IconTextView(mainActivity)
                {
                    Text = GetSignalIcon(network.SignalStrength)
                };
                row.AddView(signalIcon);

                var texts = new LinearLayout(mainActivity)
                {
                    Orientation = Orientation.Vertical
                };
                texts.SetPadding(padding, 0, 0, 0);
                var ssidText = new TextView(mainActivity)
                {
                    Text = network.Ssid
                };
                ssidText.SetTextColor(Color.White);
                texts.AddView(ssidText);

                var detailsText = new TextView(mainActivity)
                {
                    Text = GetDetails(network, false)
                };
                detailsText.SetTextColor(Color.LightGray);
                texts.AddView(detailsText);
                row.AddView(texts);

                networksContainer.AddView(row);
                // With duplicate SSIDs the indexer overwrites: both rows stay visible, but only
                // the last row's details text is kept for later updates.
                detailsBySsid[network.Ssid] = detailsText;
                networksBySsid[network.Ssid] = network;
            }
        }

        private void WifiService_CurrentWifiNetworkRefreshed(object sender, CurrentWifiNetworkRefreshedEventArgs e)
        {
            var current = e.CurrentWifiNetwork;
            // A null current network shows the not-connected text; otherwise the connected-to
            // pattern is formatted with the SSID.
            currentNetworkText.Text = current == null
                ? mainActivity.GetString(Resource.String.view_wifi_not_connected)
                : string.Format(mainActivity.GetString(Resource.String.view_wifi_connected_to), current.Ssid);

            foreach (var pair in detailsBySsid)
            {
                // Matching is by SSID alone. The dictionary lookup always finds an entry, because
                // both dictionaries were filled with the same keys.
                pair.Value.Text = GetDetails(networksBySsid[pair.Key], current != null && current.Ssid == pair.Key);
            }
        }

        /// <summary>
        /// For example "Good signal, secured (WPA), connected".
        /// </summary>
        private string GetDetails(WifiNetwork network, bool connected)
        {
            // Medium signal on WEP, not connected, gives the medium text, ", " and the WEP text;
            // connected appends ", " and the connected text.
            string details = GetSignalText(network.SignalStrength) + ", " + GetSecurityText(network.Security);
            if (connected)
            {
                details += ", " + mainActivity.GetString(Resource.String.view_wifi_connected);
            }

            return details;
        }

        private static string GetSignalIcon(SignalStrength strength)
        {
            switch (strength)
            {
                case SignalStrength.Good:
                    // IconTextView renders the braced token as a white icon. Week maps to one bar,
                    // no value maps to two bars, and any other value falls to the zero-bar icon.
                    return "{md_signal_wifi_4_bar #FFFFFF}";
                case SignalStrength.Medium:
                    return "{md_signal_wifi_3_bar #FFFFFF}";
                case SignalStrength.Week:
                    return "{md_signal_wifi_1_bar #FFFFFF}";
                default:
                    return "{md_signal_wifi_0_bar #FFFFFF}";
            }
        }

        private string GetSignalText(SignalStrength strength)
        {
            switch (strength)
            {
                case SignalStrength.Good:
                    return mainActivity.GetString(Resource.String.view_wifi_signal_good);
                case SignalStrength.Medium:
                    return mainActivity.GetString(Resource.String.view_wifi_signal_medium);
                case SignalStrength.Week:
                    return mainActivity.GetString(Resource.String.view_wifi_signal_weak);
                default:
                    return mainActivity.GetString(Resource.String.view_wifi_signal_none);
            }
        }

        private string GetSecurityText(Security security)
        {
            switch (security)
            {
                // Only WPA and WEP are named; every other value, an unknown one included, shows as
                // open.
                case Security.WPA:
                    return mainActivity.GetString(Resource.String.view_wifi_security_wpa);
                case Security.WEP:
                    return mainActivity.GetString(Resource.String.view_wifi_security_wep);
                default:
                    return mainActivity.GetString(Resource.String.view_wifi_security_open);
            }
        }
    }
}
