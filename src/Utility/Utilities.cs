using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Support.V4.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Views;

namespace Com.TalmeRex.Launcher.Windows10.Utility
{
    public static class Utilities
    {
        /// <summary>
        /// True when no more than thresholdInMilliseconds have passed since time; a default
        /// (never set) time is always outside.
        /// </summary>
        public static bool IsTimeWithinThreshold(DateTime time, int thresholdInMilliseconds)
        {
            return (DateTime.Now - time).TotalMilliseconds <= thresholdInMilliseconds;
        }

        public static void ShowToast(Context context, string text)
        {
            Toast.MakeText(context, text, ToastLength.Short).Show();
        }

        /// <summary>
        /// Plays the default notification sound.
        /// </summary>
        public static void PlaySound(Context context)
        {
            var uri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            RingtoneManager.GetRingtone(context, uri)?.Play();
        }

        public static void ShowSoftKeyboard(Context context, View view)
        {
            view.RequestFocus();
            var inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
            inputMethodManager.ShowSoftInput(view, ShowFlags.Implicit);
        }

        /// <summary>
        /// The battery glyph for the charge, in tens rounded down: 87 gives
        /// "{mdi_battery_80 #FFFFFF}", and charging "{mdi_battery_charging_80 #FFFFFF}".
        /// </summary>
        public static string GetIconTextForBatteryPercent(int percent, bool charging)
        {
            int tens = Math.Max(0, Math.Min(100, percent)) / 10 * 10;
            string icon;
            if (charging)
            {
                // The charging glyphs come in 20, 30, 40, 60, 80, 90 and 100.
                int[] levels = { 100, 90, 80, 60, 40, 30, 20 };
                int level = 20;
                foreach (var candidate in levels)
                {
                    if (tens >= candidate)
                    {
                        level = candidate;
                        break;
                    }
                }

                icon = "mdi_battery_charging_" + level;
            }
            else if (tens == 0)
            {
                icon = "mdi_battery_outline";
            }
            else if (tens == 100)
            {
                icon = "mdi_battery";
            }
            else
            {
                icon = "mdi_battery_" + tens;
            }

            return "{" + icon + " #FFFFFF}";
        }

        public static Android.Content.Res.Orientation GetCurrentScreenOrientation(Context context)
        {
            return context.Resources.Configuration.Orientation;
        }

        /// <summary>
        /// True when the view lies inside the DesktopView (a desktop tile), false for tiles of
        /// the start panel.
        /// </summary>
        public static bool AppOnDesktop(View view)
        {
            for (var parent = view?.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is DesktopView)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the straight distance between the two points is more than threshold px.
        /// </summary>
        public static bool IsQualifiedForMotion(Point from, Point to, int threshold)
        {
            if (from == null || to == null)
            {
                return false;
            }

            var dx = to.X - from.X;
            var dy = to.Y - from.Y;
            return Math.Sqrt((dx * dx) + (dy * dy)) > threshold;
        }

        public static Color ConvertColorResourceToColor(Context context, int colorResourceId)
        {
            return new Color(ContextCompat.GetColor(context, colorResourceId));
        }

        /// <summary>
        /// Runs the async handler on each click of the view.
        /// </summary>
        public static void ConfigureAsyncButtonHandlers(this View view, MainActivity mainActivity, int? buttonId,
            Func<MainActivity, View, int?, Task> handler)
        {
            view.Click += async (sender, e) => await handler(mainActivity, view, buttonId);
        }

        /// <summary>
        /// Works on the panels of the main layout: with hideOthers, every shown panel but the
        /// given one is hidden; the given panel is then shown, hidden or toggled. A shown panel
        /// runs its population work.
        /// </summary>
        public static void UpdateDynamicViewsVisibility(this MainActivity mainActivity, bool hideOthers, View view = null,
            ViewVisibilityEnum visibility = ViewVisibilityEnum.Toggle)
        {
            var mainLayout = mainActivity.FindViewById<MainLayout>(Resource.Id.layout_main);
            var panel = view as DynamicViewLayoutBase;
            if (hideOthers)
            {
                foreach (var other in mainLayout.Panels)
                {
                    if (other != panel && other.IsShown)
                    {
                        other.Hide();
                    }
                }
            }

            if (panel == null)
            {
                return;
            }

            switch (visibility)
            {
                case ViewVisibilityEnum.Visible:
                    panel.Show();
                    break;
                case ViewVisibilityEnum.Invisible:
                    panel.Hide();
                    break;
                default:
                    if (panel.IsShown)
                    {
                        panel.Hide();
                    }
                    else
                    {
                        panel.Show();
                    }
                    break;
            }
        }
    }
}
