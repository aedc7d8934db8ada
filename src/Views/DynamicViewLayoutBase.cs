using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    /// <summary>
    /// A panel of the main layout (start menu, search, the tray panels). Each time it is shown its
    /// one-time work runs, then its recurring work, again every RecurringIntervalInMilliSeconds
    /// while it stays shown and the work returns true. A panel that hides itself in its one-time
    /// work (a missing permission, say) does no recurring work.
    /// </summary>
    public abstract class DynamicViewLayoutBase : LinearLayout
    {
        protected MainActivity mainActivity;
        protected bool initialized;

        private Handler handler;
        private Action recurringCallback;

        /// <summary>
        /// Raised on every Show and Hide, so work started for an earlier showing stops once the
        /// panel was hidden or shown again.
        /// </summary>
        private int showingId;

        protected DynamicViewLayoutBase(Context context) : base(context)
        {
            mainActivity = context as MainActivity;
        }

        protected DynamicViewLayoutBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            mainActivity = context as MainActivity;
        }

        protected DynamicViewLayoutBase(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            mainActivity = context as MainActivity;
        }

        /// <summary>
        /// Zero (or less) means the recurring work runs once per showing.
        /// </summary>
        protected abstract int RecurringIntervalInMilliSeconds { get; }

        protected abstract Task OneTimePopulationWorkAsync();

        /// <summary>
        /// Returns true to run again after the interval.
        /// </summary>
        protected abstract Task<bool> RecurringPopulationWorkAsync();

        public virtual void Initialize()
        {
            mainActivity = (MainActivity)Context;
            handler = new Handler(Looper.MainLooper);
            initialized = true;
        }

        public void Show()
        {
            if (!initialized)
            {
                Initialize();
            }

            int id = ++showingId;
            StopRecurringWork();
            Visibility = ViewStates.Visible;
            PopulateAsync(id);
        }

        public void Hide()
        {
            ++showingId;
            StopRecurringWork();
            Visibility = ViewStates.Gone;
        }

        private void StopRecurringWork()
        {
            if (handler != null && recurringCallback != null)
            {
                handler.RemoveCallbacks(recurringCallback);
                recurringCallback = null;
            }
        }

        private bool StillShowing(int id) => id == showingId && Visibility == ViewStates.Visible;

        /// <summary>
        /// async void, as a click handler would be: a failure surfaces on the main looper.
        /// </summary>
        private async void PopulateAsync(int id)
        {
            await OneTimePopulationWorkAsync();
            if (StillShowing(id))
            {
                await RunRecurringWorkAsync(id);
            }
        }

        private async Task RunRecurringWorkAsync(int id)
        {
            bool again = await RecurringPopulationWorkAsync();
            if (again && RecurringIntervalInMilliSeconds > 0 && StillShowing(id))
            {
                recurringCallback = async () =>
                {
                    if (StillShowing(id))
                    {
                        await RunRecurringWorkAsync(id);
                    }
                };
                handler.PostDelayed(recurringCallback, RecurringIntervalInMilliSeconds);
            }
        }
    }
}
