using MapsCompat.Model;

namespace MapsExtended;

/// <summary>
/// Shows single items and clusters as markers.
/// </summary>
public interface IClusterRenderer
{
    IClusterRendererDelegate? RendererDelegate { get; set; }

    /// <summary>
    /// The marker shown for the item; null while the item is inside a cluster or not shown.
    /// </summary>
    IMarker? GetMarker(ClusterItem item);
}
