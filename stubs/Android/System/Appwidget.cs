// Stand-in for Android.Appwidget (AppWidgetManager, AppWidgetHost, AppWidgetHostView, AppWidgetProviderInfo):
// ids are allocated, bound and deleted for real and kept in <DataDir>/appwidgets.json (the Android platform is not available here).
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;

namespace Android.Appwidget
{
    public class AppWidgetProviderInfo : Java.Lang.Object
    {
        public string Label { get; set; }
    }

    public class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetPick = "android.appwidget.action.APPWIDGET_PICK";
        public const string ExtraAppwidgetId = "appWidgetId";
        public const int InvalidAppwidgetId = 0;

        internal AppWidgetManager() { }

        public static AppWidgetManager GetInstance(Context context) => (AppWidgetManager)StandIn.Device.GetSystemService(Context.AppwidgetService);

        internal static AppWidgetProviderInfo InfoFor(string provider)
        {
            var spec = StandIn.Device.Profile.WidgetProviders.FirstOrDefault(p => p.Provider == provider);
            return spec == null ? null : new AppWidgetProviderInfo { Label = spec.Label };
        }

        // The bound provider of an allocated id, or null.
        public AppWidgetProviderInfo GetAppWidgetInfo(int appWidgetId) =>
            StandIn.Device.Profile.WidgetIds.TryGetValue(appWidgetId.ToString(), out var provider) && provider != null ? InfoFor(provider) : null;
    }

    public class AppWidgetHost : Java.Lang.Object
    {
        public AppWidgetHost(Context context, int hostId) { }

        // The stand-in's widgets never send updates, so there is nothing to listen for.
        public void StartListening() { }
        public void StopListening() { }

        public int AllocateAppWidgetId() => StandIn.Device.AllocateWidgetId();
        public void DeleteAppWidgetId(int appWidgetId) => StandIn.Device.DeleteWidgetId(appWidgetId);

        public AppWidgetHostView CreateView(Context context, int appWidgetId, AppWidgetProviderInfo appWidget)
        {
            var view = OnCreateView(context, appWidgetId, appWidget);
            view.SetAppWidget(appWidget);
            return view;
        }

        protected virtual AppWidgetHostView OnCreateView(Context context, int appWidgetId, AppWidgetProviderInfo appWidget) =>
            new AppWidgetHostView(context);
    }

    // Shows the provider's label in a TextView in place of the remote widget content.
    public class AppWidgetHostView : FrameLayout
    {
        private TextView labelView;
        public AppWidgetHostView(Context context) : base(context) { }

        public void SetAppWidget(AppWidgetProviderInfo info)
        {
            if (labelView == null)
            {
                labelView = new TextView(Context)
                {
                    LayoutParameters = new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent)
                };
                AddView(labelView);
            }
            labelView.Text = info?.Label ?? "";
        }
    }
}
