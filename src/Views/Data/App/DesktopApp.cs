namespace Com.TalmeRex.Launcher.Windows10.Views.Data.App
{
    /// <summary>
    /// An app placed on a desktop page: its page, its top-left cell and the cells it spans.
    /// </summary>
    public class DesktopApp : App
    {
        public int DesktopId { get; set; }

        public int GridX { get; set; }

        public int GridY { get; set; }

        public int SpanX { get; set; }

        public int SpanY { get; set; }
    }
}
