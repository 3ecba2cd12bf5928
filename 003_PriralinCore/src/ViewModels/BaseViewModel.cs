/*
 * Base for the app's view models, adding a bindable Title, a back-navigation command and service
 * accessors. Each accessor resolves its service from IocProvider on first use and caches it in a
 * private field. Subclasses call NavigateToAsync to push another view model type and NavigateBack
 * to pop the current page. The background and foreground hooks do nothing unless overridden.
 */
using System.Reactive;
using Priralin.Core.Localization;
using Priralin.Core.Navigation;
using Priralin.Core.Services;
using ReactiveUI;
using Tormelia.Core.Extended.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using ReactiveUI.Fody.Helpers;

namespace Priralin.Core.ViewModels;

public abstract class BaseViewModel : Tormelia.Core.Extended.ViewModels.BaseViewModel
{
    private IApplicationLocalization? _localization;
    private INavigationService? _navigationService;
    private IToastService? _toastService;
    private IDialogService? _dialogService;
    private IDeviceInfo? _deviceInfo;
    private IAppInfo? _appInfo;

    protected BaseViewModel()
    {
        // The command is created in the constructor, but the navigation service is resolved only
        // when the command executes.
        NavigateBack = ReactiveCommand.CreateFromTask(async _ => await NavigationService.PopAsync());
    }

    [Reactive]
    public string Title { get; set; }

    /// <summary>
    /// GetRequiredService throws if the service is not registered, and it does so on first access
    /// to the property rather than at construction.
    /// </summary>
    protected IApplicationLocalization Localization => _localization ?? (_localization = IocProvider.GetRequiredService<IApplicationLocalization>());
    protected INavigationService NavigationService => _navigationService ?? (_navigationService = IocProvider.GetRequiredService<INavigationService>());
    protected IToastService ToastService => _toastService ?? (_toastService = IocProvider.GetRequiredService<IToastService>());
    protected IDialogService DialogService => _dialogService ?? (_dialogService = IocProvider.GetRequiredService<IDialogService>());
    protected IAppInfo AppInfo => _appInfo ?? (_appInfo = IocProvider.GetRequiredService<IAppInfo>());
    protected IDeviceInfo DeviceInfo => _deviceInfo ?? (_deviceInfo = IocProvider.GetRequiredService<IDeviceInfo>());

    protected ReactiveCommand<Unit, Unit> NavigateBack { get; }

    protected Task NavigateToAsync<T>() where T : BaseViewModel
    {
        return NavigationService.PushAsync<T>();
    }

    /// <summary>
    /// Callback method called when application enter background.
    /// </summary>
    public virtual void DidEnterBackground()
    {
    }

    /// <summary>
    /// Callback method called when application leave background.
    /// </summary>
    public virtual void WillEnterForeground()
    {
    }
}
