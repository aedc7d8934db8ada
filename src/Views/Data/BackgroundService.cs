using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using System.Threading;

namespace Com.TalmeRex.Launcher.Windows10.Views.Data
{
    /// <summary>
    /// Each start command posts one message to a worker thread, keeping the main thread free;
    /// Sticky asks the system to recreate the service if it is killed.
    /// </summary>
    [Service]
    public class BackgroundService : Android.App.Service
    {
        Looper looper;
        private ServiceHandler serviceHandler;

        public override IBinder OnBind(Intent intent) => null;

        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            Message msg = this.serviceHandler.ObtainMessage();
            msg.Arg1 = startId;
            this.serviceHandler.SendMessage(msg);

            return StartCommandResult.Sticky;
        }

        public override void OnCreate()
        {
            // Start up the thread running the service.  Note that we create a
            // separate thread because the service normally runs in the process's
            // main thread, which we don't want to block.

            var thread = new HandlerThread("ServiceStartArguments");
            thread.Start();

            // Get the HandlerThread's Looper and use it for our Handler 
            this.looper = thread.Looper;
            this.serviceHandler = new ServiceHandler(looper);
        }

        public override void OnDestroy()
        {
            // Ends the worker thread started in OnCreate.
            this.looper.Quit();
        }

        class ServiceHandler : Handler
        {
            public ServiceHandler(Looper looper) : base(looper)
            {

            }

            public override void HandleMessage(Message msg)
            {
                try
                {
                    // Blocks only the handler thread, delaying later queued start messages by five
                    // seconds each.
                    Thread.Sleep(1000 * 5);
                }
                catch (System.Exception)
                {
                    Thread.CurrentThread.Interrupt();
                }
            }
        }
    }

    [Service]
    public class BackgroundIntentService : IntentService
    {
        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                Thread.Sleep(1000 * 5);
            }
            catch (System.Exception)
            {
                Thread.CurrentThread.Interrupt();
            }
        }

        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            return base.OnStartCommand(intent, flags, startId);
        }
    }
}
