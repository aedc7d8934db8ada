using Android.Appwidget;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Com.TalmeRex.Launcher.Windows10.Widgets
{
    /// <summary>
    /// The launcher's widget host: it makes the views of the desktop's widget tiles, each a
    /// LauncherAppWidgetHostView that knows this host (so a removed tile can delete its id).
    /// </summary>
    public class LauncherAppWidgetHost : AppWidgetHost
    {
        private readonly Context context;

        public LauncherAppWidgetHost(Context context, int hostId) : base(context, hostId)
        {
            this.context = context;
        }

        /// <summary>
        /// The view of a desktop widget; a widget tile's PackageName holds its widget id.
        /// </summary>
        public View CreateView(string appWidgetId)
        {
            int id = int.Parse(appWidgetId);
            var appWidgetInfo = AppWidgetManager.GetInstance(this.context).GetAppWidgetInfo(id);
            var hostView = this.CreateView(this.context, id, appWidgetInfo);
            hostView.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            return hostView;
        }

        protected override AppWidgetHostView OnCreateView(Context context, int appWidgetId, AppWidgetProviderInfo appWidget)
        {
            return new LauncherAppWidgetHostView(context, this);
        }
    }
}
