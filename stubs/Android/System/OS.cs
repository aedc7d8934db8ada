// Stand-in for Android.OS (Looper, Handler, HandlerThread, Message, Build, Bundle, IBinder, SystemClock):
// message queues run in real time on plain threads (the Android platform is not available here).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public static class SystemClock
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Counts from when this class is first used rather than from boot, unlike Android's uptime
        /// clock, which starts at boot and pauses in deep sleep.
        /// </summary>
        public static long UptimeMillis() => clock.ElapsedMilliseconds;
        // Due times round up, so a callback never runs before its delay has really passed; a plain
        // post (no delay) is due at once.
        internal static long DueIn(long delayMillis) => delayMillis <= 0 ? clock.ElapsedMilliseconds : (long)Math.Ceiling(clock.Elapsed.TotalMilliseconds) + delayMillis;
    }

    // A queue of (due time, callback) served by one thread: the device thread for the main looper
    // (through StandIn.Device.RunDue/RunLooper), a background thread for a HandlerThread.
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic] private static Looper current;
        private readonly object sync = new object();
        private readonly List<Entry> queue = new List<Entry>();
        private bool quit;

        private sealed class Entry { public long Due; public Handler Owner; public object Key; public Action Run; }

        internal Looper() { }

        public static Looper MainLooper => StandIn.Device.MainLooper;
        public static Looper MyLooper() => current;

        internal void MakeCurrent()
        {
            current = this;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
        }

        internal void Enqueue(Handler owner, object key, Action run, long delayMillis)
        {
            lock (sync)
            {
                if (quit) return;
                var e = new Entry { Due = SystemClock.DueIn(delayMillis), Owner = owner, Key = key, Run = run };
                int i = queue.Count;
                while (i > 0 && queue[i - 1].Due > e.Due) i--;
                queue.Insert(i, e);
                Monitor.PulseAll(sync);
            }
        }

        internal void Remove(Handler owner, object key)
        {
            lock (sync) queue.RemoveAll(e => e.Owner == owner && Equals(e.Key, key));
        }

        private Entry TakeDue()
        {
            lock (sync)
            {
                if (queue.Count == 0 || queue[0].Due > SystemClock.UptimeMillis()) return null;
                var e = queue[0];
                queue.RemoveAt(0);
                return e;
            }
        }

        private static void Run(Entry e)
        {
            // A throwing callback is printed and the loop goes on, unlike Android, where an
            // uncaught exception on a looper thread ends the app.
            try { e.Run(); }
            catch (Exception ex)
            {
                StandIn.Device.Print("error: " + ex.GetType().Name + ": " + ex.Message);
                Console.Error.WriteLine(ex);
            }
        }

        // Runs every callback that is due now (including those that become due while running).
        internal void RunDue()
        {
            for (int n = 0; n < 100000; n++)
            {
                var e = TakeDue();
                if (e == null) return;
                Run(e);
            }
        }

        // Serves the queue for ms of real time, sleeping until the next callback is due.
        internal void RunFor(int ms)
        {
            long end = SystemClock.UptimeMillis() + ms;
            while (true)
            {
                RunDue();
                long now = SystemClock.UptimeMillis();
                if (now >= end) return;
                lock (sync)
                {
                    long next = queue.Count > 0 ? Math.Min(queue[0].Due, end) : end;
                    if (next > now) Monitor.Wait(sync, (int)(next - now));
                }
            }
        }

        // The loop of a background looper thread.
        internal void Loop()
        {
            while (true)
            {
                Entry e;
                lock (sync)
                {
                    while (true)
                    {
                        if (quit) return;
                        long now = SystemClock.UptimeMillis();
                        if (queue.Count > 0 && queue[0].Due <= now) { e = queue[0]; queue.RemoveAt(0); break; }
                        Monitor.Wait(sync, queue.Count > 0 ? (int)(queue[0].Due - now) : Timeout.Infinite);
                    }
                }
                Run(e);
            }
        }

        public void Quit() { lock (sync) { quit = true; queue.Clear(); Monitor.PulseAll(sync); } }
    }

    // Lets `await` continuations resume on the looper's thread.
    internal sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper looper;
        public LooperSynchronizationContext(Looper looper) { this.looper = looper; }
        public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(null, null, () => d(state), 0);
    }

    public class Handler : Java.Lang.Object
    {
        public Looper Looper { get; }
        /// <summary>
        /// A thread without a looper falls back to the main looper in this stub, unlike Android,
        /// where this constructor throws.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
        public Handler(Looper looper) { Looper = looper ?? throw new ArgumentNullException(nameof(looper)); }

        public bool Post(Action action) => PostDelayed(action, 0);
        /// <summary>
        /// Always reports true, even when Enqueue drops the callback because the looper has quit,
        /// whereas Android returns false then.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis) { Looper.Enqueue(this, action, action, delayMillis); return true; }
        public void RemoveCallbacks(Action action) => Looper.Remove(this, action);

        public Message ObtainMessage() => new Message();
        public bool SendMessage(Message msg)
        {
            Looper.Enqueue(this, msg, () => HandleMessage(msg), 0);
            return true;
        }
        public virtual void HandleMessage(Message msg) { }
    }

    public sealed class Message : Java.Lang.Object
    {
        public int Arg1 { get; set; }
    }

    // A thread with its own looper.
    public class HandlerThread : Java.Lang.Object
    {
        private readonly Thread thread;
        private readonly ManualResetEventSlim ready = new ManualResetEventSlim();
        private Looper looper;

        public HandlerThread(string name)
        {
            thread = new Thread(() =>
            {
                looper = new Looper();
                looper.MakeCurrent();
                ready.Set();
                looper.Loop();
            }) { IsBackground = true, Name = name };
        }

        public void Start()
        {
            thread.Start();
            StandIn.Device.TrackThread(this);
        }

        // Blocks until the thread has made its looper (null before Start).
        public Looper Looper
        {
            get
            {
                if (!thread.IsAlive && looper == null) return null;
                ready.Wait();
                return looper;
            }
        }

        /// <summary>
        /// Always reports true, unlike Android, which returns false when the thread was never
        /// started.
        /// </summary>
        public bool Quit() { Looper?.Quit(); return true; }
    }

    public interface IBinder { }

    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map;
        public Bundle() { Map = new Dictionary<string, object>(); }
        public Bundle(Bundle other) { Map = new Dictionary<string, object>(other.Map); }

        public void PutAll(Bundle other) { foreach (var kv in other.Map) Map[kv.Key] = kv.Value; }
        public string GetString(string key) => Map.TryGetValue(key, out var v) ? v as string : null;
        public int GetInt(string key, int defaultValue = 0) => Map.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public long GetLong(string key, long defaultValue = 0) =>
            Map.TryGetValue(key, out var v) ? v is long l ? l : v is int i ? i : defaultValue : defaultValue;
    }

    public enum BuildVersionCodes { Kitkat = 19, M = 23 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)StandIn.Device.Profile.Sdk;
        }
    }
}
