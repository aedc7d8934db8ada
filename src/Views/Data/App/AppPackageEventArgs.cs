/*
 * Carries only a package name, for AppService events where one string identifies the app.
 */
using System;

namespace Com.TalmeRex.Launcher.Windows10.Views.Data.App
{
    public class AppPackageEventArgs : EventArgs
    {
        public string PackageName { get; private set; }

        public AppPackageEventArgs(string packageName)
        {
            this.PackageName = packageName;
        }
    }
}
