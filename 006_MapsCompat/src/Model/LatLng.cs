namespace MapsCompat.Model;

/// <summary>
/// A provider-neutral coordinate in degrees. Two coordinates with the same latitude and longitude are equal.
/// </summary>
public sealed record LatLng(double Latitude, double Longitude)
{
    public static LatLng Zero { get; } = new(0, 0);
}
