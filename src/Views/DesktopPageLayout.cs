using Android.Content;
using Android.Util;
using Android.Widget;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    /// <summary>
    /// One desktop page (root of page_layout): its tiles are placed by their grid X and Y.
    /// </summary>
    public class DesktopPageLayout : RelativeLayout
    {
        public DesktopPageLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
