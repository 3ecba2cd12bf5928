// Stand-in for MAUI Essentials Geocoding (Android build): the phone's geocoder answers from
// Microsoft.Maui.Essentials.PhoneState.GeocodedAddresses.

using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.Devices.Sensors;

public static class Geocoding
{
    public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
    {
        ArgumentNullException.ThrowIfNull(address);
        IEnumerable<Location> result = PhoneState.GeocodedAddresses.TryGetValue(address.Trim(), out var location)
            ? new[] { location }
            : Array.Empty<Location>();
        return Task.FromResult(result);
    }
}
