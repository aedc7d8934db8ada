using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    /// <summary>
    /// The root of activity_main: the desktop, the panels above it and the taskbar.
    /// </summary>
    public class MainLayout : RelativeLayout
    {
        private List<DynamicViewLayoutBase> panels = new List<DynamicViewLayoutBase>();

        public MainLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Every panel held anywhere in this layout, in layout order.
        /// </summary>
        public IEnumerable<DynamicViewLayoutBase> Panels => panels;

        /// <summary>
        /// Initializes every panel and hides it; a panel only shows when its button asks.
        /// </summary>
        public void Initialize()
        {
            panels = new List<DynamicViewLayoutBase>();
            CollectPanels(this);
            foreach (var panel in panels)
            {
                panel.Initialize();
                panel.Hide();
            }
        }

        private void CollectPanels(ViewGroup group)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                if (child is DynamicViewLayoutBase panel)
                {
                    panels.Add(panel);
                }
                else if (child is ViewGroup childGroup)
                {
                    CollectPanels(childGroup);
                }
            }
        }
    }
}
