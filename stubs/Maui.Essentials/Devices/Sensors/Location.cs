// Stand-in for MAUI Essentials Location and DistanceUnits, with the same haversine distance
// (mean earth radius 6371 km, 1 mile = 1.609344 km).

namespace Microsoft.Maui.Devices.Sensors;

public enum DistanceUnits
{
    Kilometers,
    Miles
}

/// <summary>
/// Only latitude, longitude, timestamp and horizontal accuracy are kept; MAUI's Location also has
/// altitude, speed, course, vertical accuracy and a mock-provider flag, plus a copy constructor and
/// a CalculateDistance overload that takes two Locations.
/// </summary>
public class Location
{
    private const double MeanEarthRadiusInKilometers = 6371.0;
    private const double MilesToKilometers = 1.609344;

    public Location()
    {
    }

    /// <summary>Clamps to valid ranges and stamps the fix with the current time.</summary>
    public Location(double latitude, double longitude)
    {
        Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
        Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        Timestamp = DateTimeOffset.UtcNow;
    }

    public Location(double latitude, double longitude, DateTimeOffset timestamp)
    {
        Latitude = latitude;
        Longitude = longitude;
        Timestamp = timestamp;
    }

    public DateTimeOffset Timestamp { get; set; }

    public double Latitude { get; set; }

    public double Longitude { get; set; }

    /// <summary>Horizontal accuracy in meters.</summary>
    public double? Accuracy { get; set; }

    public static double CalculateDistance(Location locationStart, double latitudeEnd, double longitudeEnd, DistanceUnits units) =>
        CalculateDistance(locationStart.Latitude, locationStart.Longitude, latitudeEnd, longitudeEnd, units);

    public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd,
        DistanceUnits units)
    {
        var kilometers = CoordinatesToKilometers(latitudeStart, longitudeStart, latitudeEnd, longitudeEnd);
        return units switch
        {
            DistanceUnits.Kilometers => kilometers,
            DistanceUnits.Miles => kilometers / MilesToKilometers,
            _ => throw new ArgumentOutOfRangeException(nameof(units))
        };
    }

    private static double CoordinatesToKilometers(double lat1, double lon1, double lat2, double lon2)
    {
        if (lat1 == lat2 && lon1 == lon2)
            return 0;

        var dLat = DegreesToRadians(lat2 - lat1);
        var dLon = DegreesToRadians(lon2 - lon1);
        lat1 = DegreesToRadians(lat1);
        lat2 = DegreesToRadians(lat2);

        var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                Math.Sin(dLon / 2) * Math.Sin(dLon / 2) * Math.Cos(lat1) * Math.Cos(lat2);
        var c = 2 * Math.Asin(Math.Sqrt(a));
        return MeanEarthRadiusInKilometers * c;
    }

    private static double DegreesToRadians(double degrees) => degrees * Math.PI / 180.0;

    public override string ToString() =>
        $"{nameof(Latitude)}: {Latitude}, {nameof(Longitude)}: {Longitude}, {nameof(Accuracy)}: {Accuracy}, {nameof(Timestamp)}: {Timestamp}";
}
