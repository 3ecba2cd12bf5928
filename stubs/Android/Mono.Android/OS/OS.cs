// Stand-in for Android.OS: Bundle, Build, SystemClock, and the main-thread Looper with its Handler.
// The main looper is a plain message queue: Handler.Post, Activity.RunOnUiThread, the Rx main-thread scheduler
// and UI await-continuations all land in it and run one at a time, in order. Messages run when the host pumps
// it (AndroidHost.Idle / RunUntil, or Looper.Loop on a thread of the host's choosing). Time is the uptime clock,
// which the host can move forward to run delayed posts without waiting.
using Android.Runtime;


namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object?> _values = new();

        public Bundle()
        {
        }

        public Bundle(Bundle? other)
        {
            if (other != null)
            {
                PutAll(other);
            }
        }

        public bool IsEmpty => _values.Count == 0;

        public int Size() => _values.Count;

        public ICollection<string> KeySet() => _values.Keys.ToList();

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void Remove(string key) => _values.Remove(key);

        public void Clear() => _values.Clear();

        public void PutAll(Bundle other)
        {
            foreach (var (key, value) in other._values)
            {
                _values[key] = value;
            }
        }

        public void PutString(string key, string? value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutLong(string key, long value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public void PutDouble(string key, double value) => _values[key] = value;
        public void PutFloat(string key, float value) => _values[key] = value;
        public void PutBundle(string key, Bundle? value) => _values[key] = value;

        public string? GetString(string key) => Get<string?>(key, null);
        public string? GetString(string key, string? defaultValue) => Get(key, defaultValue) ?? defaultValue;
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public long GetLong(string key) => Get(key, 0L);
        public long GetLong(string key, long defaultValue) => Get(key, defaultValue);
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public double GetDouble(string key) => Get(key, 0d);
        public double GetDouble(string key, double defaultValue) => Get(key, defaultValue);
        public float GetFloat(string key) => Get(key, 0f);
        public float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public Bundle? GetBundle(string key) => Get<Bundle?>(key, null);

        /// <summary>Not Android API: saved state that Android would parcel (fragment state and the like).</summary>
        internal void PutState(string key, object? value) => _values[key] = value;

        internal T? GetState<T>(string key) where T : class => _values.GetValueOrDefault(key) as T;

        /// <summary>As in Android, a value of another type reads as the default.</summary>
        private T Get<T>(string key, T defaultValue)
            => _values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    public static class Build
    {
        public const string Manufacturer = "StandIn";
        public const string Model = "StandIn Phone";
        public const string Brand = "standin";
        public const string Device = "standin";

        public static class VERSION
        {
            /// <summary>
            /// Settable here so the host can choose an API level; Android's SDK_INT is a read-only
            /// constant of the running system.
            /// </summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.UpsideDownCake;

            /// <summary>
            /// Derived as SdkInt minus 20, so UpsideDownCake (34) gives "14"; Android reads the
            /// release string from the system instead.
            /// </summary>
            public static string Release => ((int)SdkInt - 20).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public static class SystemClock
    {
        private static readonly long Start = Environment.TickCount64;
        private static long _advanced;

        public static long UptimeMillis() => Environment.TickCount64 - Start + Interlocked.Read(ref _advanced);

        /// <summary>
        /// Same as uptime here, whereas Android's elapsed realtime also counts time spent in deep
        /// sleep.
        /// </summary>
        public static long ElapsedRealtime() => UptimeMillis();

        /// <summary>Not Android API: moves the uptime clock forward (AndroidHost.AdvanceClock).</summary>
        internal static void Advance(TimeSpan by) => Interlocked.Add(ref _advanced, (long)by.TotalMilliseconds);
    }

    public sealed class Looper : Java.Lang.Object
    {
        private static Looper? _main;

        [ThreadStatic]
        private static Looper? _current;

        private readonly object _gate = new();
        private readonly List<Message> _queue = new();
        private readonly LooperSynchronizationContext _context;
        private long _sequence;
        private bool _quit;
        private int _depth;

        private Looper(Thread thread)
        {
            Thread = thread;
            _context = new LooperSynchronizationContext(this);
        }

        public Thread Thread { get; }

        /// <summary>
        /// Compares the thread-static current looper, which RunOnLooper swaps in, where Android
        /// compares the looper's thread with the calling thread.
        /// </summary>
        public bool IsCurrentThread => _current == this;

        /// <summary>The main looper; made on first use for the calling thread if the host did not prepare it.</summary>
        public static Looper MainLooper
        {
            get
            {
                if (_main == null)
                {
                    lock (typeof(Looper))
                    {
                        if (_main == null)
                        {
                            PrepareMainLooper();
                        }
                    }
                }

                return _main!;
            }
        }

        public static Looper? MyLooper() => _current;

        public static void Prepare()
        {
            if (_current != null)
            {
                throw new Java.Lang.RuntimeException("Only one Looper may be created per thread");
            }

            _current = new Looper(Thread.CurrentThread);
        }

        public static void PrepareMainLooper()
        {
            if (_main != null)
            {
                throw new Java.Lang.IllegalStateException("The main Looper has already been prepared.");
            }

            _main = new Looper(Thread.CurrentThread);
            _current ??= _main;
            AndroidStandIn.AndroidHost.OnMainLooperPrepared(_main);
        }

        /// <summary>Runs messages as they come due until Quit, on the calling thread.</summary>
        public static void Loop()
        {
            var looper = _current ?? throw new Java.Lang.RuntimeException("No Looper; Looper.prepare() wasn't called on this thread.");
            looper.Pump(() => looper._quit, Timeout.InfiniteTimeSpan, true);
        }

        /// <summary>
        /// Only raises the flag that ends Loop: messages already queued stay, and later posts are
        /// still accepted, whereas Android's quit drops pending messages and refuses new ones.
        /// </summary>
        public void Quit()
        {
            lock (_gate)
            {
                _quit = true;
                Monitor.PulseAll(_gate);
            }
        }

        internal void Enqueue(Action action, long uptimeMillis, object? token)
        {
            lock (_gate)
            {
                var message = new Message(uptimeMillis, ++_sequence, action, token);
                var index = _queue.FindIndex(m => m.When > uptimeMillis);
                _queue.Insert(index < 0 ? _queue.Count : index, message);
                Monitor.PulseAll(_gate);
            }
        }

        internal void Remove(Func<object?, bool> matchToken)
        {
            lock (_gate)
            {
                _queue.RemoveAll(m => matchToken(m.Token));
            }
        }

        internal int PendingCount
        {
            get
            {
                lock (_gate)
                {
                    return _queue.Count;
                }
            }
        }

        /// <summary>Runs an action as this looper's thread would: Looper.MyLooper() and the UI context are this looper's.</summary>
        internal void RunOnLooper(Action action)
        {
            var previousLooper = _current;
            var previousContext = SynchronizationContext.Current;
            _current = this;
            SynchronizationContext.SetSynchronizationContext(_context);
            _depth++;
            try
            {
                action();
            }
            finally
            {
                _depth--;
                _current = previousLooper;
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        /// <summary>Runs every message that is due now, including ones those messages post.</summary>
        internal void RunDue() => Pump(() => false, TimeSpan.Zero, false);

        /// <summary>Runs messages (waiting for new ones) until the condition holds or the timeout passes.</summary>
        internal bool Pump(Func<bool> done, TimeSpan timeout, bool wait)
        {
            var deadline = timeout == Timeout.InfiniteTimeSpan ? long.MaxValue : SystemClock.UptimeMillis() + (long)timeout.TotalMilliseconds;
            while (true)
            {
                if (done())
                {
                    return true;
                }

                Message? next = null;
                lock (_gate)
                {
                    var now = SystemClock.UptimeMillis();
                    if (_queue.Count > 0 && _queue[0].When <= now)
                    {
                        next = _queue[0];
                        _queue.RemoveAt(0);
                    }
                    else if (!wait && timeout == TimeSpan.Zero)
                    {
                        return done();
                    }
                    else if (now >= deadline)
                    {
                        return done();
                    }
                    else
                    {
                        var until = Math.Min(deadline, _queue.Count > 0 ? _queue[0].When : long.MaxValue);
                        var sleep = until == long.MaxValue ? 50 : Math.Clamp(until - now, 1, 50);
                        Monitor.Wait(_gate, TimeSpan.FromMilliseconds(sleep));
                        continue;
                    }
                }

                RunOnLooper(next.Action);
            }
        }

        private sealed record Message(long When, long Sequence, Action Action, object? Token);
    }

    internal sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper _looper;

        public LooperSynchronizationContext(Looper looper) => _looper = looper;

        public override void Post(SendOrPostCallback d, object? state) => _looper.Enqueue(() => d(state), SystemClock.UptimeMillis(), null);

        public override void Send(SendOrPostCallback d, object? state)
        {
            if (_looper.IsCurrentThread)
            {
                d(state);
                return;
            }

            using var done = new ManualResetEventSlim();
            _looper.Enqueue(() =>
            {
                try
                {
                    d(state);
                }
                finally
                {
                    done.Set();
                }
            }, SystemClock.UptimeMillis(), null);
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MyLooper() ?? throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()"))
        {
        }

        public Handler(Looper looper) => Looper = looper;

        public Looper Looper { get; }

        public bool Post(Action action) => PostDelayed(action, 0);

        public bool Post(Java.Lang.IRunnable runnable) => PostDelayed(runnable, 0);

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.Enqueue(action, SystemClock.UptimeMillis() + Math.Max(0, delayMillis), this);
            // Always true here, even after Quit; Android returns false once the looper is
            // quitting.
            return true;
        }

        public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis)
        {
            Looper.Enqueue(runnable.Run, SystemClock.UptimeMillis() + Math.Max(0, delayMillis), (this, runnable));
            return true;
        }

        public void RemoveCallbacks(Java.Lang.IRunnable runnable) => Looper.Remove(t => t is ValueTuple<Handler, Java.Lang.IRunnable> pair && pair.Item1 == this && pair.Item2 == runnable);

        /// <summary>
        /// The token is ignored: every action and runnable this handler posted is removed, whereas
        /// Android removes everything only for a null token and otherwise only messages carrying
        /// that token.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object? token)
            => Looper.Remove(t => ReferenceEquals(t, this) || t is ValueTuple<Handler, Java.Lang.IRunnable> pair && pair.Item1 == this);
    }
}
