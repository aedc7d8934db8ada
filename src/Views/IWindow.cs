namespace Com.TalmeRex.Launcher.Windows10.Views
{
    public interface IWindow
    {
        MainActivity MainActivity { get; }

        WindowsViewLayout Shell { get; }

        /// <summary>
        /// Determines if the window is a single instance or not
        /// </summary>
        WindowMode WindowMode { get; }

        /// <summary>
        /// Binds the window to the shell that hosts it.
        /// </summary>
        void Initialize(WindowsViewLayout Shell);
    }
}
