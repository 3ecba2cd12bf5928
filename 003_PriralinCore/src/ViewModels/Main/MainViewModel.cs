/*
 * Runs the main emergency screen. It switches between a registration flow and a map state, shows
 * one warning at a time about position or consent, and places emergency calls. Lifecycle hooks
 * (OnCreate, OnResume, WillEnterForeground) re-read permissions and AppState to choose the
 * UIState. GPS readings update LastKnownLocation and run CheckInNorway, whose result drives both
 * the warnings and which number a call uses. A call goes from PlaceCall through the platform
 * dialogs to StartCallAsync, which opens the dialer and, for registered users, posts the position
 * through the SendLocation command. UI changes are pushed to an optional delegate, which is
 * brought up to date whenever it is assigned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Priralin.Core.Api;
using Priralin.Core.Api.Data;
using Priralin.Core.Dto;
using Priralin.Core.Extensions;
using Priralin.Core.Models;
using Priralin.Core.Services;
using Priralin.Core.Utils;
using Priralin.Core.ViewModels.Main.Registration;
using Priralin.Core.ViewModels.Resources;
using Priralin.Core.ViewModels.Settings;
using Priralin.Gps;
using Microsoft.Extensions.Logging;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Tormelia.Core.Extended.Extensions;

namespace Priralin.Core.ViewModels.Main;

/// <summary>
/// Acts as the IMainViewController for the child MapViewModel and RegistrationViewModel, which
/// receive this instance and report registration, permission and defibrillator events back here.
/// </summary>
public class MainViewModel : BaseViewModel, IMainViewController
{
    private readonly AppState _appState;
    private readonly MainConfiguration _mainConfiguration;
    private readonly IApiService _apiService;
    private readonly IRegistrationPermissions _registrationPermissions;
    private readonly IGpsManager _gpsManager;
    private readonly IMap _map;
    private readonly IPhoneDialer _phoneDialer;
    private IMainViewUIDelegate? _uiDelegate;
    /// <summary>
    /// The notification now on screen and its kind, kept so CheckWarnings can skip rebuilding a
    /// warning of the same kind and can dispose the old one when it is replaced.
    /// </summary>
    private NotificationViewModel? _currentNotification;
    private NotificationEvent _currentNotificationEvent;
    /// <summary>
    /// Lets the first OnResume skip the permission check, since OnCreate also runs
    /// CheckPermissionsStatus.
    /// </summary>
    private bool _isFirstTime = true;
    /// <summary>
    /// Starts as true, so no outside-Norway warning is shown and calls dial directly until
    /// CheckInNorway reports a position outside the country.
    /// </summary>
    private bool _isInNorway = true;
    /// <summary>
    /// Backing field for IsHeaderOpen, so that its setter can forward real changes to the UI
    /// delegate.
    /// </summary>
    private bool _isHeaderOpen;
    private RegisterPermissionStatus? _permissionStatus;

    [Reactive]
    private Location? LastKnownLocation { get; set; }

    private ReactiveCommand<Unit, Unit> InfoOutsideNorway { get; }
    private ReactiveCommand<Unit, Unit> InfoConsent { get; }
    private ReactiveCommand<Location, bool> CheckInNorway { get; }
    private ReactiveCommand<PositionRequest, bool> SendLocation { get; }

    public MainViewModel(
        AppState appState,
        MainConfiguration mainConfiguration,
        IApiService apiService,
        IRegistrationPermissions registrationPermissions)
    {
        _appState = appState;
        _mainConfiguration = mainConfiguration;
        _apiService = apiService;
        _registrationPermissions = registrationPermissions;
        _gpsManager = mainConfiguration.MapsConfiguration.GpsManager;
        _phoneDialer = mainConfiguration.PhoneConfiguration.PhoneDialer;
        _map = mainConfiguration.MapsConfiguration.Map;

        // Restores the header state saved in AppState. No delegate exists yet, so the UIDelegate
        // setter replays this value later.
        IsHeaderOpen = appState.ShowInfo;
        SyncWithAppState();

        // Forwards each distinct UIState to the delegate. While the delegate is null the value is
        // dropped here, and the UIDelegate setter sends it on assignment instead.
        this.WhenAnyValue(vm => vm.UIState)
            .DistinctUntilChanged()
            .Subscribe(state => { UIDelegate?.UpdateUIState(state, this); });

        MapViewModel = new MapViewModel(appState, registrationPermissions, mainConfiguration.MapsConfiguration, this);
        CurrentLocationInfoViewModel = new CurrentLocationInfoViewModel(
            appState,
            mainConfiguration.MapsConfiguration,
            mainConfiguration.CopyShareConfiguration);

        Settings = ReactiveCommand.CreateFromTask(_ => NavigationService.PushAsync<SettingsViewModel>());
        OtherResources = ReactiveCommand.CreateFromTask(_ => NavigationService.PushAsync<ResourcesViewModel>());

        InfoOutsideNorway = ReactiveCommand
            .CreateFromTask(_ => NavigationService.PushAsync(new WebViewViewModel(InfoUrl.OutsideNorway, true)));

        // Asks the geo-boundary service whether the position lies inside Norway. The subscriber
        // below reacts only when the answer differs from _isInNorway, which avoids re-running
        // CheckWarnings for every reading.
        CheckInNorway = ReactiveCommand.CreateFromTask<Location, bool>(async location =>
            await GeoBoundaryService.IsLocationInsideNorwayAsync(location.Latitude, location.Longitude));
        CheckInNorway.Subscribe(isInNorway =>
        {
            if (_isInNorway == isInNorway)
                return;

            _isInNorway = isInNorway;
            Logger.LogInformation("Location updated is norway -> {IsInNorway}", _isInNorway);
            CheckWarnings();
        });
        WireCommand(CheckInNorway, false, true); // We don't care about error

        InfoConsent = ReactiveCommand.CreateFromTask(_ => NavigateToAsync<ConsentViewModel>());

        // Flips the header and saves the new state only when no defibrillator info is shown.
        // Opening a defibrillator forces the header open, and ClearDefibrillator restores the
        // saved value, so that forced state must not be persisted.
        ToggleHeaderOpen = ReactiveCommand.Create(() =>
        {
            IsHeaderOpen = !IsHeaderOpen;
            if (ShouldSaveHeaderStatus())
            {
                _appState.ShowInfo = IsHeaderOpen;
            }
        });
        PlaceCall = ReactiveCommand.CreateFromTask<EmergencyType>(PlaceCallAsync);
        WireCommand(PlaceCall, false, true); // We don't care about error

        SendLocation = ReactiveCommand.CreateFromTask<PositionRequest, bool>(SendLocationAsync);
        WireCommand(SendLocation, false, true); // We don't care about error

        // ShowMenu follows IsRegister. Before the first value arrives it starts as true when a
        // phone number is stored.
        this.WhenAnyValue(vm => vm.IsRegister)
            .ToPropertyEx(this, vm => vm.ShowMenu, !string.IsNullOrEmpty(_appState.Phone), false);
    }

    public IMainViewUIDelegate? UIDelegate
    {
        get => _uiDelegate;
        // On assignment, the new delegate receives the current UI state, any pending notification
        // and the header state, so a view attached late shows the same state as the view model.
        set
        {
            _uiDelegate = value;
            if (_uiDelegate is null)
            {
                return;
            }

            _uiDelegate.UpdateUIState(UIState, this);
            if (_currentNotification is not null)
            {
                _uiDelegate.ShowNotification(_currentNotification);
            }

            _uiDelegate.OpenHeader(IsHeaderOpen);
        }
    }

    public bool IsHeaderOpen
    {
        get => _isHeaderOpen;
        private set
        {
            // Ignores unchanged values so the delegate gets OpenHeader only for real transitions.
            if (_isHeaderOpen == value)
            {
                return;
            }

            _isHeaderOpen = value;
            UIDelegate?.OpenHeader(value);
        }
    }

    public bool ShowMenu { [ObservableAsProperty] get; }

    [Reactive]
    public bool ShowWarning { get; private set; }

    [Reactive]
    public MainUIState UIState { get; private set; }

    [Reactive]
    public bool IsRegister { get; private set; }

    [Reactive]
    public ConsentAgreed ConsentAgreed { get; private set; }

    [Reactive]
    public bool HaveLocationPermission { get; private set; }

    [Reactive]
    public bool IsLocationEnabled { get; private set; } = true;

    public MapViewModel MapViewModel { get; }

    public CurrentLocationInfoViewModel CurrentLocationInfoViewModel { get; }

    public RegistrationViewModel? RegistrationViewModel { get; private set; }

    public DefibrillatorInfoViewModel? DefibrillatorInfoViewModel { get; private set; }

    public ReactiveCommand<Unit, Unit> ToggleHeaderOpen { get; }
    public ReactiveCommand<Unit, Unit> Settings { get; }
    public ReactiveCommand<Unit, Unit> OtherResources { get; }
    public ReactiveCommand<EmergencyType, Unit> PlaceCall { get; }

    /// <summary>
    /// Re-reads whether location services are available and updates IsLocationEnabled.
    /// </summary>
    public async void RefreshLocationEnabled()
    {
        await CheckLocationStatusAsync();
    }

    public override void WillEnterForeground()
    {
        base.WillEnterForeground();
        CheckPermissionsStatus();
    }

    /// <summary>
    /// Stores the registered phone and, only when provided, the consent answer. It then moves to
    /// the map if location permission exists, or otherwise re-checks permissions, which may build a
    /// new RegistrationViewModel. The final sync and CheckWarnings let a missing consent appear at
    /// once.
    /// </summary>
    void IMainViewController.FinishRegistration(RegistrationData registrationData)
    {
        _appState.Phone = registrationData.Phone;
        IsRegister = !string.IsNullOrEmpty(_appState.Phone);
        if (registrationData.ConsentAgreed is not null)
        {
            _appState.ConsentAgreed = registrationData.ConsentAgreed.Value;
        }

        if (HaveLocationPermission)
        {
            UIState = MainUIState.Map;
        }
        else
        {
            CheckPermissionsStatus();
        }

        SyncWithAppState();
        CheckWarnings();
    }

    /// <summary>
    /// Ignored for unregistered users. Otherwise it refreshes location availability before dropping
    /// the registration view model and showing the map.
    /// </summary>
    async void IMainViewController.AllPermissionAccepted()
    {
        if (!IsRegister)
        {
            return;
        }

        await CheckLocationStatusAsync();
        RegistrationViewModel = null;
        UIState = MainUIState.Map;
    }

    /// <summary>
    /// Opens the header through the property without writing AppState.ShowInfo, so the user's saved
    /// header choice survives a defibrillator selection.
    /// </summary>
    void IMainViewController.OnDefibrillatorClicked(Defibrillator defibrillator)
    {
        DefibrillatorInfoViewModel = new DefibrillatorInfoViewModel(defibrillator, LastKnownLocation, _gpsManager, _map);
        UIDelegate?.ShowDefibrillatorInfo(DefibrillatorInfoViewModel);
        IsHeaderOpen = true;
    }

    /// <summary>
    /// Drops the info view model first, so ShouldSaveHeaderStatus is true again, and returns the
    /// header to the saved AppState value.
    /// </summary>
    void IMainViewController.ClearDefibrillator()
    {
        DefibrillatorInfoViewModel = null;
        RestoreHeaderStatus(notifyUI: true);
        UIDelegate?.HideDefibrillatorInfo();
    }

    protected override void OnCreate()
    {
        base.OnCreate();
        CheckPermissionsStatus();
    }

    /// <summary>
    /// Order matters here: app state is synced before the warnings are evaluated. Unregistered
    /// users always get the header opened through the toggle, which also saves it because no
    /// defibrillator is shown. Only registered users have location availability re-checked.
    /// </summary>
    protected override async void OnResume()
    {
        base.OnResume();

        SyncWithAppState();
        if (!_isFirstTime)
        {
            CheckPermissionsStatus();
        }

        CheckWarnings();
        _isFirstTime = false;
        if (!IsRegister && !IsHeaderOpen)
        {
            ToggleHeaderOpen.SafeExecute();
        }

        if (IsRegister)
        {
            await CheckLocationStatusAsync();
        }
    }

    /// <summary>
    /// A failed position upload is only logged, so the user sees no error after placing a call.
    /// Other contexts go to the base handler.
    /// </summary>
    public override void OnError(object context, Exception exception)
    {
        if (context == SendLocation)
        {
            Logger.LogError(exception, "Failed to send user location");
            return;
        }

        base.OnError(context, exception);
    }

    protected override void SetupCreateReactiveSubscriptions(CompositeDisposable disposable)
    {
        base.SetupCreateReactiveSubscriptions(disposable);

        // Keeps HaveLocationPermission in step with permission changes reported while the view
        // model is alive.
        _registrationPermissions.WhenStatusChanged
            .Subscribe(permissions => { HaveLocationPermission = permissions.HaveLocationPermission; })
            .DisposeWith(disposable);

        // Skips readings equal to the current LastKnownLocation and moves to the main thread
        // before setting the reactive property and starting the Norway check.
        _gpsManager.WhenReading()
            .Where(location => location != null && !location.AreEqual(LastKnownLocation))
            .WhereNotNull()
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(location =>
            {
                LastKnownLocation = location;
                UpdateLocationIsNorway(location);
            })
            .DisposeWith(disposable);
    }

    /// <summary>
    /// Shows at most one warning and only in the Map state. Outside-Norway takes priority over
    /// missing consent. Example: in Map, outside Norway and with consent NotSet, the location
    /// notice shows; once CheckInNorway reports true, the location notice is disposed and the
    /// consent warning replaces it.
    /// </summary>
    private void CheckWarnings()
    {
        if (UIState != MainUIState.Map)
        {
            ClearCurrentWarning();
            return;
        }

        if (!_isInNorway)
        {
            if (_currentNotificationEvent == NotificationEvent.Location) // We don't need to update it
                return;

            _currentNotificationEvent = NotificationEvent.Location;
            _currentNotification?.Dispose();
            _currentNotification = CreateOutsideNorwayNotification();
            UIDelegate?.ShowNotification(_currentNotification);
            return;
        }

        if (ConsentAgreed == ConsentAgreed.NotSet)
        {
            if (_currentNotificationEvent == NotificationEvent.Consent) // We don't need to update it
                return;

            _currentNotificationEvent = NotificationEvent.Consent;
            _currentNotification?.Dispose();
            _currentNotification = CreateConsentNotification();
            UIDelegate?.ShowNotification(_currentNotification);
            return;
        }

        ClearCurrentWarning();
    }

    /// <summary>
    /// Disposes the notification and resets the event to None, so the next CheckWarnings builds a
    /// fresh notification of any kind.
    /// </summary>
    private void ClearCurrentWarning()
    {
        _currentNotification?.Dispose();
        _currentNotification = null;
        _currentNotificationEvent = NotificationEvent.None;
        UIDelegate?.HideNotification();
    }

    /// <summary>
    /// If the device cannot dial, an error dialog is shown without awaiting it and the command
    /// finishes at once. Inside Norway, or for Police112 anywhere, it dials the chosen number; any
    /// other type abroad first asks whether to use 112 instead.
    /// </summary>
    private Task PlaceCallAsync(EmergencyType emergencyType)
    {
        if (!_phoneDialer.IsSupported)
        {
            _ = DialogService.ShowDialogAsync(new DialogBuilder(
                "Warning",
                "Specified method is not supported.",
                DialogAction.CreateNegative("OK", 0)));
            return Task.CompletedTask;
        }

        Logger.LogDebug("Place call of {EmergencyType} with location {LastKnownLocation}", emergencyType, LastKnownLocation);

        if (_isInNorway || emergencyType == EmergencyType.Police112)
        {
            return PlaceEmergencyCallAsync(emergencyType);
        }

        return ShowNotInNorwayDialogAsync(emergencyType);
    }

    /// <summary>
    /// The confirmation dialog is shown only when the delegate asks for it. Tag 1 is the Android
    /// "No" button; cancelling the action sheet on other platforms gives WasCancel.
    /// </summary>
    private async Task PlaceEmergencyCallAsync(EmergencyType emergencyType)
    {
        Logger.LogInformation(IsRegister ? "Starting call to {EmergencyType}" : "Starting call to {EmergencyType} with no registration",
            emergencyType);

        if (UIDelegate?.DialogForPhoneRequired ?? false)
        {
            var number = GetEmergencyNumber(emergencyType);
            var message = Localization.CallPromptText(number);

            var result = await DialogService.ShowDialogAsync(CreatePlaceCallDialogBuilder(message));
            if (result.WasCancel || result.Tag == 1)
            {
                Logger.LogDebug("Cancel call to {EmergencyType} by user", emergencyType);
                return;
            }
        }

        await StartCallAsync(emergencyType);
    }

    /// <summary>
    /// On Android this builds a titled dialog with Call (tag 0) and No (tag 1). Other platforms get
    /// an action sheet whose single Call action carries the prompt text as its label.
    /// </summary>
    private DialogBuilder CreatePlaceCallDialogBuilder(string message)
    {
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            return new DialogBuilder(
                Localization.CallPromptTitle,
                message,
                DialogAction.CreatePositive(Localization.PromptCall, 0),
                DialogAction.CreateNegative(Localization.PromptNo, 1));
        }

        return new DialogBuilder()
            .AddAction(DialogAction.CreatePositive(message, 0, Icon.Call))
            .SetIsActionSheet(true);
    }

    /// <summary>
    /// Tag 0 passes the 112 override, while tag 1 passes null so StartCallAsync uses the type's own
    /// number. Example: Fire110 abroad with the neutral button chosen dials the stored FireNumber.
    /// </summary>
    private async Task ShowNotInNorwayDialogAsync(EmergencyType emergencyType)
    {
        var result = DeviceInfo.Platform == DevicePlatform.Android
            ? await ShowNotInNorwayDialogDroidAsync(emergencyType)
            : await ShowNotInNorwayDialogIOSAsync(emergencyType);

        if (result.WasCancel || result.Tag == 2)
        {
            Logger.LogDebug("The call to {EmergencyType} was cancel by user", emergencyType);
            return;
        }

        await StartCallAsync(emergencyType, result.Tag == 0 ? "112" : null);
    }

    private Task<DialogResult> ShowNotInNorwayDialogDroidAsync(EmergencyType emergencyType)
    {
        var dialogBuilder = new DialogBuilder(
            Localization.NotInNorwayPromptTitle,
            Localization.NotInNorwayPromptText,
            DialogAction.CreatePositive(Localization.PromptCall + " 112", 0),
            DialogAction.CreateNeutral(Localization.PromptCall + " " + GetEmergencyNumber(emergencyType), 1),
            DialogAction.CreateNegative(Localization.PromptNo, 2));

        return DialogService.ShowDialogAsync(dialogBuilder);
    }

    /// <summary>
    /// Uses the same tags as the Android dialog, so ShowNotInNorwayDialogAsync can read the result
    /// the same way. The Police112 branch shows an action sheet with only the 112 action, with the
    /// title and message cleared.
    /// </summary>
    private Task<DialogResult> ShowNotInNorwayDialogIOSAsync(EmergencyType emergencyType)
    {
        var dialogBuilder = new DialogBuilder(
            Localization.NotInNorwayPromptTitle,
            Localization.NotInNorwayPromptText);

        if (emergencyType == EmergencyType.Police112)
        {
            dialogBuilder.SetIsActionSheet(true);
            dialogBuilder
                .SetTitle(null)
                .SetMessage(null)
                .SetIsActionSheet(true)
                .AddAction(DialogAction.CreatePositive(Localization.PromptCall + " 112", 0, Icon.Call));
        }
        else
        {
            dialogBuilder
                .AddAction(DialogAction.CreatePositive(Localization.PromptCall + " 112", 0))
                .AddAction(DialogAction.CreateNeutral(Localization.PromptCall + " " + GetEmergencyNumber(emergencyType), 1))
                .AddAction(DialogAction.CreateNegative(Localization.PromptNo, 2));
        }

        return DialogService.ShowDialogAsync(dialogBuilder);
    }

    /// <summary>
    /// An unknown type gives an empty number, which stops here with a warning. A dialer exception
    /// is only logged, so the position may still be sent when the user is registered and the dialed
    /// number passes IsEmergencyCall.
    /// </summary>
    private async Task StartCallAsync(EmergencyType emergencyType, string? number = null)
    {
        number ??= GetEmergencyNumber(emergencyType);
        if (string.IsNullOrWhiteSpace(number))
        {
            Logger.LogWarning("Number for {EmergencyType} is null or empty", emergencyType);
            return;
        }

        try
        {
            Logger.LogInformation("Calling {Number} for {EmergencyType}", number, emergencyType);
            _phoneDialer.Open(number);
        }
        catch (Exception exc)
        {
            Logger.LogError(exc, "Failed to call {Number}", number);
        }

        if (IsRegister && number.IsEmergencyCall())
        {
            await SendLocationInternalAsync(emergencyType);
        }
    }

    // Before call to this method you must check if IsRegister is true
    private async Task SendLocationInternalAsync(EmergencyType emergencyType)
    {
        // Checks registration again, because the Phone value used below is assumed to be present.
        if (!IsRegister)
        {
            Logger.LogInformation("Aboard sending location because user is not register");
            return;
        }

        // Falls back to the GPS manager's last reading, and stores it so that an identical later
        // reading is filtered out by the GPS subscription.
        if (LastKnownLocation is null)
        {
            LastKnownLocation = await GetLastKnownLocationAsync();
        }

        if (LastKnownLocation is null)
        {
            Logger.LogInformation("Aboard sending location because location is unknown");
            return;
        }

        // Starts the upload without waiting for it; failures end up in OnError, where they are
        // only logged.
        SendLocation.SafeExecute(new PositionRequest(
            emergencyType,
            _appState.Phone!,
            LastKnownLocation));
    }

    private string? GetEmergencyNumber(EmergencyType emergencyType)
    {
        // Repairs invalid stored numbers and writes the repaired set back to AppState before
        // reading from it.
        if (!_appState.EmergencyNumbers.AreNumberValid())
        {
            _appState.EmergencyNumbers = _appState.EmergencyNumbers.FixEmergencyNumbers();
        }

        return emergencyType switch
               {
                   EmergencyType.Fire110 => _appState.EmergencyNumbers.FireNumber,
                   EmergencyType.Police112 => _appState.EmergencyNumbers.PoliceNumber,
                   EmergencyType.Amk113 => _appState.EmergencyNumbers.HealthNumber,
                   EmergencyType.EmergencyServices => "116117",
                   _ => ""
               };
    }

    private NotificationViewModel CreateOutsideNorwayNotification()
    {
        return NotificationViewModel.CreateInfoNotification(
            new[] { Localization.PositionOutsideNorway, Localization.PositionOutsideNorway2, },
            null,
            InfoOutsideNorway);
    }

    private NotificationViewModel CreateConsentNotification()
    {
        return NotificationViewModel.CreateWarningNotification(
            Localization.MissingConsent,
            Localization.AccessibilityMissingConsent,
            InfoConsent);
    }

    /// <summary>
    /// Updates IsLocationEnabled from the GPS manager, with a log entry before and after the query.
    /// </summary>
    private async Task CheckLocationStatusAsync()
    {
        Logger.LogInformation("Checking location status");
        IsLocationEnabled = await _gpsManager.GetLocationAvailabilityAsync();
        Logger.LogInformation("Location status is {IsLocationEnabled}", IsLocationEnabled);
    }

    /// <summary>
    /// Any failure becomes null, so the caller simply abandons sending the position.
    /// </summary>
    private async Task<Location?> GetLastKnownLocationAsync()
    {
        try
        {
            return await _gpsManager.GetLastReadingAsync().ConfigureAwait(false);
        }
        catch (Exception exc)
        {
            Logger.LogError(exc, "Failed to get last known location");
            return null;
        }
    }

    private Task<bool> SendLocationAsync(PositionRequest positionRequest)
    {
        return _apiService.SendPositionAsync(positionRequest);
    }

    private void UpdateLocationIsNorway(Location location)
    {
        CheckInNorway.SafeExecute(location);
    }

    /// <summary>
    /// Registered users with every permission go straight to the map. Otherwise a new
    /// RegistrationViewModel is built on each call, and the header is forced open without saving it
    /// to AppState.
    /// </summary>
    private void CheckPermissionsStatus()
    {
        _permissionStatus = _registrationPermissions.PermissionsStatus();
        HaveLocationPermission = _permissionStatus.HaveLocationPermission;
        CheckIfWarning();

        Logger.LogDebug("Checking permission status:{Status}", _permissionStatus);

        if (IsRegister && _permissionStatus.HaveAllPermission)
        {
            UIState = MainUIState.Map;
            return;
        }

        RegistrationViewModel = new RegistrationViewModel(IsRegister,
                                                          _registrationPermissions,
                                                          _apiService,
                                                          _mainConfiguration.PhoneConfiguration.SmsVerificationCodeService,
                                                          this);
        UIState = MainUIState.Registration;
        IsHeaderOpen = true;
    }

    /// <summary>
    /// Derives IsRegister from a non-empty stored phone number and copies the consent value, then
    /// recomputes ShowWarning.
    /// </summary>
    private void SyncWithAppState()
    {
        IsRegister = !string.IsNullOrEmpty(_appState.Phone);
        ConsentAgreed = _appState.ConsentAgreed;
        CheckIfWarning();
    }

    private bool ShouldSaveHeaderStatus()
    {
        return DefibrillatorInfoViewModel is null;
    }

    /// <summary>
    /// Does nothing when the header already matches the saved value. The notifyUI flag controls the
    /// extra OpenHeader call made after the property setter.
    /// </summary>
    private void RestoreHeaderStatus(bool notifyUI = true)
    {
        if (IsHeaderOpen == _appState.ShowInfo)
        {
            return;
        }

        IsHeaderOpen = _appState.ShowInfo;
        if (notifyUI)
        {
            UIDelegate?.OpenHeader(IsHeaderOpen);
        }
    }

    /// <summary>
    /// ShowWarning tracks consent only, unlike CheckWarnings, which also considers position and UI
    /// state.
    /// </summary>
    private void CheckIfWarning()
    {
        ShowWarning = ConsentAgreed == ConsentAgreed.NotSet;
    }

    /// <summary>
    /// The kind of notification currently shown; None means nothing is displayed.
    /// </summary>
    private enum NotificationEvent
    {
        None = 0,
        Location = 1,
        Consent = 2,
    }
}
