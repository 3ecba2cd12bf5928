using System.Threading.Tasks;
using ReactiveUI;

namespace Priralin.Core.ViewModels;

/// <summary>
/// View model which support result.
/// Must override TryGetResult
/// When close or navigate back return result to parent
/// </summary>
/// <typeparam name="TResult">The type of the view model result.</typeparam>
public abstract class BaseViewModelResult<TResult> : BaseViewModel, IBaseViewModelResult<TResult>
{
    protected BaseViewModelResult()
    {
        // IsResultSet is set before closing so OnDestroy and subclasses can tell an explicit close
        // from a back navigation.
        CloseCommand = ReactiveCommand.CreateFromTask<TResult, bool>(result =>
        {
            IsResultSet = true;
            return NavigationService.CloseAsync(this, result);
        });
    }

    /// <summary>
    /// Result completion source.
    /// </summary>
    TaskCompletionSource<object>? IBaseViewModelResult<TResult>.CloseCompletionSource { get; set; }

    /// <summary>
    /// Check if this view model has set a result once.
    /// </summary>
    protected bool IsResultSet { get; private set; }

    /// <summary>
    /// Close command support return result 
    /// </summary>
    public ReactiveCommand<TResult, bool> CloseCommand { get; }

    /// <summary>
    /// On destroy set results for view.
    /// </summary>
    protected override void OnDestroy()
    {
        // Runs on any teardown, including back navigation, so a waiting parent is always completed
        // one way or another.
        base.OnDestroy();
        var completionSource = ((IBaseViewModelResult<TResult>)this).CloseCompletionSource;
        // Does nothing when no parent is waiting or it was already completed, for example by
        // CloseAsync.
        if (completionSource == null || completionSource.Task.IsCompleted || completionSource.Task.IsFaulted)
        {
            return;
        }

        if (TryGetResult(out var result))
        {
            // SetResult, not TrySetResult, would throw if completed between the check and here.
            completionSource.SetResult(result!);
            return;
        }

        // A parent awaiting the result sees an exception when the screen closes without one.
        completionSource.TrySetException(new Exception(GetType().Name + " - finish with no result."));
    }

    /// <summary>
    /// Try to get return result for view model.
    /// </summary>
    protected virtual bool TryGetResult(out TResult result)
    {
        // Default gives no result, so subclasses that never override always end with the exception
        // above.
        result = default!;
        return false;
    }
}
