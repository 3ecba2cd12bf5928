// Stand-in for MAUI Essentials DeviceInfo, IDeviceInfo, DevicePlatform, DeviceIdiom and DeviceType
// (Android build). Answers come from Microsoft.Maui.Essentials.PhoneState.

using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.Devices;

public interface IDeviceInfo
{
    string Model { get; }
    string Manufacturer { get; }
    string Name { get; }
    string VersionString { get; }
    Version Version { get; }
    DevicePlatform Platform { get; }
    DeviceIdiom Idiom { get; }
    DeviceType DeviceType { get; }
}

/// <summary>
/// Only Model, Manufacturer, VersionString and Platform are forwarded here; MAUI's static
/// DeviceInfo also exposes Name, Version, Idiom and DeviceType, which in this stub are reachable
/// only through Current.
/// </summary>
public static class DeviceInfo
{
    public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();

    public static string Model => Current.Model;
    public static string Manufacturer => Current.Manufacturer;
    public static string VersionString => Current.VersionString;
    public static DevicePlatform Platform => Current.Platform;
}

internal sealed class DeviceInfoImplementation : IDeviceInfo
{
    public string Model => PhoneState.Model;
    public string Manufacturer => PhoneState.Manufacturer;
    public string Name => PhoneState.DeviceName;
    public string VersionString => PhoneState.OsVersion;
    public Version Version => VersionParser.Parse(PhoneState.OsVersion);
    public DevicePlatform Platform => PhoneState.Platform;
    public DeviceIdiom Idiom => PhoneState.Idiom;
    public DeviceType DeviceType => PhoneState.DeviceType;
}

public readonly struct DevicePlatform : IEquatable<DevicePlatform>
{
    private readonly string _devicePlatform;

    private DevicePlatform(string devicePlatform)
    {
        ArgumentNullException.ThrowIfNull(devicePlatform);
        if (devicePlatform.Length == 0)
            throw new ArgumentException("Device platform must not be empty.", nameof(devicePlatform));
        _devicePlatform = devicePlatform;
    }

    /// <summary>
    /// Only Android and iOS exist here; MAUI also defines Unknown and further platforms such as
    /// macOS, MacCatalyst, tvOS, Tizen and WinUI.
    /// </summary>
    public static DevicePlatform Android { get; } = new("Android");
    public static DevicePlatform iOS { get; } = new("iOS");

    public static DevicePlatform Create(string devicePlatform) => new(devicePlatform);

    public bool Equals(DevicePlatform other) => string.Equals(_devicePlatform, other._devicePlatform, StringComparison.Ordinal);
    public override bool Equals(object? obj) => obj is DevicePlatform other && Equals(other);
    public override int GetHashCode() => _devicePlatform?.GetHashCode() ?? 0;
    public override string ToString() => _devicePlatform ?? string.Empty;

    public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
    public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
}

public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
{
    private readonly string _deviceIdiom;

    private DeviceIdiom(string deviceIdiom)
    {
        ArgumentNullException.ThrowIfNull(deviceIdiom);
        if (deviceIdiom.Length == 0)
            throw new ArgumentException("Device idiom must not be empty.", nameof(deviceIdiom));
        _deviceIdiom = deviceIdiom;
    }

    /// <summary>
    /// Only Phone exists here; MAUI also defines Unknown, Tablet, Desktop, TV and Watch.
    /// </summary>
    public static DeviceIdiom Phone { get; } = new("Phone");

    public static DeviceIdiom Create(string deviceIdiom) => new(deviceIdiom);

    public bool Equals(DeviceIdiom other) => string.Equals(_deviceIdiom, other._deviceIdiom, StringComparison.Ordinal);
    public override bool Equals(object? obj) => obj is DeviceIdiom other && Equals(other);
    public override int GetHashCode() => _deviceIdiom?.GetHashCode() ?? 0;
    public override string ToString() => _deviceIdiom ?? string.Empty;

    public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);
    public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
}

public enum DeviceType
{
    Unknown = 0,
    Physical = 1,
    Virtual = 2
}

internal static class VersionParser
{
    /// <summary>"14" gives 14.0, "1.2.3" gives 1.2.3, anything unreadable gives 0.0.</summary>
    public static Version Parse(string? version)
    {
        if (string.IsNullOrWhiteSpace(version))
            return new Version(0, 0);
        if (Version.TryParse(version, out var parsed))
            return parsed;
        if (int.TryParse(version, out var major))
            return new Version(major, 0);
        return new Version(0, 0);
    }
}
