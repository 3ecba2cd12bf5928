using MapsCompat.Model;

namespace MapsExtended;

/// <summary>
/// Items that lie close together at the current zoom.
/// </summary>
public interface ICluster
{
    LatLng Position { get; }
    IEnumerable<ClusterItem> Items { get; }
    int Size { get; }
}
