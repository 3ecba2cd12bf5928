using System.Collections.Concurrent;
using Android.Content;
using Microsoft.Maui.ApplicationModel;
using Priralin.Core.Navigation;
using Priralin.Core.ViewModels;
using ReactiveUI;
using Tormelia.Droid.Extended;

namespace Priralin.Droid.Navigation;

/// <summary>
/// Shows a view model's page by starting the activity ViewResolver has for it, from the current activity.
/// A given view model instance travels to that activity under a key in the intent.
/// </summary>
public class NavigationService : INavigationService
{
    private const string ViewModelKey = "priralin.navigation.view_model";
    private static readonly ConcurrentDictionary<string, object> HandedOver = new();

    public Task PushAsync<TViewModel>() where TViewModel : BaseViewModel => Start(typeof(TViewModel), null);

    public Task PushAsync<TViewModel>(TViewModel viewModel) where TViewModel : BaseViewModel =>
        Start(viewModel.GetType(), viewModel);

    public Task PopAsync()
    {
        Platform.CurrentActivity?.Finish();
        return Task.CompletedTask;
    }

    public Task<bool> CloseAsync<TResult>(IBaseViewModelResult<TResult> viewModel, TResult result)
    {
        if (Platform.CurrentActivity is not { } activity || (activity as IViewFor)?.ViewModel != viewModel)
        {
            return Task.FromResult(false);
        }

        viewModel.CloseCompletionSource?.TrySetResult(result!);
        activity.Finish();
        return Task.FromResult(true);
    }

    public async Task<TResult> StartForResultAsync<TViewModel, TResult>(TViewModel viewModel)
        where TViewModel : BaseViewModel, IBaseViewModelResult<TResult>
    {
        var completion = new TaskCompletionSource<object>();
        viewModel.CloseCompletionSource = completion;
        await PushAsync(viewModel);
        return (TResult)await completion.Task;
    }

    /// <summary>The view model handed over to the activity started with this intent, if any.</summary>
    internal static object? GetViewModel(Intent? intent) =>
        intent?.GetStringExtra(ViewModelKey) is { } key && HandedOver.TryGetValue(key, out var viewModel) ? viewModel : null;

    /// <summary>Forgets the handed-over view model of a finished activity and returns it.</summary>
    internal static object? ReleaseViewModel(Intent? intent) =>
        intent?.GetStringExtra(ViewModelKey) is { } key && HandedOver.TryRemove(key, out var viewModel) ? viewModel : null;

    private static Task Start(Type viewModelType, object? viewModel)
    {
        var activity = Platform.CurrentActivity!;
        var activityType = ViewResolver.GetActivityType(viewModelType)
                           ?? throw new InvalidOperationException($"No activity is registered for {viewModelType.Name}");
        var intent = new Intent(activity, activityType);
        if (viewModel != null)
        {
            var key = Guid.NewGuid().ToString("N");
            HandedOver[key] = viewModel;
            intent.PutExtra(ViewModelKey, key);
        }

        activity.StartActivity(intent);
        return Task.CompletedTask;
    }
}
