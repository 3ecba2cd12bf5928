namespace Priralin.Gps;

/// <summary>
/// Accuracy against battery use.
/// </summary>
public enum GpsPriority
{
    Balanced,
    Highest,
    Lowest,
}
