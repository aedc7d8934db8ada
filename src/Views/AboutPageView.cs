/*
 * Shows the launcher's about page: it paints two button backgrounds with the app's accent color
 * and fills a text view with the installed package's version name. All of this happens once in
 * Initialize. The one-time and recurring population hooks do no work. The recurring hook uses a
 * zero interval and returns false.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Util;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    public class AboutPageView : DynamicViewLayoutBase
    {
        public AboutPageView(Context context)
            : base(context)
        {
        }

        public AboutPageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public AboutPageView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected override int RecurringIntervalInMilliSeconds => 0;

        public override void Initialize()
        {
            base.Initialize();
            LinearLayout controlCenterButton = FindViewById<LinearLayout>(Resource.Id.controlCenterButtonImageView);
            LinearLayout appsButton = FindViewById<LinearLayout>(Resource.Id.appsButtonImageview);
            // The color is read through ContextCompat from the activity's resources, and the same
            // value is applied to both buttons. The casts below require both views to have a
            // GradientDrawable background in the layout, or they throw InvalidCastException.
            int accentColor = ContextCompat.GetColor(this.mainActivity, Resource.Color.accent);
            ((GradientDrawable)controlCenterButton.Background).SetColor(accentColor);
            ((GradientDrawable)appsButton.Background).SetColor(accentColor);

            // GetPackageInfo with flags 0 looks up this app's own package by its name and takes
            // only the VersionName string from it.
            var version = mainActivity.ApplicationContext.PackageManager.GetPackageInfo(mainActivity.ApplicationContext.PackageName, 0).VersionName;

            TextView launcherVersion = FindViewById<TextView>(Resource.Id.launcherVersion);
            // string.Format fills only a {0} placeholder, so the version shows up only if the
            // about_version resource contains one.
            string launcherVersionString = string.Format(mainActivity.GetString(Resource.String.about_version), version);
            launcherVersion.Text = launcherVersionString;
        }

        protected override async Task OneTimePopulationWorkAsync()
        {
            await Task.Delay(0);
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);
            return false;
        }
    }
}
