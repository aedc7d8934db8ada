/*
 * Plain enumerations shared across the launcher: desktop background kinds, kinds of app entries, a
 * visibility request that can also toggle, audio stream categories, touch edges, and window
 * placements including free-flow and full screen.
 */
namespace Com.TalmeRex.Launcher.Windows10.Utility
{
    public enum DesktopBackgroundType
    {
        Color,
        Wallpaper
    }

    public enum AppType
    {
        DesktopApp,
        StartViewApp,
        PinnedApp,
        Widget,
        Folder
    }

    public enum ViewVisibilityEnum
    {
        Visible,
        Invisible,
        Toggle
    }

    public enum AudioType
    {
        Ringer,
        VoiceCall,
        Media,
        Notification,
        System
    }

    enum TouchLocation
    {
        None,
        Top,
        Left,
        Right,
        Bottom
    }

    public enum WindowLocation
    {
        None,
        FreeFlow,
        Top,
        Left,
        Right,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        FullScreen
    }
}
