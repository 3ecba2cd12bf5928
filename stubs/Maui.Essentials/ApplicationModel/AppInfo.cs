// Stand-in for MAUI Essentials AppInfo and IAppInfo (Android build): version from
// Microsoft.Maui.Essentials.PhoneState.AppVersion; ShowSettingsUI records a PhoneAction.Settings.

using Microsoft.Maui.Devices;
using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.ApplicationModel;

public interface IAppInfo
{
    string VersionString { get; }
    Version Version { get; }
    void ShowSettingsUI();
}

public static class AppInfo
{
    public static IAppInfo Current { get; } = new AppInfoImplementation();

    public static string VersionString => Current.VersionString;
}

internal sealed class AppInfoImplementation : IAppInfo
{
    public string VersionString => PhoneState.AppVersion;

    public Version Version => VersionParser.Parse(PhoneState.AppVersion);

    /// <summary>Opens the system settings page of this app.</summary>
    public void ShowSettingsUI() => PhoneState.Record(PhoneAction.Settings, PhoneState.AppPackageName);
}
