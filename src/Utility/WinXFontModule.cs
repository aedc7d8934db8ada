using JoanZapata.XamarinIconify;

namespace Com.TalmeRex.Launcher.Windows10.Utility
{
    /// <summary>
    /// The launcher's own icon font for Iconify (Assets/winxfont.ttf): the "{icon_...}" glyphs of
    /// the volume controls and the window frame.
    /// </summary>
    public class WinXFontModule : IIconFontDescriptor
    {
        private static readonly IIcon[] Icons =
        {
            new WinXIcon("icon_volume_off", '\ue900'),
            new WinXIcon("icon_volume_1", '\ue901'),
            new WinXIcon("icon_volume_2", '\ue902'),
            new WinXIcon("icon_size_actual", '\ue903'),
            new WinXIcon("icon_size_fullscreen", '\ue904')
        };

        public string TtfFileName => "winxfont.ttf";

        public IIcon[] Characters() => Icons;

        private class WinXIcon : IIcon
        {
            public WinXIcon(string key, char character)
            {
                this.Key = key;
                this.Character = character;
            }

            public string Key { get; }

            public char Character { get; }
        }
    }
}
