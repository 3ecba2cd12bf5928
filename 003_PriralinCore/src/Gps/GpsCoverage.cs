namespace Priralin.Gps;

/// <summary>
/// Rough quality of a position's accuracy.
/// </summary>
public enum GpsCoverage
{
    Low,
    High,
}
