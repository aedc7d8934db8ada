// Stand-in for Android.Content.PM (PackageManager over the profile's installed packages, PackageInfo,
// ResolveInfo, ActivityInfo and the enums) (the Android platform is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }
    public enum LaunchMode { SingleTask = 2 }

    [Flags]
    public enum ConfigChanges { KeyboardHidden = 0x20, Orientation = 0x80, ScreenSize = 0x400 }

    /// <summary>
    /// Has no members, and both QueryIntentActivities and GetPackageInfo ignore the flags they are
    /// given, whereas on Android flags ask for extra package details.
    /// </summary>
    [Flags]
    public enum PackageInfoFlags { }

    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager() { }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        private static StandIn.Profile.PackageSpec Find(string packageName) =>
            StandIn.Device.Profile.Packages.FirstOrDefault(p => p.Package == packageName);

        // Installed packages each have one launchable activity (MAIN/LAUNCHER).
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var list = new List<ResolveInfo>();
            // Only the intent's action and package are checked here, unlike Android, which also
            // matches categories, data and components against intent filters.
            if (intent.Action != Intent.ActionMain) return list;
            foreach (var p in StandIn.Device.Profile.Packages.ToList())
                if (intent.Package == null || intent.Package == p.Package)
                    list.Add(new ResolveInfo(new ActivityInfo(p.Package, p.Package + ".MainActivity", p.Label)));
            return list;
        }

        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (Find(packageName) == null) return null;
            return new Intent(Intent.ActionMain)
            {
                Package = packageName, Component = new ComponentName(packageName, packageName + ".MainActivity")
            }.AddCategory(Intent.CategoryLauncher);
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == StandIn.Device.PackageName)
                return new PackageInfo { VersionName = StandIn.Device.ManifestAttribute("versionName") };
            var p = Find(packageName) ?? throw new NameNotFoundException(packageName);
            return new PackageInfo { VersionName = p.Version };
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        private readonly string label;
        internal ActivityInfo(string packageName, string name, string label) { PackageName = packageName; Name = name; this.label = label; }
        public string PackageName { get; }
        public string Name { get; }
        public string LoadLabel(PackageManager pm) => label ?? Name;
        public Drawable LoadIcon(PackageManager pm) => StandIn.Device.IconFor(PackageName);
    }

    public class ResolveInfo : Java.Lang.Object
    {
        internal ResolveInfo(ActivityInfo info) { ActivityInfo = info; }
        public ActivityInfo ActivityInfo { get; }
        public string LoadLabel(PackageManager pm) => ActivityInfo.LoadLabel(pm);
        public Drawable LoadIcon(PackageManager pm) => ActivityInfo.LoadIcon(pm);
    }
}
