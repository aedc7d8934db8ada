/*
 * Carries the App that an AppService event (added, pinned, badge updated) refers to.
 */
using System;

namespace Com.TalmeRex.Launcher.Windows10.Views.Data.App
{
    public class AppEventArgs : EventArgs
    {
        public App App { get; private set; }

        public AppEventArgs(App app)
        {
            this.App = app;
        }
    }
}
