/*
 * Serves as the home-screen launcher activity. OnCreate sets the culture, registers icon fonts and
 * broadcast receivers, and builds the services before inflating and initializing the layouts, so
 * the services exist by the time the layouts are set up. The services, widget host and layouts are
 * then exposed as properties. Activity results, permission results and system alerts are passed on
 * to other code through events or the PermissionsManager. Each OnPause returns to the desktop, and
 * two pauses within 1400 ms raise DoubleClickOnHomeButton.
 */
using System;
using System.Globalization;
using Android;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Com.TalmeRex.Launcher.Windows10.Services;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views;
using Com.TalmeRex.Launcher.Windows10.Views.Data.App;
using Com.TalmeRex.Launcher.Windows10.Views.Data.Settings;
using Com.TalmeRex.Launcher.Windows10.Widgets;
using JoanZapata.XamarinIconify;
using JoanZapata.XamarinIconify.Fonts;
using Console = System.Console;
using static Com.TalmeRex.Launcher.Windows10.Services.SystemAlertsReceiver;
using static System.String;

namespace Com.TalmeRex.Launcher.Windows10 {
    /// <summary>
    /// SingleTask with the Home category keeps a single launcher instance, and the listed
    /// configuration changes are handled without recreating the activity, so fields survive
    /// rotation.
    /// </summary>
    [Activity(
        Label = "@string/app_name", Theme = "@style/AppTheme.Wallpaper", MainLauncher = true,
        LaunchMode = LaunchMode.SingleTask,
        StateNotNeeded = true, ClearTaskOnLaunch = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden |
                               ConfigChanges.ScreenSize)]
    [IntentFilter(new[] { Intent.ActionMain},
        Categories = new[] {Intent.CategoryHome, Intent.CategoryDefault })]
    public class MainActivity : AppCompatActivity {
        private static readonly string TAG = typeof(MainActivity).Name;
        private MainLayout mainLayout;
        private AppChangeReceiver appChangeReceiver;
        private WinXNotificationReceiver notificationReceiver;

        public AppWidgetManager AppWidgetManager { get; private set; }
        public LauncherAppWidgetHost AppWidgetHost { get; private set; }


        public delegate void ActivityResultEventHandler(object sender, ActivityResultEventArgs e);

        public event ActivityResultEventHandler ActivityResultCalled;

        public delegate void SystemAlertsEventHandler(object sender, SystemAlertsEventArgs e);

        public event SystemAlertsEventHandler SystemAlertsReceived;

        public WindowsTaskBarLayout WindowsTaskBarLayout { get; private set; }
        public event EventHandler DoubleClickOnHomeButton;
        // Time of the previous OnPause; it starts at the DateTime default and is compared against
        // the next pause.
        private DateTime homePageClickTime;

        protected override void OnCreate(Bundle savedInstanceState) {
            Log.Debug(TAG, "Calling OnCrete");
            // Runs first so CurrentCulture is set before anything else in OnCreate.
            SetCurrentCulture();
            // The icon modules are registered before the content view is inflated, so views that
            // render icons can find their fonts.
            Iconify.With(new FontAwesomeModule())
                .With(new EntypoModule())
                .With(new TypiconsModule())
                .With(new MaterialModule())
                .With(new MaterialCommunityModule())
                .With(new WeathericonsModule())
                .With(new SimpleLineIconsModule())
                .With(new MeteoconsModule())
                .With(new IonIconsModule())
                .With(new WinXFontModule());
            base.OnCreate(savedInstanceState);
            RegisterBroadcastReceivers();
            InitializeServices();
            SetContentView(Resource.Layout.activity_main);
            InitializeLayouts();
        }

        public AppService AppService { get; private set; }
        public DeviceConstants DeviceConstants { get; private set; }
        public WindowsManager WindowsManager { get; private set; }
        public LauncherSettings LauncherSettings { get; private set; }
        public LocalStorageService LocalStorageService { get; private set; }
        public SystemAlertsReceiver AlertsReceiver { get; private set; }

        public CultureInfo CurrentCulture { get; private set; }
        public PermissionsManager PermissionsManager { get; private set; }

        private void SetCurrentCulture() {
            // CreateSpecificCulture turns a neutral tag such as "en" into a specific culture; a
            // tag like "en-US" is used as is.
            var locale = Resources.Configuration.Locale.ToLanguageTag();
            CurrentCulture = CultureInfo.CreateSpecificCulture(locale);
        }

        // LocalStorageService must exist before LauncherSettings.GetInstance, which is given it.
        // Permission results come back through OnRequestPermissionsResult.
        private void InitializeServices() {
            DeviceConstants = new DeviceConstants(this);
            LocalStorageService = new LocalStorageService(this);
            AppService = new AppService(this);
            PermissionsManager = new PermissionsManager(this);
            PermissionsManager.RequestAllNeededPermissions();
            // The notification listener is started only on KitKat or newer, and any failure to
            // start it is ignored so the launcher still comes up.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat) {
                try {
                    StartService(new Intent(this, typeof(LauncherNotificationListenerService)));
                }
                catch (Exception) {
                }
            }

            LauncherSettings = LauncherSettings.GetInstance(LocalStorageService);
            
            AppWidgetManager = AppWidgetManager.GetInstance(this);
            // The widget host uses the resource id appwidget_host as its host id. It listens only
            // between OnStart and OnStop.
            AppWidgetHost = new LauncherAppWidgetHost(this, Resource.Id.appwidget_host);
        }

        // Sends count identical broadcasts, each naming the Gmail package as the notification
        // source.
        private void SetDummyBadgeCountForGmailApp(int count = 1) {
            for (var i = 0; i < count; i++) {
                Intent ni = new Intent(LauncherNotificationListenerService.BroadcastIntent);
                ni.PutExtra(LauncherNotificationListenerService.NotificationPackage, "com.google.android.gm");
                SendBroadcast(ni);
            }
        }


        // WindowsManager is created after both layouts are found and initialized. OnPause calls
        // it, so OnPause would fail if this step had not run.
        private void InitializeLayouts() {
            mainLayout = FindViewById<MainLayout>(Resource.Id.layout_main);
            mainLayout.Initialize();
            WindowsTaskBarLayout = FindViewById<WindowsTaskBarLayout>(Resource.Id.layout_winTaskBar);
            WindowsTaskBarLayout.Initialize();
            WindowsManager = new WindowsManager(this);
        }


        protected override void OnStart() {
            base.OnStart();
            try {
                // Exceptions from StartListening are swallowed so a widget failure does not stop
                // the activity from starting.
                AppWidgetHost?.StartListening();
            }
            catch {
            }
        }

        protected override void OnStop() {
            base.OnStop();
            try {
                AppWidgetHost?.StopListening();
            }
            catch {
            }
        }

        protected override void OnPause() {
            base.OnPause();
            // Every pause, including a Home press, returns to the desktop.
            WindowsManager.ShowDesktop();
            // Example: two pauses 900 ms apart fall within the 1400 ms threshold and raise the
            // event. The timestamp is updated either way.
            if (Utilities.IsTimeWithinThreshold(homePageClickTime, 1400))
                DoubleClickOnHomeButton?.Invoke(this, new EventArgs());
            homePageClickTime = DateTime.Now;
        }

        protected override void OnDestroy() {
            // The taskbar is torn down before the receivers that were registered in OnCreate are
            // unregistered.
            WindowsTaskBarLayout.OnDestroy();
            UnregisterBroadcastReceivers();
            base.OnDestroy();
        }

        // Existing receiver instances are reused. The SystemAlertsReceived relay is attached on
        // every call, so calling this method twice would forward each alert twice.
        private void RegisterBroadcastReceivers() {
            if (appChangeReceiver == null) {
                appChangeReceiver = new AppChangeReceiver();
            }

            RegisterReceiver(appChangeReceiver, appChangeReceiver.IntentFilter);

            if (notificationReceiver == null) {
                notificationReceiver = new WinXNotificationReceiver(this);
            }


            RegisterReceiver(notificationReceiver, notificationReceiver.IntentFilter);

            if (AlertsReceiver == null) {
                AlertsReceiver = new SystemAlertsReceiver();
            }

            RegisterReceiver(AlertsReceiver, AlertsReceiver.IntentFilter);
            // Re-raises each alert with this activity as the sender.
            AlertsReceiver.SystemAlertsReceived += (sender, e) => {
                SystemAlertsReceived?.Invoke(this, e);
            };
        }

        // UnregisterReceiver requires each receiver to be registered, which
        // RegisterBroadcastReceivers does in OnCreate.
        private void UnregisterBroadcastReceivers() {
            UnregisterReceiver(appChangeReceiver);
            UnregisterReceiver(notificationReceiver);
            UnregisterReceiver(AlertsReceiver);
        }

        // Does not call the base method. Every result goes to ActivityResultCalled subscribers,
        // who must filter by requestCode themselves.
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
            ActivityResultCalled?.Invoke(this, new ActivityResultEventArgs(requestCode, resultCode, data));
        }

        // An async void override, so the activity does not wait for PermissionsManager to finish
        // handling the result.
        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions,
            Permission[] grantResults) {
            await PermissionsManager.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


    }
}
