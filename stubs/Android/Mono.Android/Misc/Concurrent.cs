// Stand-in for Java.Util.Concurrent (executors and futures), Google.Common.Util.Concurrent.IListenableFuture,
// and the AndroidX.Core helpers that hand them out (ContextCompat.GetMainExecutor, PackageManagerCompat). The
// single-thread executor is a real worker thread; the main executor posts to the main looper.
using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Lang;

namespace Java.Lang
{
    public sealed class Integer : Java.Lang.Object
    {
        public Integer(int value) => Value = value;

        public int Value { get; }

        public int IntValue() => Value;

        public override bool Equals(Java.Lang.Object? obj) => obj is Integer other && other.Value == Value;

        public override int GetHashCode() => Value;

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public sealed class Long : Java.Lang.Object
    {
        public Long(long value) => Value = value;

        public long Value { get; }

        public override bool Equals(Java.Lang.Object? obj) => obj is Long other && other.Value == Value;

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public sealed class Double : Java.Lang.Object
    {
        public Double(double value) => Value = value;

        public double Value { get; }

        /// <summary>
        /// Java's Double.equals compares bit patterns, so 0.0 and -0.0 differ there. .NET's
        /// double.Equals treats them as equal here. NaN equals NaN in both.
        /// </summary>
        public override bool Equals(Java.Lang.Object? obj) => obj is Double other && other.Value.Equals(Value);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public sealed class Boolean : Java.Lang.Object
    {
        public Boolean(bool value) => Value = value;

        public bool Value { get; }

        public override bool Equals(Java.Lang.Object? obj) => obj is Boolean other && other.Value == Value;

        public override int GetHashCode() => Value ? 1231 : 1237;

        public override string ToString() => Value ? "true" : "false";
    }
}

namespace Java.Util.Concurrent
{
    public interface IExecutor : IJavaObject
    {
        void Execute(IRunnable command);
    }

    public interface IExecutorService : IExecutor
    {
        bool IsShutdown { get; }
        void Shutdown();
    }

    public interface IFuture : IJavaObject
    {
        bool IsDone { get; }
        bool IsCancelled { get; }
        bool Cancel(bool mayInterruptIfRunning);
        Java.Lang.Object? Get();
    }

    public static class Executors
    {
        public static IExecutorService NewSingleThreadExecutor() => new SingleThreadExecutor();

        private sealed class SingleThreadExecutor : Java.Lang.Object, IExecutorService
        {
            private readonly System.Collections.Concurrent.BlockingCollection<IRunnable> _queue = new();

            public SingleThreadExecutor()
            {
                var thread = new Thread(() =>
                {
                    foreach (var runnable in _queue.GetConsumingEnumerable())
                    {
                        runnable.Run();
                    }
                }) { IsBackground = true, Name = "pool-thread" };
                thread.Start();
            }

            public bool IsShutdown => _queue.IsAddingCompleted;

            public void Execute(IRunnable command)
            {
                if (IsShutdown)
                {
                    throw new RejectedExecutionException("Executor has been shut down");
                }

                _queue.Add(command);
            }

            public void Shutdown() => _queue.CompleteAdding();
        }
    }

    public class RejectedExecutionException : RuntimeException
    {
        public RejectedExecutionException(string? message) : base(message)
        {
        }
    }

    /// <summary>Runs on the main looper (what ContextCompat.GetMainExecutor gives).</summary>
    internal sealed class MainThreadExecutor : Java.Lang.Object, IExecutor
    {
        public void Execute(IRunnable command) => new Handler(Looper.MainLooper).Post(command);
    }
}

namespace Google.Common.Util.Concurrent
{
    public interface IListenableFuture : Java.Util.Concurrent.IFuture
    {
        void AddListener(IRunnable listener, Java.Util.Concurrent.IExecutor executor);
    }

    /// <summary>A future that is set once; listeners run on their executor when it is (at once if it already is).</summary>
    internal sealed class SettableFuture : Java.Lang.Object, IListenableFuture
    {
        private readonly List<(IRunnable Listener, Java.Util.Concurrent.IExecutor Executor)> _listeners = new();
        private Java.Lang.Object? _value;

        public bool IsDone { get; private set; }

        public bool IsCancelled { get; private set; }

        public bool Cancel(bool mayInterruptIfRunning)
        {
            if (IsDone)
            {
                return false;
            }

            IsCancelled = true;
            Complete(null);
            return true;
        }

        /// <summary>
        /// Unlike Java's Future.get, this never blocks: it throws while the future is not done. A
        /// cancelled future returns null here, where Java throws CancellationException.
        /// </summary>
        public Java.Lang.Object? Get() => IsDone ? _value : throw new Java.Lang.IllegalStateException("Not done; blocking get is not supported here");

        /// <summary>
        /// Guava's SettableFuture.set returns false and keeps the first value once the future is
        /// done. Here Set returns nothing and overwrites the value, even after Cancel. Listeners
        /// added earlier do not run again, because Complete cleared the list.
        /// </summary>
        public void Set(Java.Lang.Object? value) => Complete(value);

        public void AddListener(IRunnable listener, Java.Util.Concurrent.IExecutor executor)
        {
            lock (_listeners)
            {
                if (!IsDone)
                {
                    _listeners.Add((listener, executor));
                    return;
                }
            }

            executor.Execute(listener);
        }

        private void Complete(Java.Lang.Object? value)
        {
            List<(IRunnable, Java.Util.Concurrent.IExecutor)> listeners;
            lock (_listeners)
            {
                _value = value;
                IsDone = true;
                listeners = _listeners.ToList();
                _listeners.Clear();
            }

            foreach (var (listener, executor) in listeners)
            {
                executor.Execute(listener);
            }
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class PackageManagerCompat
    {
        /// <summary>The status the host set (AndroidHost.UnusedAppRestrictionsStatus), as a completed future of Integer.</summary>
        public static Google.Common.Util.Concurrent.IListenableFuture GetUnusedAppRestrictionsStatus(Context context)
        {
            var future = new Google.Common.Util.Concurrent.SettableFuture();
            future.Set(new Java.Lang.Integer(AndroidStandIn.AndroidHost.UnusedAppRestrictionsStatus));
            return future;
        }
    }

    public static class UnusedAppRestrictionsConstants
    {
        public const int Error = 0;
        public const int FeatureNotAvailable = 1;
        public const int Disabled = 2;
        public const int Api30Backport = 3;
        public const int Api30 = 4;
        public const int Api31 = 5;
    }

    public static class IntentCompat
    {
        public const string ActionManageUnusedAppRestrictions = "android.intent.action.AUTO_REVOKE_PERMISSIONS";

        public static Intent CreateManageUnusedAppRestrictionsIntent(Context context, string packageName)
            => new Intent(ActionManageUnusedAppRestrictions).SetData(Android.Net.Uri.Parse("package:" + packageName));
    }
}
