/*
 * Wraps the request code, result code and returned intent of one activity result as event
 * arguments; the constructor sets all three, and the private setters keep them read-only from
 * outside.
 */
using System;
using Android.App;
using Android.Content;

namespace Com.TalmeRex.Launcher.Windows10.Utility
{
    /// <summary>
    /// An activity result as MainActivity.OnActivityResult received it.
    /// </summary>
    public class ActivityResultEventArgs : EventArgs
    {
        public int RequestCode { get; private set; }

        public Result ResultCode { get; private set; }

        public Intent Data { get; private set; }

        public ActivityResultEventArgs(int requestCode, Result resultCode, Intent data)
        {
            this.RequestCode = requestCode;
            this.ResultCode = resultCode;
            this.Data = data;
        }
    }
}
