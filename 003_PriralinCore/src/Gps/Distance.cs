namespace Priralin.Gps;

/// <summary>
/// Only FromMeters builds it; any double, including a negative or NaN, is kept as given.
/// </summary>
public sealed class Distance
{
    private Distance(double totalMeters)
    {
        TotalMeters = totalMeters;
    }

    public double TotalMeters { get; }

    public static Distance FromMeters(double meters) => new(meters);
}
