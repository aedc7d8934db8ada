using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    /// <summary>
    /// The desktop pager: pages do not swipe while a desktop tile is being moved by touch.
    /// </summary>
    public class LauncherViewPager : ViewPager
    {
        public LauncherViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return !DesktopAppControl.CanAppBeMovedWithTouch && base.OnInterceptTouchEvent(ev);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return !DesktopAppControl.CanAppBeMovedWithTouch && base.OnTouchEvent(e);
        }
    }
}
