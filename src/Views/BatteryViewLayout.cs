/*
 * Keeps a battery panel current. Each recurring pass reads Xamarin.Essentials Battery state and
 * the system brightness setting, then refreshes the percentage text, charging status, battery
 * icon, power-saver indicator and brightness button text. Initialize must run first, because it
 * binds the text and button fields those updates write to. It also wires the two buttons to open
 * the system battery-saver and display settings screens. The recurring hook uses a 10000 ms
 * interval and returns true.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;
using JoanZapata.XamarinIconify.Widget;
using Xamarin.Essentials;
using Settings = Android.Provider.Settings;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    public class BatteryViewLayout : DynamicViewLayoutBase
    {
        private TextView batteryPercentView;
        private TextView chargingView;
        private CompoundButtonControl powerSaverButton;
        private CompoundButtonControl brightnessButton;

        public BatteryViewLayout(Context context)
            : base(context)
        {
        }

        public BatteryViewLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public BatteryViewLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected override int RecurringIntervalInMilliSeconds => 10000;

        /// <summary>
        /// ChargeLevel is a fraction from 0.0 to 1.0, and the int cast truncates rather than
        /// rounds, so 0.876 becomes 87.
        /// </summary>
        public int BatteryCharge => (int)(Battery.ChargeLevel * 100);

        public override void Initialize()
        {
            base.Initialize();
            this.batteryPercentView = FindViewById<TextView>(Resource.Id.batteryPercent);
            this.chargingView = FindViewById<TextView>(Resource.Id.chargingStatus);
            this.powerSaverButton = FindViewById<CompoundButtonControl>(Resource.Id.powerSaverButton);
            // The id argument is null because neither click handler reads currentViewId.
            this.powerSaverButton.ConfigureAsyncButtonHandlers(this.mainActivity, null, this.OnPowerSaverButtonClicked);
            this.brightnessButton = FindViewById<CompoundButtonControl>(Resource.Id.brightnessButton);
            this.brightnessButton.ConfigureAsyncButtonHandlers(this.mainActivity, null, this.OnBrightnessButtonClicked);
        }

        /// <summary>
        /// The zero-length delay only gives the handler the async Task shape that
        /// ConfigureAsyncButtonHandlers takes.
        /// </summary>
        private async Task OnBrightnessButtonClicked(MainActivity mainActivity, View button, int? currentViewId)
        {
            await Task.Delay(0);
            Intent intent = new Intent(Android.Provider.Settings.ActionDisplaySettings);
            mainActivity.StartActivityForResult(intent, 0);
        }

        private async Task OnPowerSaverButtonClicked(MainActivity mainActivity, View button, int? currentViewId)
        {
            await Task.Delay(0);
            Intent intent = new Intent(Android.Provider.Settings.ActionBatterySaverSettings);
            mainActivity.StartActivityForResult(intent, 0);
        }

        public static bool IsPowerSaverOn()
        {
            return Battery.EnergySaverStatus == EnergySaverStatus.On;
        }

        private void UpdateBatteryPercentIcon()
        {
            IconTextView batteryIcon = FindViewById<IconTextView>(Resource.Id.batteryPercentIcon);
            IconTextView powerSaverIcon = FindViewById<IconTextView>(Resource.Id.powerSaverIcon);
            // Both Charging and Full count as charging for the icon choice. Every other state
            // passes false.
            batteryIcon.Text = Utilities.GetIconTextForBatteryPercent(BatteryCharge, Battery.State == BatteryState.Charging || Battery.State == BatteryState.Full);
            powerSaverIcon.Visibility = IsPowerSaverOn() ? ViewStates.Visible : ViewStates.Gone;
        }
        
        private void UpdatePowerSaverStatus()
        {
            this.powerSaverButton.Latched = IsPowerSaverOn();
        }

        private void UpdateBrightnessStatus()
        {
            // The system setting is on a 0–255 scale. The integer product is divided as a float
            // and then truncated, so 128 gives 12800 / 255 = 50.19, shown as 50%.
            int brightness = (int)((Settings.System.GetInt(mainActivity.ContentResolver, Settings.System.ScreenBrightness) * 100) / 255f);
            brightnessButton.ButtonText = $"{brightness}%";
        }

        private void UpdateBatteryStatus()
        {
            batteryPercentView.Text = $"{this.BatteryCharge}%";
            // States with no case here, such as Unknown or NotPresent, leave chargingView showing
            // whatever text it had before.
            switch (Battery.State)
            {
                case BatteryState.Charging:
                    chargingView.Text = mainActivity.GetString(Resource.String.battery_pluggedin);
                    return;
                case BatteryState.Full:
                    chargingView.Text = mainActivity.GetString(Resource.String.battery_full);
                    return;
                case BatteryState.Discharging:
                case BatteryState.NotCharging:
                    chargingView.Text = mainActivity.GetString(Resource.String.battery_notcharging);
                    return;
            }
        }
        
        protected override async Task OneTimePopulationWorkAsync()
        {
            await Task.Delay(0);
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);

            // Every pass re-reads all four values, so changes made in the settings screens these
            // buttons open appear on the next tick.
            this.UpdateBatteryPercentIcon();
            this.UpdateBrightnessStatus();
            this.UpdateBatteryStatus();
            this.UpdatePowerSaverStatus();

            return true;
        }

    }
}
