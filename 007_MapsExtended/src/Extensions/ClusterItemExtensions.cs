namespace MapsExtended.Extensions;

public static class ClusterItemExtensions
{
    /// <summary>
    /// A read-only copy, so the backend keeps no reference to the caller's array.
    /// </summary>
    public static IEnumerable<ClusterItem> ClearRef(this ClusterItem[] items) => [.. items];
}
