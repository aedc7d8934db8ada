/*
 * A pinned app tile built on DesktopAppControl that hides the app label, stacks vertically and
 * offers a long-press menu with an unpin option. The unpin menu item goes to the activity's app
 * service; every other menu item falls through to the base handler.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Data.App;
using System;

namespace Com.TalmeRex.Launcher.Windows10.Views.Controls
{
    public class PinnedAppControl : DesktopAppControl
    {
        public WindowsStartViewLayout WindowsStartViewReference { get; set; }

        public PinnedAppControl(MainActivity context) : base(context) { }

        public PinnedAppControl(MainActivity context, IAttributeSet attrs) : base(context, attrs) { }

        public PinnedAppControl(MainActivity context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected override void SetCustomConfiguration()
        {
            Orientation = Orientation.Vertical;
            var appLabelText = FindViewById<TextView>(Resource.Id.appLabelText);
            appLabelText.Visibility = ViewStates.Gone;
            SetOnTouchListener(this);
        }

        public override void Initialze(App app, AppType appType)
        {
            base.Initialze(app, appType);
        }

        protected override void OnMenuItemClick(object sender, EventArgs e)
        {
            // Unpin is handled here and returns early, so the base handler never sees it.
            if (((PopupMenuItemControl)sender).ItemId == Resource.Id.menu_unPinApp)
            {
                mainActivity.AppService.UnpinApp(PackageName);
                return;
            }

            base.OnMenuItemClick(sender, e);
        }

        public override bool OnLongClick(View v)
        {
            PlaySoundEffect(Android.Views.SoundEffects.Click);

            var popupMenu = new IconizedMenu(mainActivity, this);
            popupMenu.MenuItemClicked += OnMenuItemClick;
            popupMenu.Inflate(Resource.Menu.pinned_app_menu);

            // When pinning is locked, the unpin item stays in the menu but is disabled.
            if(mainActivity.LauncherSettings.LockPinningApps)
            {
                popupMenu.DisableMenuItem(Resource.Id.menu_unPinApp);
            }

            popupMenu.Show();

            // Returning true consumes the long press, so no click follows it.
            return true;
        }

        /// <summary>
        /// This is left empty, so Move calls on a pinned tile change neither its position nor any
        /// stored state.
        /// </summary>
        protected override void Move(int newX, int newY, bool snap, bool persistToLocalStorage)
        {
        }
    }
}
