// Stand-in for MAUI Essentials Geolocation (Android build): positions come from
// Microsoft.Maui.Essentials.PhoneState; like the real one it needs the LocationWhenInUse permission.

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.Devices.Sensors;

public static class Geolocation
{
    /// <summary>PhoneState.LastKnownLocation; null when the phone never had a fix.</summary>
    public static async Task<Location?> GetLastKnownLocationAsync()
    {
        await Permissions.EnsureGrantedOrRestrictedAsync<Permissions.LocationWhenInUse>().ConfigureAwait(false);
        return PhoneState.LastKnownLocation;
    }

    /// <summary>A fresh fix at PhoneState.Location (stamped now, which also makes it the last known
    /// location); null when the phone has no fix.</summary>
    public static async Task<Location?> GetLocationAsync()
    {
        await Permissions.EnsureGrantedOrRestrictedAsync<Permissions.LocationWhenInUse>().ConfigureAwait(false);
        var current = PhoneState.Location;
        if (current == null)
            return null;

        var fix = new Location(current.Latitude, current.Longitude, DateTimeOffset.UtcNow) { Accuracy = current.Accuracy };
        PhoneState.LastKnownLocation = fix;
        return fix;
    }
}
