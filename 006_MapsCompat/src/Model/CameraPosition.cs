namespace MapsCompat.Model;

/// <summary>
/// Where the camera looks: target, zoom level, tilt and bearing in degrees.
/// </summary>
public sealed record CameraPosition(LatLng Target, float Zoom, float Tilt, float Bearing);
