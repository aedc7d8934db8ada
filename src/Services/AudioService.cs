/*
 * Wraps the system AudioManager so callers work in the app's own AudioType values; GetStream maps
 * each AudioType to an Android Stream, and the volume getter and setter go through that mapping
 * before reaching the audio manager. On Android M and later, ring and notification volume changes
 * need notification policy (Do Not Disturb) access. When that access is missing, SetStreamVolume
 * opens the policy settings screen instead of changing the volume. A refused RingerMode change is
 * caught and reported to the user as a toast.
 */
using System;
using System.Collections.Generic;
using Android;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;

using Xamarin.Essentials;
using Com.TalmeRex.Launcher.Windows10.Utility;

namespace Com.TalmeRex.Launcher.Windows10.Services
{
    public class AudioService
    {
        private readonly MainActivity mainActivity;
        private readonly AudioManager audioMgr;

        public AudioService(MainActivity ctx)
        {
            mainActivity = ctx;
            // Fetched once here and reused by every call below.
            audioMgr = (AudioManager)mainActivity.GetSystemService(Context.AudioService);
        }

        /// <summary>
        /// Lists every AudioType except VoiceCall when the device has no cell service;
        /// the order follows the enum's declared values.
        /// </summary>
        public List<AudioType> GetAudioTypes()
        {
            bool hasCellService = new TelephoneService(mainActivity).HasCellService;
            var list = Enum.GetValues(typeof(AudioType));
            var audioTypes = new List<AudioType>();

            foreach (AudioType type in list)
            {
                if (!hasCellService && type == AudioType.VoiceCall)
                    continue;
                audioTypes.Add(type);
            }

            return audioTypes;
        }

        public RingerMode RingerMode
        {
            get
            {
                return audioMgr.RingerMode;
            }
            set
            {
                try
                {
                    // Changing the ringer mode can throw SecurityException when the app lacks
                    // policy access; catching it keeps the setter from crashing, and the mode
                    // stays as it was.
                    audioMgr.RingerMode = value;
                }
                catch (Java.Lang.SecurityException)
                {
                    // The app_permission resource is used as a format string whose placeholder
                    // receives the quoted name of the access to grant.
                    var toastText = string.Format(mainActivity.GetString(Resource.String.app_permission), "'Don't Disturb Access'");
                    Utilities.ShowToast(mainActivity, toastText);
                }
            }
        }

        public void GetVolumeInformation(AudioType audioType, out int volume, out int maxVolume)
        {
            // Both values come from the same mapped stream, e.g. AudioType.Media reads both from
            // Stream.Music.
            Stream type = GetStream(audioType);
            volume = audioMgr.GetStreamVolume(type);
            maxVolume = audioMgr.GetStreamMaxVolume(type);
        }

        public void SetStreamVolume(AudioType audioType, int volume)
        {
            Stream type = GetStream(audioType);

            // Only the ring and notification streams are checked for policy access; every other
            // stream goes straight to the set call below.
            if (type == Stream.Ring || type == Stream.Notification)
            {
                var manager = (NotificationManager)mainActivity.GetSystemService(Context.NotificationService);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    if (!manager.IsNotificationPolicyAccessGranted)
                    {
                        var intent = new Intent(Android.Provider.Settings.ActionNotificationPolicyAccessSettings);
                        mainActivity.StartActivity(intent);
                        // The volume is not set on this path, so the caller has to call again once
                        // the user has granted access.
                        return;
                    }
                }
            }

            try
            {
                // PlaySound asks the system to play a feedback tone at the new level; any
                // exception is swallowed, leaving the volume unchanged with no report.
                audioMgr.SetStreamVolume(type, volume, VolumeNotificationFlags.PlaySound);
            }
            catch { }
        }

        private static Stream GetStream(AudioType audioType)
        {
            Stream type;
            switch (audioType)
            {
                case AudioType.Media:
                    type = Stream.Music;
                    break;
                case AudioType.Notification:
                    type = Stream.Notification;
                    break;
                case AudioType.Ringer:
                    type = Stream.Ring;
                    break;
                case AudioType.System:
                    type = Stream.System;
                    break;
                case AudioType.VoiceCall:
                    type = Stream.VoiceCall;
                    break;
                default:
                    // An AudioType without a case falls back to Stream.Music, the same as Media.
                    type = Stream.Music;
                    break;
            }

            return type;
        }
    }
}
