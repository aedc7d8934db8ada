namespace Com.TalmeRex.Launcher.Windows10.Utility
{
    /// <summary>
    /// Sizes and distances the launcher works with, in px for the display's density.
    /// </summary>
    public class DeviceConstants
    {
        public DeviceConstants(MainActivity mainActivity)
        {
            float density = mainActivity.Resources.DisplayMetrics.Density;
            int ToPx(int dp) => (int)((dp * density) + 0.5f);

            this.AppMinSize = ToPx(40);
            this.AppMaxSize = ToPx(80);
            this.AppSizeIncrement = ToPx(8);
            this.ControlMargin = ToPx(4);
            this.AppViewLabelTopPadding = ToPx(8);
            this.WideMargin = ToPx(8);
            this.DistanceThresholdForAppMotion = ToPx(10);
            this.WindowMoveZoneProximity = ToPx(40);
            this.WindowResizeZoneProximity = ToPx(20);
        }

        /// <summary>
        /// The smallest and largest desktop app size, stepped by AppSizeIncrement.
        /// </summary>
        public int AppMinSize { get; private set; }

        public int AppMaxSize { get; private set; }

        public int AppSizeIncrement { get; private set; }

        public int ControlMargin { get; private set; }

        /// <summary>
        /// Top padding of a tile's label in landscape, where the label sits beside the icon.
        /// </summary>
        public int AppViewLabelTopPadding { get; private set; }

        public int WideMargin { get; private set; }

        /// <summary>
        /// How far a tile must travel before a touch counts as a move rather than a tap.
        /// </summary>
        public int DistanceThresholdForAppMotion { get; private set; }

        /// <summary>
        /// Height of a window's top band that moves the window by touch.
        /// </summary>
        public int WindowMoveZoneProximity { get; private set; }

        /// <summary>
        /// Width of a window's left, right and bottom bands that resize it by touch.
        /// </summary>
        public int WindowResizeZoneProximity { get; private set; }
    }
}
