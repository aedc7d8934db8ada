// Stand-in for the view parts of Android.App.Activity (content view, view lookup, inflater, window); the rest of
// Activity is the SYSTEM part.
using Android.Views;

namespace Android.App
{
    public partial class Activity
    {
        StandIn.ContentFrame contentRoot;

        // The screen-sized frame that SetContentView fills.
        internal StandIn.ContentFrame ContentRoot => contentRoot ??= new StandIn.ContentFrame(this);

        public virtual void SetContentView(int layoutResID)
        {
            ContentRoot.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, ContentRoot);
        }

        public virtual View FindViewById(int id) => ContentRoot.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public virtual LayoutInflater LayoutInflater => new LayoutInflater(this);
    }
}
