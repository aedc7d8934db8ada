/*
 * A volume slider for one audio stream. The label follows AudioType, Populate loads the current
 * and maximum volume from AudioService, and each seek bar change updates the icon and writes the
 * new level back through AudioService. AudioService and AudioType must both be set before Populate
 * or any drag, since both are read there. DrawViews caches the three child views that the rest of
 * the class uses.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Services;
using Com.TalmeRex.Launcher.Windows10.Utility;
using System;
using JoanZapata.XamarinIconify.Widget;

namespace Com.TalmeRex.Launcher.Windows10.Views.Controls
{
    public class VolumeControl : LinearLayout
    {
        AudioType audioType;
        MainActivity mainActivity;
        TextView volumeLabel;
        IconTextView volumeIcon;
        SeekBar volumeBar;

        public AudioService AudioService { get; set; }

        public AudioType AudioType
        {
            get { return audioType; }
            set
            {
                audioType = value;
                // This needs volumeLabel, which DrawViews caches; an AudioType with no matching
                // case sets null text.
                volumeLabel.Text = GetLabelValue(audioType);
            }
        }

        public VolumeControl(MainActivity context) : base(context)
        {
            DrawViews(context);
        }

        public VolumeControl(MainActivity context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }

        public VolumeControl(MainActivity context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        void DrawViews(MainActivity context)
        {
            this.mainActivity = context;
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.volume_control, this);

            LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            Orientation = Orientation.Vertical;

            volumeLabel = FindViewById<TextView>(Resource.Id.volumeLabel);
            volumeIcon = FindViewById<IconTextView>(Resource.Id.volumeIcon);
            volumeBar = FindViewById<SeekBar>(Resource.Id.volumeBar);

            // The event fires for user drags and also when Progress is set in code, so Populate's
            // SetVolume passes through this handler too.
            volumeBar.ProgressChanged += VolumeBar_ProgressChanged;
        }

        void VolumeBar_ProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            SetIcon(e.Progress);
            SetVolume(e.Progress);
            // SetVolume changes nothing here because the bar already holds e.Progress; the stream
            // is then set to that same value.
            SetServiceVolume(e.Progress);
        }

        internal void Populate()
        {
            AudioService.GetVolumeInformation(AudioType, out var currentVolume, out int maxVolume);

            // Progress is set before Max. Any change raises ProgressChanged, which writes the
            // level back to AudioService.
            SetVolume(currentVolume);
            volumeBar.Max = maxVolume;
            SetIcon(currentVolume);
        }

        void SetIcon(int volume)
        {
            // The thresholds use integer half of Max. For example, with Max 15, 0 shows the muted
            // icon, 1 to 6 the low icon, and 7 to 15 the high icon.
            if (volume == 0)
            {
                volumeIcon.Text = "{icon_volume_off #FFFFFF}";
            }
            else if (volume < (volumeBar.Max / 2))
            {
                volumeIcon.Text = "{icon_volume_1 #FFFFFF}";
            }
            else
            {
                volumeIcon.Text = "{icon_volume_2 #FFFFFF}";
            }
        }

        void SetVolume(int value)
        {
            if (volumeBar.Progress != value)
            {
                volumeBar.Progress = value;
            }
        }

        void SetServiceVolume(int volume)
        {
            AudioService.SetStreamVolume(AudioType, volume);
        }

        string GetLabelValue(AudioType audioType)
        {
            switch (audioType)
            {
                case AudioType.Media:
                    return mainActivity.GetString(Resource.String.volumeControl_media);
                case AudioType.Notification:
                    return mainActivity.GetString(Resource.String.volumeControl_notification);
                case AudioType.Ringer:
                    return mainActivity.GetString(Resource.String.volumeControl_ringer);
                case AudioType.VoiceCall:
                    return mainActivity.GetString(Resource.String.volumeControl_voiceCall);
                case AudioType.System:
                    return mainActivity.GetString(Resource.String.volumeControl_system);
                default:
                    // An AudioType with no matching case yields null, which leaves the label
                    // without text.
                    return null;
            }
        }
    }
}
