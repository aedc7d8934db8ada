namespace Com.TalmeRex.Launcher.Windows10.Views.Data.Settings
{
    /// <summary>
    /// One colour of a ThemeColorData list: its position in the list and its "#RRGGBB" value.
    /// </summary>
    public class ThemeColor
    {
        public int Id { get; set; }

        public string Color { get; set; }
    }
}
