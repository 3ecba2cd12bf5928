using Priralin.Core.Services;
using Microsoft.Maui.Devices.Sensors;

namespace Priralin.Core.ViewModels.Settings;

/// <summary>
/// Dialogs the settings screen shows for <see cref="SettingsViewModel"/>.
/// </summary>
public interface ISettingViewUIDelegate
{
    /// <summary>
    /// True when the user confirms removing the phone number.
    /// </summary>
    Task<bool> RemoveNumberDialogAsync();

    /// <summary>
    /// The chosen format, or null when the dialog is cancelled.
    /// </summary>
    Task<CoordinateFormat?> ChangeCoordinateFormatAsync(CoordinateFormat current, Location? lastLocation);
}
