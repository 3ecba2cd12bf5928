namespace Priralin.Gps;

public class GpsRequest
{
    /// <summary>
    /// Wanted time between readings.
    /// </summary>
    public TimeSpan Interval { get; set; } = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Shortest time between readings; null leaves it to the provider.
    /// </summary>
    public TimeSpan? ThrottledInterval { get; set; }

    public GpsPriority Priority { get; set; } = GpsPriority.Balanced;

    /// <summary>
    /// Smallest move that gives a new reading; null for none.
    /// </summary>
    public Distance? MinimumDistance { get; set; }
}
