namespace MapsCompat.Maps;

/// <summary>
/// A map style made by the provider's MapStyleOptionsFactory; only that provider reads it.
/// </summary>
public interface IMapStyleOptions
{
}
