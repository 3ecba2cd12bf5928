using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace Priralin.Gps.Droid.Google.Extensions;

public static class LocationExtensions
{
    /// <summary>
    /// Android's Time is milliseconds since the Unix epoch; a fix without accuracy gets a null Accuracy.
    /// </summary>
    public static Location ToNet(this Android.Locations.Location location) =>
        new(location.Latitude, location.Longitude, DateTimeOffset.FromUnixTimeMilliseconds(location.Time))
        {
            Accuracy = location.HasAccuracy ? location.Accuracy : null
        };
}
