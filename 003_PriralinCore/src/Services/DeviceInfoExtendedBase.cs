using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Priralin.Core.Services;

/// <summary>
/// Answers every <see cref="IDeviceInfo"/> member from <see cref="DeviceInfo.Current"/>; platforms
/// only supply <see cref="DeviceId"/>.
/// </summary>
public abstract class DeviceInfoExtendedBase : IDeviceInfoExtended
{
    private const string DeviceIdKey = "device_id";

    public abstract string DeviceId { get; }

    public string Model => DeviceInfo.Current.Model;
    public string Manufacturer => DeviceInfo.Current.Manufacturer;
    public string Name => DeviceInfo.Current.Name;
    public string VersionString => DeviceInfo.Current.VersionString;
    public Version Version => DeviceInfo.Current.Version;
    public DevicePlatform Platform => DeviceInfo.Current.Platform;
    public DeviceIdiom Idiom => DeviceInfo.Current.Idiom;
    public DeviceType DeviceType => DeviceInfo.Current.DeviceType;

    /// <summary>
    /// Fallback id: a GUID made on first use and kept in preferences, so it stays the same until
    /// the app data is cleared.
    /// </summary>
    protected string GetDeviceIdPreference()
    {
        var preferences = Preferences.Default;
        var id = preferences.Get(DeviceIdKey, string.Empty);
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString();
            preferences.Set(DeviceIdKey, id);
        }

        return id;
    }
}
