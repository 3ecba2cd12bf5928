using System.Reactive.Disposables;
using System.Reactive.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using ReactiveUI;

namespace Tormelia.Core.Extended.ViewModels;

/// <summary>
/// Create-scoped subscriptions live from <see cref="OnCreateSetup"/> to <see cref="OnDestroySetup"/>;
/// <see cref="SetupReactiveSubscriptions"/> and <see cref="OnResume"/> run each time the view
/// activates, and their subscriptions are disposed when it deactivates.
/// </summary>
public abstract class BaseViewModel : ReactiveObject, IActivatableViewModel, ILifecycleView
{
    private readonly CompositeDisposable _createDisposable = new();
    private readonly HashSet<object> _ignoredErrorCommands = new();
    private ILogger? _logger;
    private LifecycleState _lifecycleState;
    private bool _isBusy;
    private int _busyCommands;

    protected BaseViewModel()
    {
        this.WhenActivated(disposable =>
        {
            SetupReactiveSubscriptions(disposable);
            OnResume();
        });
    }

    public ViewModelActivator Activator { get; } = new();

    LifecycleState ILifecycleView.CurrentState => _lifecycleState;

    public bool IsBusy
    {
        get => _isBusy;
        private set => this.RaiseAndSetIfChanged(ref _isBusy, value);
    }

    protected IServiceProvider IocProvider => App.IoCProvider;

    protected ILogger Logger => _logger ??= IocProvider?.GetService<ILoggerFactory>()?.CreateLogger(GetType()) ?? NullLogger.Instance;

    /// <summary>
    /// Runs once per create: a second call while created does nothing.
    /// </summary>
    public void OnCreateSetup()
    {
        if (_lifecycleState == LifecycleState.Created)
        {
            return;
        }

        OnCreate();
        SetupCreateReactiveSubscriptions(_createDisposable);
        _lifecycleState = LifecycleState.Created;
    }

    public void OnDestroySetup()
    {
        if (_lifecycleState != LifecycleState.Created)
        {
            return;
        }

        _createDisposable.Clear();
        OnDestroy();
        _lifecycleState = LifecycleState.Destroyed;
    }

    /// <summary>
    /// Sends the command's errors to <see cref="OnError"/>. With <paramref name="showBusy"/> the
    /// command's execution shows as <see cref="IsBusy"/>; with <paramref name="ignoreError"/> its
    /// errors are logged as warnings, not errors.
    /// </summary>
    protected void WireCommand<TParam, TResult>(ReactiveCommand<TParam, TResult> command, bool showBusy = false, bool ignoreError = false)
    {
        if (ignoreError)
        {
            _ignoredErrorCommands.Add(command);
        }

        command.ThrownExceptions.Subscribe(exception => OnError(command, exception));

        if (showBusy)
        {
            command.IsExecuting.Skip(1).Subscribe(executing => IsBusy = (_busyCommands += executing ? 1 : -1) > 0);
        }
    }

    public virtual void OnError(object context, Exception exception)
    {
        if (_ignoredErrorCommands.Contains(context))
        {
            Logger.LogWarning(exception, "Command {Command} failed", context);
            return;
        }

        Logger.LogError(exception, "Command {Command} failed", context);
    }

    protected virtual void OnCreate()
    {
    }

    protected virtual void OnResume()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    protected virtual void SetupCreateReactiveSubscriptions(CompositeDisposable disposable)
    {
    }

    protected virtual void SetupReactiveSubscriptions(CompositeDisposable disposable)
    {
    }
}
