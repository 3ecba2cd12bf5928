// Stand-in for the Android-only parts of ReactiveUI 20.1.1 (the package's net8.0-android build), which the
// plain net build lacks: ReactiveUI.AndroidX's ReactiveAppCompatActivity and ReactiveFragment (Activated on
// resume, Deactivated on pause, activity results as an observable), FlexibleCommandBinder/AndroidCommandBinders
// (BindCommand to a View's Click with Enabled following CanExecute), HandlerScheduler (the main-thread
// scheduler, running on the main looper), and LayoutViewHost/ReactiveViewHost. AndroidStandIn.AndroidHost
// registers the scheduler and command binder when the main looper is prepared, as ReactiveUI's Android platform
// registrations do.
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Splat;

namespace ReactiveUI
{
    public abstract class FlexibleCommandBinder : ICreatesCommandBinding
    {
        private readonly Dictionary<Type, (int Affinity, Func<ICommand?, object?, IObservable<object?>, IDisposable> CreateBinding)> _config = new();

        public int GetAffinityForObject(Type type, bool hasEventTarget)
        {
            if (hasEventTarget)
            {
                return 0;
            }

            var match = Match(type);
            return match == null ? 0 : _config[match].Affinity;
        }

        public IDisposable? BindCommandToObject(ICommand? command, object? target, IObservable<object?> commandParameter)
        {
            ArgumentNullException.ThrowIfNull(target);
            var match = Match(target.GetType()) ?? throw new NotSupportedException($"CommandBinding for {target.GetType().Name} is not supported");
            return _config[match].CreateBinding(command, target, commandParameter);
        }

        public IDisposable? BindCommandToObject<TEventArgs>(ICommand? command, object? target, IObservable<object?> commandParameter, string eventName)
            => Disposable.Empty;

        protected void Register(Type type, int affinity, Func<ICommand?, object?, IObservable<object?>, IDisposable> createBinding)
            => _config[type] = (affinity, createBinding);

        /// <summary>Runs the command on the named event and keeps the enabled property in step with CanExecute.</summary>
        protected static IDisposable ForEvent(ICommand? command, object? target, IObservable<object?> commandParameter, string eventName, PropertyInfo enabledProperty)
        {
            ArgumentNullException.ThrowIfNull(command);
            ArgumentNullException.ThrowIfNull(target);
            object? latestParameter = null;
            var targetType = target.GetType();
            var actionDisp = Observable.FromEventPattern(target, eventName).Subscribe(_ =>
            {
                if (command.CanExecute(latestParameter))
                {
                    command.Execute(latestParameter);
                }
            });
            var parameterDisp = commandParameter.Subscribe(x => latestParameter = x);
            var setEnabled = (Action<bool>)(enabled => enabledProperty.SetValue(target, enabled));
            setEnabled(command.CanExecute(latestParameter));
            var canExecuteDisp = Observable.FromEventPattern<EventHandler, EventArgs>(x => command.CanExecuteChanged += x, x => command.CanExecuteChanged -= x)
                .Subscribe(_ => setEnabled(command.CanExecute(latestParameter)));
            return new CompositeDisposable(actionDisp, parameterDisp, canExecuteDisp);
        }

        private Type? Match(Type type)
            => _config.Keys.Where(x => x.IsAssignableFrom(type)).OrderByDescending(x => _config[x].Affinity).FirstOrDefault();
    }

    public class AndroidCommandBinders : FlexibleCommandBinder
    {
        public AndroidCommandBinders()
        {
            var view = typeof(View);
            Register(view, 9, (cmd, t, cp) => ForEvent(cmd, t, cp, "Click", view.GetRuntimeProperty("Enabled")!));
        }

        public static Lazy<AndroidCommandBinders> Instance { get; } = new();
    }

    public class HandlerScheduler : IScheduler, IEnableLogger
    {
        private static readonly Lazy<HandlerScheduler> Main = new(() => new HandlerScheduler(new Handler(Looper.MainLooper), null));
        private readonly Handler _handler;

        /// <summary>
        /// The thread id is ignored; Schedule decides whether to run inline by comparing
        /// Looper.MyLooper with the handler's looper.
        /// </summary>
        public HandlerScheduler(Handler handler, long? threadIdAssociatedWithHandler) => _handler = handler;

        public static IScheduler MainThreadScheduler => Main.Value;

        public DateTimeOffset Now => DateTimeOffset.Now;

        /// <summary>Runs at once when already on the handler's looper, as ReactiveUI's HandlerScheduler does.</summary>
        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            if (Looper.MyLooper() == _handler.Looper)
            {
                return action(this, state);
            }

            return Post(state, action, 0);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
            => dueTime <= TimeSpan.Zero ? Schedule(state, action) : Post(state, action, (long)dueTime.TotalMilliseconds);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
            => Schedule(state, dueTime - Now, action);

        private IDisposable Post<TState>(TState state, Func<IScheduler, TState, IDisposable> action, long delay)
        {
            var inner = new SerialDisposable();
            var cancelled = new BooleanDisposable();
            _handler.PostDelayed(() =>
            {
                if (!cancelled.IsDisposed)
                {
                    inner.Disposable = action(this, state);
                }
            }, delay);
            return new CompositeDisposable(cancelled, inner);
        }
    }

    public interface ILayoutViewHost
    {
        View? View { get; }
    }

    public abstract class LayoutViewHost : ILayoutViewHost, IEnableLogger
    {
        protected LayoutViewHost()
        {
        }

        /// <summary>
        /// performAutoWireup is ignored here: the layout is inflated but no controls are wired up,
        /// unlike ReactiveUI, which wires them when it is true.
        /// </summary>
        protected LayoutViewHost(Context ctx, int layoutId, ViewGroup parent, bool attachToRoot = false, bool performAutoWireup = true)
            => View = LayoutInflater.From(ctx).Inflate(layoutId, parent, attachToRoot);

        public View? View { get; set; }

        public static implicit operator View?(LayoutViewHost layoutViewHost) => layoutViewHost.View;
    }

    public abstract class ReactiveViewHost<TViewModel> : LayoutViewHost, IViewFor<TViewModel>, IReactiveObject
        where TViewModel : class, IReactiveObject
    {
        private TViewModel? _viewModel;

        protected ReactiveViewHost()
        {
        }

        protected ReactiveViewHost(Context ctx, int layoutId, ViewGroup parent, bool attachToRoot = false, bool performAutoWireup = true)
            : base(ctx, layoutId, parent, attachToRoot, performAutoWireup)
        {
        }

        public event PropertyChangingEventHandler? PropertyChanging;

        public event PropertyChangedEventHandler? PropertyChanged;

        public TViewModel? ViewModel
        {
            get => _viewModel;
            set => this.RaiseAndSetIfChanged(ref _viewModel, value);
        }

        object? IViewFor.ViewModel
        {
            get => _viewModel;
            set => ViewModel = (TViewModel?)value;
        }

        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);

        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }
}

namespace ReactiveUI.AndroidX
{
    public class ReactiveAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity, IReactiveObject, ICanActivate
    {
        private readonly Subject<Unit> _activated = new();
        private readonly Subject<Unit> _deactivated = new();
        private readonly Subject<(int requestCode, Result result, Intent? intent)> _activityResult = new();

        protected ReactiveAppCompatActivity()
        {
        }

        protected ReactiveAppCompatActivity(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public event PropertyChangingEventHandler? PropertyChanging;

        public event PropertyChangedEventHandler? PropertyChanged;

        public IObservable<Unit> Activated => _activated.AsObservable();

        public IObservable<Unit> Deactivated => _deactivated.AsObservable();

        public IObservable<(int requestCode, Result result, Intent? intent)> ActivityResult => _activityResult.AsObservable();

        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);

        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);

        public Task<(Result result, Intent intent)> StartActivityForResultAsync(Intent intent, int requestCode)
        {
            // The subscription is made before starting, so a result that comes at once is not missed.
            var ret = ActivityResult
                .Where(x => x.requestCode == requestCode)
                .Select(x => (x.result, x.intent!))
                .FirstAsync()
                .ToTask();
            StartActivityForResult(intent, requestCode);
            return ret;
        }

        protected override void OnPause()
        {
            base.OnPause();
            _deactivated.OnNext(Unit.Default);
        }

        protected override void OnResume()
        {
            base.OnResume();
            _activated.OnNext(Unit.Default);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent? data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            _activityResult.OnNext((requestCode, resultCode, data));
        }
    }

    public class ReactiveFragment : global::AndroidX.Fragment.App.Fragment, IReactiveObject, ICanActivate
    {
        private readonly Subject<Unit> _activated = new();
        private readonly Subject<Unit> _deactivated = new();

        protected ReactiveFragment()
        {
        }

        public event PropertyChangingEventHandler? PropertyChanging;

        public event PropertyChangedEventHandler? PropertyChanged;

        public IObservable<Unit> Activated => _activated.AsObservable();

        public IObservable<Unit> Deactivated => _deactivated.AsObservable();

        void IReactiveObject.RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);

        void IReactiveObject.RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);

        public override void OnPause()
        {
            base.OnPause();
            _deactivated.OnNext(Unit.Default);
        }

        public override void OnResume()
        {
            base.OnResume();
            _activated.OnNext(Unit.Default);
        }
    }
}
