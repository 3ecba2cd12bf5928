using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;

namespace Tormelia.Core.Extended.Extensions;

public static class ReactiveCommandExtensions
{
    /// <summary>
    /// Fires and forgets; an error goes to the command's ThrownExceptions, never to the caller.
    /// </summary>
    public static void SafeExecute<TResult>(this ReactiveCommand<Unit, TResult> command)
    {
        command.SafeExecute(Unit.Default);
    }

    public static void SafeExecute<TParam, TResult>(this ReactiveCommand<TParam, TResult> command, TParam param)
    {
        command.Execute(param).Subscribe(_ => { }, _ => { });
    }

    /// <summary>
    /// The command's CanExecute for the latest parameter, again on each new parameter and on each
    /// CanExecuteChanged.
    /// </summary>
    public static IObservable<bool> GetCanExecuteObservable(this ICommand command, IObservable<object?> commandParameter)
    {
        var canExecuteChanged = Observable.FromEventPattern<EventHandler, EventArgs>(
                h => command.CanExecuteChanged += h,
                h => command.CanExecuteChanged -= h)
            .Select(_ => Unit.Default)
            .StartWith(Unit.Default);

        return commandParameter.CombineLatest(canExecuteChanged, (parameter, _) => command.CanExecute(parameter))
            .DistinctUntilChanged();
    }
}
