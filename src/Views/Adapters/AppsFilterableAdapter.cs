/*
 * Backs a list view with App rows and narrows them as search text changes. The adapter keeps its
 * own copy of the apps it was built with. The filter matches against that copy, then swaps the
 * shown items. Each row gets a listener bound to the app at that position, so taps and long
 * presses go through the shared AppControl launch and menu code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;
using Com.TalmeRex.Launcher.Windows10.Views.Data.App;

namespace Com.TalmeRex.Launcher.Windows10.Views.Adapters
{
    /// <summary>
    /// Rows of apps (icon and label) for the start panel and the search list, filtered on the
    /// label (case-insensitive substring). A row's tap launches its app, a long press opens the
    /// same app menu as an AppControl.
    /// </summary>
    public class AppsFilterableAdapter : ArrayAdapter<App>
    {
        private readonly MainActivity mainActivity;
        private readonly int rowResourceId;
        private readonly List<App> allApps;
        private Filter filter;

        public AppsFilterableAdapter(Context context, int rowResourceId, List<App> apps)
            : base(context, rowResourceId, apps)
        {
            // The context must be a MainActivity, since launching and the app menu go through it;
            // any other context throws here.
            mainActivity = (MainActivity)context;
            this.rowResourceId = rowResourceId;
            // A copy, so clearing and refilling the shown items during filtering never shrinks the
            // list that is matched against.
            allApps = new List<App>(apps);
        }

        /// <summary>
        /// Created on first use and reused for every later search.
        /// </summary>
        public override Filter Filter => filter ?? (filter = new AppLabelFilter(this));

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row keeps its inflated layout; only the icon, the label and the listeners
            // are reset.
            var row = convertView ?? LayoutInflater.From(Context).Inflate(rowResourceId, parent, false);
            var app = GetItem(position);

            row.FindViewById<ImageView>(Resource.Id.appItemIcon).SetImageDrawable(app.Icon);
            row.FindViewById<TextView>(Resource.Id.appItemLabel).Text = app.Label;

            // A recycled row gets the listener of its new app.
            var listener = new RowListener(mainActivity, app);
            row.SetOnClickListener(listener);
            row.SetOnLongClickListener(listener);
            return row;
        }

        private class RowListener : Java.Lang.Object, View.IOnClickListener, View.IOnLongClickListener
        {
            private readonly MainActivity mainActivity;
            private readonly App app;

            public RowListener(MainActivity mainActivity, App app)
            {
                this.mainActivity = mainActivity;
                this.app = app;
            }

            public void OnClick(View v)
            {
                AppControl.LaunchApp(mainActivity, app.PackageName);
            }

            public bool OnLongClick(View v)
            {
                var menu = AppControl.CreateAppMenu(mainActivity, v, app.PackageName);
                menu.MenuItemClicked += (sender, e) =>
                    AppControl.HandleAppMenuItem(mainActivity, ((PopupMenuItemControl)sender).ItemId, app);
                menu.Show();
                // Returning true consumes the long press, so no click follows it.
                return true;
            }
        }

        /// <summary>
        /// Carries the matching apps from PerformFiltering to PublishResults.
        /// </summary>
        private class AppList : Java.Lang.Object
        {
            /// <summary>
            /// A Java.Lang.Object so it fits FilterResults.Values.
            /// </summary>
            public List<App> Apps { get; set; }
        }

        private class AppLabelFilter : Filter
        {
            private readonly AppsFilterableAdapter adapter;

            public AppLabelFilter(AppsFilterableAdapter adapter)
            {
                this.adapter = adapter;
            }

            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                // A null constraint counts as empty text, and empty text keeps every app; an app
                // with no label matches only then. For example, "ca" keeps "Calculator" and
                // "Camera".
                string text = constraint?.ToString() ?? string.Empty;
                var matches = adapter.allApps
                    .Where(t => text.Length == 0 || (t.Label ?? string.Empty).Contains(text, StringComparison.OrdinalIgnoreCase))
                    .ToList();

                return new FilterResults
                {
                    Values = new AppList { Apps = matches },
                    Count = matches.Count
                };
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                // Notify-on-change is off so that Clear and AddAll don't each refresh the list;
                // the single NotifyDataSetChanged redraws it once.
                adapter.SetNotifyOnChange(false);
                adapter.Clear();
                adapter.AddAll(((AppList)results.Values).Apps);
                adapter.NotifyDataSetChanged();
            }
        }
    }
}
