namespace MapsCompat.Maps;

/// <summary>
/// A camera change made by the provider's CameraUpdateFactory; only that provider reads it.
/// </summary>
public interface ICameraUpdate
{
}
