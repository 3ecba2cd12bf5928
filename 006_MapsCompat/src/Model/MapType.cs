namespace MapsCompat.Model;

/// <summary>
/// Map style, numbered as the native map types (none 0, normal 1, satellite 2, terrain 3).
/// </summary>
public enum MapType
{
    MapTypeNone = 0,
    MapTypeNormal = 1,
    MapTypeSatellite = 2,
    MapTypeTerrain = 3,
}
