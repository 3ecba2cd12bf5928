// Stand-in for MAUI Essentials Map, IMap, MapExtensions, MapLaunchOptions and NavigationMode
// (Android build): opening the maps app records a PhoneAction.Map with the intent URI the real
// Android code starts (geo:… or google.navigation:…).

using System.Globalization;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.ApplicationModel;

public interface IMap
{
    Task OpenAsync(double latitude, double longitude, MapLaunchOptions options);
    Task OpenAsync(Placemark placemark, MapLaunchOptions options);
    Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options);
    Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options);
}

public static class Map
{
    public static IMap Default { get; } = new MapImplementation();

    public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) =>
        Default.OpenAsync(latitude, longitude, options);

    public static Task OpenAsync(Placemark placemark, MapLaunchOptions options) => Default.OpenAsync(placemark, options);

    public static Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options) =>
        Default.TryOpenAsync(latitude, longitude, options);

    public static Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options) =>
        Default.TryOpenAsync(placemark, options);
}

public static class MapExtensions
{
    public static Task OpenAsync(this IMap map, Location location) => map.OpenAsync(location, new MapLaunchOptions());

    public static Task OpenAsync(this IMap map, Location location, MapLaunchOptions options)
    {
        ArgumentNullException.ThrowIfNull(location);
        ArgumentNullException.ThrowIfNull(options);
        return map.OpenAsync(location.Latitude, location.Longitude, options);
    }

    public static Task OpenAsync(this IMap map, double latitude, double longitude) =>
        map.OpenAsync(latitude, longitude, new MapLaunchOptions());

    public static Task OpenAsync(this IMap map, Placemark placemark) => map.OpenAsync(placemark, new MapLaunchOptions());
}

public class MapLaunchOptions
{
    /// <summary>Label of the pin (used only without navigation).</summary>
    public string? Name { get; set; }

    public NavigationMode NavigationMode { get; set; } = NavigationMode.None;
}

public enum NavigationMode
{
    None = 0,
    Default = 1,
    Bicycling = 2,
    Driving = 3,
    Transit = 4,
    Walking = 5
}

internal sealed class MapImplementation : IMap
{
    public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        var lat = latitude.ToString(CultureInfo.InvariantCulture);
        var lng = longitude.ToString(CultureInfo.InvariantCulture);
        var uri = options.NavigationMode == NavigationMode.None
            ? $"geo:{lat},{lng}?q={lat},{lng}" + Label(options)
            : $"google.navigation:q={lat},{lng}{GetMode(options.NavigationMode)}";
        PhoneState.Record(PhoneAction.Map, uri, options.Name);
        return Task.CompletedTask;
    }

    public Task OpenAsync(Placemark placemark, MapLaunchOptions options)
    {
        ArgumentNullException.ThrowIfNull(placemark);
        ArgumentNullException.ThrowIfNull(options);
        var uri = options.NavigationMode == NavigationMode.None
            ? $"geo:0,0?q={placemark.GetEscapedAddress()}" + Label(options)
            : $"google.navigation:q={placemark.GetEscapedAddress()}{GetMode(options.NavigationMode)}";
        PhoneState.Record(PhoneAction.Map, uri, options.Name);
        return Task.CompletedTask;
    }

    /// <summary>The phone always has a maps app, so this opens it and answers true.</summary>
    public async Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options)
    {
        await OpenAsync(latitude, longitude, options).ConfigureAwait(false);
        // MAUI answers false when no installed app can take the maps intent; this stub runs no
        // such check and answers true in every case.
        return true;
    }

    public async Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options)
    {
        await OpenAsync(placemark, options).ConfigureAwait(false);
        return true;
    }

    private static string Label(MapLaunchOptions options) =>
        string.IsNullOrWhiteSpace(options.Name) ? string.Empty : $"({Uri.EscapeDataString(options.Name)})";

    private static string GetMode(NavigationMode mode) => mode switch
    {
        NavigationMode.Bicycling => "&mode=b",
        NavigationMode.Driving => "&mode=d",
        NavigationMode.Walking => "&mode=w",
        _ => string.Empty
    };
}
