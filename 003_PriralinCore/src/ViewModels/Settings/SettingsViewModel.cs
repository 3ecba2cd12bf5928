/*
 * Backs the settings screen with values copied from AppState at construction. Each change command
 * updates both AppState and its own bound property, so the two stay in step. Dialogs go through
 * SettingViewDelegate, and sub-screens go through NavigationService. Two hidden sections appear
 * after two taps each. Consent status is re-read from AppState on every resume.
 */
using Priralin.Core.Models;
using Priralin.Core.Services;
using Priralin.Core.Utils;
using Priralin.Gps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI.Fody.Helpers;

namespace Priralin.Core.ViewModels.Settings;

public class SettingsViewModel : BaseViewModel
{
    private readonly AppState _appState;
    private int _customNumberTaps;
    private int _healthInfoTaps;

    public SettingsViewModel(AppState appState, IGpsManager gpsManager)
    {
        AppVersion = "";

        _appState = appState;

        Phone = appState.Phone;
        CoordinateFormat = appState.CoordinateFormat;
        EmergencyNumbers = appState.EmergencyNumbers;
        
        // The custom-number section starts visible when the stored numbers differ from the Norway
        // preset, so no taps are needed to see it.
        CustomNumber = !appState.EmergencyNumbers.Equals(EmergencyNumbers.Norway);

        // Coordinate-format changes are enabled only while a view delegate is attached.
        var hasDelegate = this.WhenAnyValue(vm => vm.SettingViewDelegate)
            .Select(del => del is not null);

        RemovePhone = ReactiveCommand.CreateFromTask(
            _ => SettingViewDelegate.RemoveNumberDialogAsync());
        // Only a confirmed dialog (true) clears the phone; a false result leaves it as it was.
        RemovePhone
            .Where(s => s)
            .Subscribe(_ =>
            {
                Phone = null;
                appState.Phone = null;
            });

        ChangeCoordinateFormat = ReactiveCommand.CreateFromTask<CoordinateFormat, CoordinateFormat?>(async current =>
        {
            Location? lastLocation = null;
            // A failed location read is logged and the dialog opens anyway, with a null location.
            try
            {
                lastLocation = await gpsManager.GetLastReadingAsync();
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error getting location");
            }
            
            return await SettingViewDelegate.ChangeCoordinateFormatAsync(current, lastLocation);
        }, hasDelegate);
        ChangeCoordinateFormat
            .Subscribe(format =>
            {
                // A cancelled dialog returns null and leaves the format unchanged.
                if (format is null) return;
                appState.CoordinateFormat = format.Value;
                CoordinateFormat = format.Value;
            });

        ChangeEmergencyNumbers = ReactiveCommand.CreateFromTask<EmergencyNumbers?, EmergencyNumbers?>(
            current => NavigationService.StartForResultAsync<EmergencyNumbersViewModel, EmergencyNumbers?>(new EmergencyNumbersViewModel(current)));
        // Whatever the emergency-numbers screen returns is written to AppState and the bound
        // property.
        ChangeEmergencyNumbers
            .Subscribe(emergencyNumbers =>
            {
                appState.EmergencyNumbers = emergencyNumbers;
                EmergencyNumbers = emergencyNumbers;
            });

        // Read once here, so both links keep the language in effect when the screen was built.
        var languageCode = LocaleUtil.GetLanguage();
        
        PrivacyPolicy = ReactiveCommand.CreateFromTask(() => NavigationService.PushAsync(
            new WebViewViewModel(UrlUtil.GetUrl(InfoUrl.PrivacyPolicy, languageCode), true)));
        Terms = ReactiveCommand.CreateFromTask(() => NavigationService.PushAsync(
            new WebViewViewModel(UrlUtil.GetUrl(InfoUrl.Terms, languageCode), true)));

        ShowCustomNumber = ReactiveCommand.Create(() =>
        {
            if (CustomNumber) return;
                
            // For example, tap one sets the counter to 1 and tap two reaches 2, which shows the
            // section; once it is shown, further taps return early, and the counter is never
            // reset.
            _customNumberTaps++;
            if (_customNumberTaps == 2) CustomNumber = true;
        });
        ShowHealthInfo = ReactiveCommand.Create(() =>
        {
            if (HealthInfo) return;
                
            // This counter is separate from the custom-number one, so taps on one section do not
            // count toward the other.
            _healthInfoTaps++;
            if (_healthInfoTaps == 2) HealthInfo = true;
        });

        UpdateConsent = ReactiveCommand.CreateFromTask(NavigateToAsync<ConsentViewModel>);

        // Replaces the empty placeholder set at the start of the constructor.
        AppVersion = AppInfo.VersionString;
    }

    [Reactive]
    public ConsentAgreed? ConsentAgreed { get; private set; }
    
    [Reactive]
    public CoordinateFormat CoordinateFormat { get; private set; }

    [Reactive]
    public string? Phone { get; private set; }

    [Reactive]
    public string AppVersion { get; private set; }

    [Reactive]
    public bool CustomNumber { get; private set; }

    [Reactive]
    public bool HealthInfo { get; private set; }

    [Reactive]
    public EmergencyNumbers EmergencyNumbers { get; private set; }

    [Reactive]
    public ISettingViewUIDelegate? SettingViewDelegate { get; set; }

    public ReactiveCommand<Unit, bool> RemovePhone { get; }
    public ReactiveCommand<CoordinateFormat, CoordinateFormat?> ChangeCoordinateFormat { get; }
    public ReactiveCommand<EmergencyNumbers?, EmergencyNumbers?> ChangeEmergencyNumbers { get; }
    public ReactiveCommand<Unit, Unit> UpdateConsent { get; }
    public ReactiveCommand<Unit, Unit> PrivacyPolicy { get; }
    public ReactiveCommand<Unit, Unit> Terms { get; }
    public ReactiveCommand<Unit, Unit> ShowCustomNumber { get; }
    public ReactiveCommand<Unit, Unit> ShowHealthInfo { get; }

    protected override void OnResume()
    {
        base.OnResume();
        // Refreshed here rather than in the constructor, so the screen shows any change made on
        // the consent screen after the user navigates back.
        ConsentAgreed = _appState.ConsentAgreed;
    }
}
