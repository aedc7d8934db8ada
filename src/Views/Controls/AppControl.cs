using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Data.App;

namespace Com.TalmeRex.Launcher.Windows10.Views.Controls
{
    /// <summary>
    /// An app tile: icon, label (appLabelText) and a notification badge. A tap launches the app, a
    /// long press opens the app menu (add to desktop, pin to start, uninstall).
    /// </summary>
    public class AppControl : LinearLayout, View.IOnClickListener, View.IOnLongClickListener
    {
        protected MainActivity mainActivity;
        protected TextView labelTextView;

        private FrameLayout iconFrame;
        private TextView badgeView;
        private App app;
        private int badgeCount;

        public ImageView IconView { get; private set; }

        public string PackageName { get; private set; }

        public AppType AppType { get; private set; }

        /// <summary>
        /// The badge shows the count when above zero and is hidden otherwise.
        /// </summary>
        public int BadgeCount
        {
            get { return badgeCount; }
            set
            {
                badgeCount = value;
                badgeView.Text = value.ToString();
                badgeView.Visibility = value > 0 ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public AppControl(MainActivity context) : base(context)
        {
            DrawViews(context);
        }

        public AppControl(MainActivity context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }

        public AppControl(MainActivity context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        private void DrawViews(MainActivity context)
        {
            mainActivity = context;
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.view_app_control, this);

            Orientation = Orientation.Vertical;
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            iconFrame = FindViewById<FrameLayout>(Resource.Id.appIconFrame);
            IconView = FindViewById<ImageView>(Resource.Id.appIcon);
            badgeView = FindViewById<TextView>(Resource.Id.appBadge);
            labelTextView = FindViewById<TextView>(Resource.Id.appLabelText);
            BadgeCount = 0;
        }

        public virtual void Initialze(App app, AppType appType)
        {
            this.app = app;
            PackageName = app.PackageName;
            AppType = appType;
            IconView.SetImageDrawable(app.Icon);
            labelTextView.Text = app.Label;
            BadgeCount = app.BadgeCount;

            SetOnClickListener(this);
            SetOnLongClickListener(this);
            SetCustomConfiguration();
        }

        /// <summary>
        /// What a kind of tile changes after Initialze; a plain tile keeps icon over label.
        /// </summary>
        protected virtual void SetCustomConfiguration()
        {
        }

        /// <summary>
        /// Hides icon, badge and label, for a tile that shows other content (a widget).
        /// </summary>
        public void HideControls()
        {
            iconFrame.Visibility = ViewStates.Gone;
            labelTextView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The icon's width and height in px.
        /// </summary>
        public void SetAppSize(int size)
        {
            IconView.LayoutParameters = new FrameLayout.LayoutParams(size, size);
        }

        public virtual void OnClick(View v)
        {
            LaunchApp(mainActivity, PackageName);
        }

        public virtual bool OnLongClick(View v)
        {
            if (string.IsNullOrEmpty(PackageName))
            {
                return false;
            }

            PlaySoundEffect(SoundEffects.Click);
            var menu = CreateAppMenu(mainActivity, v, PackageName);
            menu.MenuItemClicked += OnMenuItemClick;
            menu.Show();
            return true;
        }

        protected virtual void OnMenuItemClick(object sender, EventArgs e)
        {
            HandleAppMenuItem(mainActivity, ((PopupMenuItemControl)sender).ItemId, app);
        }

        /// <summary>
        /// Launching leaves the launcher, so its panels close. A tile without a package (the
        /// Personalize sample) launches nothing.
        /// </summary>
        internal static void LaunchApp(MainActivity mainActivity, string packageName)
        {
            if (string.IsNullOrEmpty(packageName))
            {
                return;
            }

            Utilities.UpdateDynamicViewsVisibility(mainActivity, true);
            mainActivity.AppService.LaunchApp(packageName);
        }

        /// <summary>
        /// The app menu of the start panel and the search list: pin is hidden for a pinned app and
        /// disabled while pinning is locked.
        /// </summary>
        internal static IconizedMenu CreateAppMenu(MainActivity mainActivity, View anchor, string packageName)
        {
            var menu = new IconizedMenu(mainActivity, anchor);
            menu.Inflate(Resource.Menu.app_context_menu);
            if (mainActivity.AppService.IsAppPinned(packageName))
            {
                menu.HideMenuItem(Resource.Id.pinAppToTaskbar);
            }

            if (mainActivity.LauncherSettings.LockPinningApps)
            {
                menu.DisableMenuItem(Resource.Id.pinAppToTaskbar);
            }

            return menu;
        }

        internal static void HandleAppMenuItem(MainActivity mainActivity, int itemId, App app)
        {
            switch (itemId)
            {
                case Resource.Id.addToDesktop:
                    Utilities.UpdateDynamicViewsVisibility(mainActivity, true);
                    mainActivity.AppService.AddAppToDesktop(app);
                    break;
                case Resource.Id.pinAppToTaskbar:
                    if (!mainActivity.LauncherSettings.LockPinningApps)
                    {
                        mainActivity.AppService.PinApp(app);
                    }
                    break;
                case Resource.Id.UninstallContextMenuItem:
                    mainActivity.AppService.RequestUninstall(app.PackageName);
                    break;
            }
        }
    }
}
