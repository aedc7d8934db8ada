/*
 * Receives battery, charging and volume-change system broadcasts and exposes its own IntentFilter,
 * so its owner can register it for the matching actions. Battery and power actions show a toast,
 * and a low battery also plays a sound. Every received intent, volume changes included, is then
 * passed on to SystemAlertsReceived subscribers.
 */
using Android.Content;
using Android.OS;
using Android.Util;

using Com.TalmeRex.Launcher.Windows10.Utility;

namespace Com.TalmeRex.Launcher.Windows10.Services
{
    public class SystemAlertsReceiver : BroadcastReceiver
    {
        public IntentFilter IntentFilter { get; private set; }
        public delegate void SystemAlertsEventHandler(object sender, SystemAlertsEventArgs e);
        public event SystemAlertsEventHandler SystemAlertsReceived;

        public SystemAlertsReceiver()
        {
            IntentFilter = new IntentFilter();
            IntentFilter.AddAction(Intent.ActionBatteryLow);
            IntentFilter.AddAction(Intent.ActionPowerConnected);
            IntentFilter.AddAction(Intent.ActionPowerDisconnected);
            // Volume changes use a raw action string; they show no toast but still reach the
            // event.
            IntentFilter.AddAction("android.media.VOLUME_CHANGED_ACTION");
        }

        public override void OnReceive(Context context, Intent intent)
        {
            string action = string.Empty;

            switch (intent.Action)
            {
                case Intent.ActionBatteryLow:
                    Utilities.PlaySound(context);
                    action = "Battery is low.";
                    break;
                case Intent.ActionPowerConnected:
                    action = "Device is charging.";
                    break;
                case Intent.ActionPowerDisconnected:
                    action = "Power is disconnected.";
                    break;
                default:
                    break;
            }

            if (!string.IsNullOrEmpty(action))
                Utilities.ShowToast(context, action);

            // Raised for every intent, after any toast, with the raw intent so subscribers can
            // read its extras.
            SystemAlertsReceived?.Invoke(this, new SystemAlertsEventArgs(intent));
        }
    }

    public class SystemAlertsEventArgs
    {
        public Intent Intent { get; }

        public SystemAlertsEventArgs(Intent intent)
        {
            Intent = intent;
        }
    }
}
