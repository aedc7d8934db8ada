using Android.Graphics.Drawables;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Newtonsoft.Json;

namespace Com.TalmeRex.Launcher.Windows10.Views.Data.App
{
    /// <summary>
    /// A launchable app (or, for AppType.Widget, a widget whose PackageName holds its widget id).
    /// Stored as JSON; the icon and the badge count live in memory only.
    /// </summary>
    public class App
    {
        public string PackageName { get; set; }

        public string Label { get; set; }

        [JsonIgnore]
        public Drawable Icon { get; set; }

        public AppType AppType { get; set; }

        [JsonIgnore]
        public int BadgeCount { get; set; }
    }
}
