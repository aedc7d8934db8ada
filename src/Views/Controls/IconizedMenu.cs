/*
 * Builds a popup menu from a menu resource by reading its item elements into text rows, one row
 * per item. Callers inflate, may then hide or disable rows by id, and call Show. The static
 * CurrentMenu records the menu on screen, so showing a new menu closes the old one, and the
 * popup's dismiss handler clears that record. A tap on a row closes the popup before
 * MenuItemClicked is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Views.Controls.Events;

namespace Com.TalmeRex.Launcher.Windows10.Views.Controls
{
    /// <summary>
    /// A popup menu anchored to a view, its rows read from a menu resource. Only one menu is open
    /// at a time (CurrentMenu). Tapping an enabled row raises MenuItemClicked, with the row as
    /// sender, and dismisses the menu.
    /// </summary>
    public class IconizedMenu
    {
        public static IconizedMenu CurrentMenu { get; private set; }

        public event EventHandler MenuItemClicked;

        private readonly MainActivity mainActivity;
        private readonly View anchor;
        private readonly LinearLayout menuLayout;
        private readonly List<PopupMenuItemControl> items = new List<PopupMenuItemControl>();
        private PopupWindow popupWindow;

        public IconizedMenu(MainActivity mainActivity, View anchor)
        {
            this.mainActivity = mainActivity;
            this.anchor = anchor;
            menuLayout = new LinearLayout(mainActivity)
            {
                Orientation = Orientation.Vertical,
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            };
            menuLayout.SetBackgroundColor(Color.ParseColor("#FF2B2B2B"));
        }

        /// <summary>
        /// Adds a row for each item of the menu resource; reference values (the item's id and
        /// title) read as "@" and the decimal resource id.
        /// </summary>
        public void Inflate(int menuResourceId)
        {
            using (XmlReader reader = mainActivity.Resources.GetXml(menuResourceId))
            {
                while (reader.Read())
                {
                    // Only item elements become rows; menu and group elements are passed over, so
                    // items inside groups still appear in one flat list.
                    if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "item")
                    {
                        continue;
                    }

                    // An item without an id keeps View.NoId, and one without a title gets empty
                    // row text.
                    int itemId = View.NoId;
                    string title = string.Empty;
                    for (int i = 0; i < reader.AttributeCount; i++)
                    {
                        reader.MoveToAttribute(i);
                        if (reader.LocalName == "id")
                        {
                            itemId = ParseReference(reader.Value) ?? View.NoId;
                        }
                        else if (reader.LocalName == "title")
                        {
                            int? titleId = ParseReference(reader.Value);
                            // A title that isn't a reference is used as written.
                            title = titleId.HasValue ? mainActivity.GetString(titleId.Value) : reader.Value;
                        }
                    }

                    // Returns the reader from the last attribute to the element, so the next Read
                    // moves on past it.
                    reader.MoveToElement();
                    AddItem(itemId, title);
                }
            }
        }

        private static int? ParseReference(string value)
        {
            // For example, "@123" gives 123, while "@+id/x" or plain text gives null.
            if (value != null && value.StartsWith("@") && int.TryParse(value.Substring(1), out int id))
            {
                return id;
            }

            return null;
        }

        private void AddItem(int itemId, string title)
        {
            var item = new PopupMenuItemControl(mainActivity, itemId, title);
            item.Click += Item_Click;
            items.Add(item);
            menuLayout.AddView(item);
        }

        private void Item_Click(object sender, EventArgs e)
        {
            var item = (PopupMenuItemControl)sender;
            // The menu is closed before the event is raised, so a handler that opens another menu
            // or panel doesn't find this one still showing.
            DismissMenu();
            MenuItemClicked?.Invoke(item, new MenuItemClickedEventArgs(item.ItemId));
        }

        public void HideMenuItem(int itemId)
        {
            // Every row with the id is affected if the resource repeats one; an id that isn't in
            // the menu changes nothing.
            foreach (var item in items.Where(t => t.ItemId == itemId))
            {
                item.Visibility = ViewStates.Gone;
            }
        }

        public void DisableMenuItem(int itemId)
        {
            foreach (var item in items.Where(t => t.ItemId == itemId))
            {
                item.Enabled = false;
            }
        }

        /// <summary>
        /// Closes the menu open before, then drops this one down from its anchor.
        /// </summary>
        public void Show()
        {
            CurrentMenu?.DismissMenu();

            // A new PopupWindow is made on each Show; the last argument makes it focusable.
            popupWindow = new PopupWindow(menuLayout, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, true);
            popupWindow.DismissEvent += PopupWindow_DismissEvent;
            popupWindow.ShowAsDropDown(anchor);
            // If the earlier menu's dismiss event arrives after this line, its handler sees that
            // CurrentMenu is no longer itself and leaves this menu recorded.
            CurrentMenu = this;
        }

        public void DismissMenu()
        {
            // Does nothing when the menu was never shown or is already closed, which Show relies
            // on when it closes the previous menu.
            if (popupWindow != null && popupWindow.IsShowing)
            {
                popupWindow.Dismiss();
            }
        }

        private void PopupWindow_DismissEvent(object sender, EventArgs e)
        {
            if (CurrentMenu == this)
            {
                CurrentMenu = null;
            }
        }
    }
}
