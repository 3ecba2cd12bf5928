/*
 * Registration step that asks for the app's permissions and advances the flow once they are all
 * granted. Both the explicit request command and any later status change go through
 * HandlePermissionStatus. That method moves to the next page, or otherwise refreshes the location
 * flag. Only the explicit request path may open the system settings screen.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Priralin.Core.Models;
using Priralin.Core.Services;
using Priralin.Core.Utils;
using Microsoft.Maui.ApplicationModel;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Priralin.Core.ViewModels.Main.Registration;

public class PermissionPageViewModel : BaseRegistrationViewModel {
    private readonly IRegistrationPermissions _registrationPermissions;

    public PermissionPageViewModel(IRegistrationPermissions permissions, IRegistrationPageController registrationPageController) : base(registrationPageController) {
        _registrationPermissions = permissions;
        var permissionStatus = permissions.PermissionsStatus();

        // Restricted counts as having location permission, the same as Granted.
        HasLocationPermission = permissionStatus.LocationStatus is PermissionStatus.Granted or PermissionStatus.Restricted;

        ReadMore = ReactiveCommand.CreateFromTask(() => NavigationService.PushAsync(new WebViewViewModel(InfoUrl.Permissions, true)));
        RequestPermission = ReactiveCommand.CreateFromTask(_ => permissions.RequestPermissionsAsync());
        RequestPermission.Subscribe(permissionStatus => HandlePermissionStatus(permissionStatus, true));
    }

    [Reactive]
    public bool HasLocationPermission { get; private set; }

    public ReactiveCommand<Unit, Unit> ReadMore { get; }
    public ReactiveCommand<Unit, RegisterPermissionStatus> RequestPermission { get; }

    protected override void SetupCreateReactiveSubscriptions(System.Reactive.Disposables.CompositeDisposable disposable) {
        base.SetupCreateReactiveSubscriptions(disposable);

        _registrationPermissions.WhenStatusChanged
            .Subscribe(permissionStatus => HandlePermissionStatus(permissionStatus))
            .DisposeWith(disposable);
    }

    private void HandlePermissionStatus(RegisterPermissionStatus permissionStatus, bool showSettings = false) {
        // The CurrentPage check stops a status event that arrives while another page is current
        // from moving the flow on.
        if (permissionStatus.HaveAllPermission && RegistrationPageController.CurrentPage is PermissionPageViewModel) {
            RegistrationPageController.MoveNext();
        } else {
            // The flag is refreshed only when the flow does not advance; on advancing it keeps its
            // previous value.
            HasLocationPermission = permissionStatus.LocationStatus is PermissionStatus.Granted or PermissionStatus.Restricted;
        }
        // showSettings is true only on the RequestPermission path, so plain status-change events
        // never open the settings screen.
        if (showSettings && permissionStatus.ShouldShowSettings) {
            AppInfo.ShowSettingsUI();
        }
    }
}
