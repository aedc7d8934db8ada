/*
 * A widget host view that keeps, as a read-only property, the AppWidgetHost that created it.
 */
using Android.Appwidget;
using Android.Content;

namespace Com.TalmeRex.Launcher.Windows10.Widgets
{
    public class LauncherAppWidgetHostView : AppWidgetHostView
    {
        public AppWidgetHost AppWidgetHost { get; private set; }

        public LauncherAppWidgetHostView(Context context, AppWidgetHost appWidgetHost) : base(context)
        {
            this.AppWidgetHost = appWidgetHost;
        }
    }
}
