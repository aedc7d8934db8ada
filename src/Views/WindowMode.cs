/*
 * Says whether a window kind may exist only once or in several instances at a time.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Views;
using Com.TalmeRex.Launcher.Windows10.Views.Data.Wifi;
using Com.TalmeRex.Launcher.Windows10.Utility;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    public enum WindowMode
    {
        Singleton,
        MultiInstance
    }
}
