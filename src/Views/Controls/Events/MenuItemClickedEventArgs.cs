using System;

namespace Com.TalmeRex.Launcher.Windows10.Views.Controls.Events
{
    /// <summary>
    /// What IconizedMenu.MenuItemClicked carries besides its sender, the tapped
    /// PopupMenuItemControl: the menu item's id.
    /// </summary>
    public class MenuItemClickedEventArgs : EventArgs
    {
        public int ItemId { get; private set; }

        public MenuItemClickedEventArgs(int itemId)
        {
            ItemId = itemId;
        }
    }
}
