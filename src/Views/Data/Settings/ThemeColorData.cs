using System.Collections.Generic;
using Android.Graphics;

namespace Com.TalmeRex.Launcher.Windows10.Views.Data.Settings
{
    /// <summary>
    /// The colours offered by Personalize; the settings store a colour by its index here.
    /// </summary>
    public static class ThemeColorData
    {
        /// <summary>
        /// Window frame colours.
        /// </summary>
        public static List<string> ThemeColors { get; } = new List<string>
        {
            "#0078D7",
            "#E81123",
            "#FF8C00",
            "#107C10",
            "#8764B8",
            "#00B7C3",
            "#C30052",
            "#2D7D9A"
        };

        /// <summary>
        /// Desktop background colours.
        /// </summary>
        public static List<string> DesktopColors { get; } = new List<string>
        {
            "#0063B1",
            "#000000",
            "#1F1F1F",
            "#004E8C",
            "#038387",
            "#486860",
            "#744DA9",
            "#881798"
        };

        /// <summary>
        /// An index outside the list gives the first colour.
        /// </summary>
        public static string GetDesktopColor(int index)
        {
            return index >= 0 && index < DesktopColors.Count ? DesktopColors[index] : DesktopColors[0];
        }

        /// <summary>
        /// The colour with its alpha lowered by the transparency percentage: 0 is opaque, 100 is
        /// fully transparent, so "#0078D7" at 30 gives alpha 178.
        /// </summary>
        public static Color GetTranslucentColor(this string color, int percent)
        {
            var parsed = Color.ParseColor(color);
            percent = System.Math.Max(0, System.Math.Min(100, percent));
            int alpha = 255 * (100 - percent) / 100;
            return Color.Argb(alpha, parsed.R, parsed.G, parsed.B);
        }
    }
}
