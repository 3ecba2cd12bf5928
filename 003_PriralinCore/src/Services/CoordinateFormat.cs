namespace Priralin.Core.Services;

/// <summary>
/// Stored as its number (older apps kept 1..4), so the values must not change.
/// </summary>
public enum CoordinateFormat
{
    /// <summary>Decimal degrees, e.g. N 59.91387°.</summary>
    DD = 1,

    /// <summary>Degrees and decimal minutes, e.g. N 59° 54.832'.</summary>
    DDM = 2,

    /// <summary>Degrees, minutes and seconds, e.g. N 59° 54' 49.9".</summary>
    DMS = 3,

    /// <summary>Degrees, minutes and seconds written out, e.g. 59 degrees 54 minutes 50 seconds North.</summary>
    Words = 4,
}
