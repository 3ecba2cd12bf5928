namespace MapsCompat.Model;

/// <summary>
/// The area between a south-west and a north-east corner.
/// </summary>
public sealed record LatLngBounds(LatLng Southwest, LatLng Northeast);
