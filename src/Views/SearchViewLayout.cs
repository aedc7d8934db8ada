/*
 * Searches installed apps and the web from one panel. The layout registers itself as the
 * SearchView's query listener. Each text change filters an adapter of installed apps shown in a
 * ListView, and non-empty text reveals two buttons that open a web or app-store search in the
 * browser. The escaped query fields are shared state: OnQueryTextChange writes them and
 * OnSearchButtonClick reads them. Initialize also subscribes to AppService.AppsRemovedOrAdded so
 * the app list and adapter are rebuilt whenever apps change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Adapters;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;
using Com.TalmeRex.Launcher.Windows10.Views.Data.App;
using Xamarin.Essentials;
using static Android.Widget.SearchView;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    public class SearchViewLayout : DynamicViewLayoutBase, IOnQueryTextListener
    {
        private const string GoogleSearchUriFormat = "https://www.google.com/search?q={0}";
        private const string AppStoreSearchUriFormat = "https://play.google.com/store/search?q={0}";
        /// <summary>
        /// These ids are handed to ConfigureAsyncButtonHandlers and come back as buttonId, which is
        /// how the shared click handler picks which URL to build.
        /// </summary>
        private const int SearchWeb = 1;
        private const int SearchAppStore = 2;

        private CompoundButtonControl searchWebLink;
        private CompoundButtonControl searchAppStore;
        private SearchView searchTextView;
        private ListView resultListView;
        private List<App> apps;
        private ArrayAdapter<App> adapter;
        private string webSearchQuery;
        private string appStoreSearchQuery;

        public SearchViewLayout(Context context)
                : base(context)
        {
        }

        public SearchViewLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public SearchViewLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }


        public override void Initialize()
        {
            base.Initialize();
            mainActivity.AppService.AppsRemovedOrAdded += AppService_AppsRemovedOrAdded;
            this.searchWebLink = FindViewById<CompoundButtonControl>(Resource.Id.webSearch);
            this.searchAppStore = FindViewById<CompoundButtonControl>(Resource.Id.appStoreSearch);
            this.searchWebLink.ConfigureAsyncButtonHandlers(mainActivity, SearchWeb, this.OnSearchButtonClick);
            this.searchAppStore.ConfigureAsyncButtonHandlers(mainActivity, SearchAppStore, this.OnSearchButtonClick);

            searchTextView = FindViewById<SearchView>(Resource.Id.searchText);
            searchTextView.SetOnQueryTextListener(this);

            this.resultListView = FindViewById<ListView>(Resource.Id.listViewSearchResults);

            InitializeAdapter();
        }

        public async Task OnSearchButtonClick(MainActivity mainActivity, View button, int? buttonId)
        {
            string uri = string.Empty;
            // Value throws if buttonId is null, and both registrations pass a non-null id. Any
            // other id leaves uri empty.
            switch (buttonId.Value)
            {
                case SearchWeb:
                    if (!string.IsNullOrEmpty(this.webSearchQuery))
                    {
                        uri = string.Format(GoogleSearchUriFormat, this.webSearchQuery);
                    }
                    break;
                case SearchAppStore:
                    if (!string.IsNullOrEmpty(this.appStoreSearchQuery))
                    {
                        uri = string.Format(AppStoreSearchUriFormat, this.appStoreSearchQuery);
                    }
                    break;
            }

            // No browser opens when the matching query is empty or was never set.
            if (!string.IsNullOrEmpty(uri))
            {
                await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
            }
        }

        private void AppService_AppsRemovedOrAdded(object sender, EventArgs e)
        {
            InitializeAdapter();
        }

        private void InitializeAdapter()
        {
            // The list and adapter are both replaced, and the ListView is pointed at the new
            // adapter, so the submit check always searches the current app list.
            this.apps = mainActivity.AppService.GetAllInstalledApps();
            this.adapter = new AppsFilterableAdapter(mainActivity, Resource.Layout.app_drawer_tile, this.apps);
            this.resultListView.Adapter = this.adapter;
        }


        protected override int RecurringIntervalInMilliSeconds => 0;

        protected override async Task OneTimePopulationWorkAsync()
        {
            Utilities.ShowSoftKeyboard(this.mainActivity, this.searchTextView);
            await Task.Delay(0);
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);

            return false;
        }


        public bool OnQueryTextChange(string newText)
        {
            // The filter runs for every change, including empty text, which hands the adapter an
            // empty filter string.
            this.adapter.Filter.InvokeFilter(newText);
            if (!string.IsNullOrEmpty(newText))
            {
                // EscapeDataString encodes a space as %20. For "maps app" the web query becomes
                // "maps+app", while the store query keeps "maps%20app".
                this.webSearchQuery = Uri.EscapeDataString(newText).Replace("%20", "+");
                this.appStoreSearchQuery = Uri.EscapeDataString(newText);
                this.searchWebLink.Visibility = ViewStates.Visible;
                this.searchAppStore.Visibility = ViewStates.Visible;
            }
            else
            {
                this.searchWebLink.Visibility = ViewStates.Gone;
                this.searchAppStore.Visibility = ViewStates.Gone;
            }
            // Returning false leaves the event to SearchView's default handling.
            return false;
        }

        public bool OnQueryTextSubmit(string query)
        {
            // The match is a case-insensitive substring test on app labels. A label that contains
            // the query is enough to re-apply the filter instead of showing the toast.
            bool foundApp = this.apps.Any(app => app.Label.Contains(query, StringComparison.OrdinalIgnoreCase));
            if (foundApp)
            {
                this.adapter.Filter.InvokeFilter(query);
            }
            else
            {
                // The query is wrapped in single quotes before it goes into the search_null format
                // string.
                string toastMsg = string.Format(this.mainActivity.GetString(Resource.String.search_null), $"'{query}'");
                Utilities.ShowToast(mainActivity, toastMsg);
            }
            return false;
        }

    }
}
