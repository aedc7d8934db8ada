/*
 * Shows one VolumeControl per audio stream type that AudioService reports, and refreshes their
 * values. The one-time work checks the location and Don't Disturb permissions and hides the panel
 * if either check fails. Otherwise it compares the reported types with those of the current
 * controls and rebuilds the container only when they differ. The controls are refreshed by the
 * recurring work and by each volume-changed broadcast that arrives through the activity's
 * SystemAlertsReceived event while the panel is on screen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Services;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    /// <summary>
    /// The volume panel: a VolumeControl per audio stream. The stream list reads the cell
    /// information (location permission) and ringer changes need Don't Disturb access, so the
    /// panel hides and asks for whichever is missing.
    /// </summary>
    public class VolumeViewLayout : DynamicViewLayoutBase
    {
        /// <summary>
        /// Compared with the action of each system alert's intent; alerts with any other action are
        /// ignored.
        /// </summary>
        private const string VolumeChangedAction = "android.media.VOLUME_CHANGED_ACTION";

        private AudioService audioService;
        private LinearLayout controlsContainer;
        private readonly List<VolumeControl> volumeControls = new List<VolumeControl>();

        public VolumeViewLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override int RecurringIntervalInMilliSeconds => 0;

        public override void Initialize()
        {
            base.Initialize();
            audioService = new AudioService(mainActivity);
            controlsContainer = FindViewById<LinearLayout>(Resource.Id.volumeControlsContainer);
            mainActivity.SystemAlertsReceived += MainActivity_SystemAlertsReceived;
        }

        private void MainActivity_SystemAlertsReceived(object sender, SystemAlertsEventArgs e)
        {
            // A null intent gives a null action, which does not match. IsShown is false when this
            // panel or any ancestor is not visible, so a hidden panel skips the refresh.
            if (e.Intent?.Action == VolumeChangedAction && IsShown)
            {
                PopulateControls();
            }
        }

        protected override async Task OneTimePopulationWorkAsync()
        {
            await Task.Delay(0);
            var permissions = mainActivity.PermissionsManager;
            // Because of ||, the Don't Disturb check is never called when the location check
            // fails, so one run checks at most one missing permission.
            if (!permissions.CheckLocationPermission(PermissionsManager.LocationPermissionRequestIdFromVolumeView)
                || !permissions.CheckDontDisurbPermission(PermissionsManager.DontDisturbPermissionRequestIdFromVolumeView))
            {
                Visibility = ViewStates.Gone;
                return;
            }

            // The streams follow the cell service, so the controls are made again when it changed.
            var audioTypes = audioService.GetAudioTypes();
            // SequenceEqual also compares order, so the same types in a new order cause a rebuild.
            // On the first run the control list is empty: any non-empty type list differs and all
            // controls are built, while an empty type list matches and builds nothing.
            if (!audioTypes.SequenceEqual(volumeControls.Select(t => t.AudioType)))
            {
                // The container's children and volumeControls are cleared and refilled together.
                // PopulateControls and the comparison above depend on both holding the same
                // controls.
                controlsContainer.RemoveAllViews();
                volumeControls.Clear();
                foreach (var audioType in audioTypes)
                {
                    var volumeControl = new VolumeControl(mainActivity)
                    {
                        AudioService = audioService,
                        AudioType = audioType
                    };
                    controlsContainer.AddView(volumeControl);
                    volumeControls.Add(volumeControl);
                }
            }
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);
            PopulateControls();
            return false;
        }

        private void PopulateControls()
        {
            foreach (var volumeControl in volumeControls)
            {
                volumeControl.Populate();
            }
        }
    }
}
