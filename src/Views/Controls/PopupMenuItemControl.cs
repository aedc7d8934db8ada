/*
 * Renders one menu entry as a padded, full-width text row that carries its menu item id and greys
 * out when disabled.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Com.TalmeRex.Launcher.Windows10.Views.Controls
{
    /// <summary>
    /// One row of an IconizedMenu: the item's title; a disabled row is dimmed and ignores taps.
    /// </summary>
    public class PopupMenuItemControl : TextView
    {
        public int ItemId { get; private set; }

        public PopupMenuItemControl(Context context, int itemId, string title) : base(context)
        {
            DrawViews();
            ItemId = itemId;
            // The view's own id is the item id too, so FindViewById with the menu item id reaches
            // this row.
            Id = itemId;
            Text = title;
        }

        private void DrawViews()
        {
            int padding = (int)Resources.GetDimension(Resource.Dimension.view_menu_item_padding);
            SetPadding(padding, padding, padding, padding);
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // Set through the override so that a new row starts with white text.
            Enabled = true;
        }

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                // The text colour follows every change of Enabled, whether it is set here or by
                // IconizedMenu.DisableMenuItem.
                SetTextColor(value ? Color.White : Color.Gray);
            }
        }
    }
}
