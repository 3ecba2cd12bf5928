namespace Priralin.Core.ViewModels;

/// <summary>
/// A view model that hands a result back to the screen that started it; the navigation service
/// sets the completion source and awaits it.
/// </summary>
/// <typeparam name="TResult">The type of the result.</typeparam>
public interface IBaseViewModelResult<TResult>
{
    TaskCompletionSource<object>? CloseCompletionSource { get; set; }
}
