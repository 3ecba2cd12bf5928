namespace Priralin.Core.ViewModels.Main;

/// <summary>
/// Implemented by the main screen so <see cref="MainViewModel"/> can drive it.
/// </summary>
public interface IMainViewUIDelegate
{
    /// <summary>
    /// True when a call must be confirmed in a dialog before dialling.
    /// </summary>
    bool DialogForPhoneRequired { get; }

    void UpdateUIState(MainUIState state, MainViewModel viewModel);

    void ShowNotification(NotificationViewModel notification);

    void HideNotification();

    void OpenHeader(bool isOpen);

    void ShowDefibrillatorInfo(DefibrillatorInfoViewModel viewModel);

    void HideDefibrillatorInfo();
}
