using Priralin.Core.ViewModels;

namespace Priralin.Core.Navigation;

public interface INavigationService
{
    /// <summary>
    /// Shows the page of <typeparamref name="TViewModel"/> with a view model resolved from the container.
    /// </summary>
    Task PushAsync<TViewModel>() where TViewModel : BaseViewModel;

    /// <summary>
    /// Shows the page of <typeparamref name="TViewModel"/> with the given view model.
    /// </summary>
    Task PushAsync<TViewModel>(TViewModel viewModel) where TViewModel : BaseViewModel;

    /// <summary>
    /// Closes the top page.
    /// </summary>
    Task PopAsync();

    /// <summary>
    /// Completes the view model's <see cref="IBaseViewModelResult{TResult}.CloseCompletionSource"/>
    /// with <paramref name="result"/> and closes its page; false when it could not be closed.
    /// </summary>
    Task<bool> CloseAsync<TResult>(IBaseViewModelResult<TResult> viewModel, TResult result);

    /// <summary>
    /// Shows the page and completes with the result it is closed with; faults when it closes
    /// without one.
    /// </summary>
    Task<TResult> StartForResultAsync<TViewModel, TResult>(TViewModel viewModel)
        where TViewModel : BaseViewModel, IBaseViewModelResult<TResult>;
}
