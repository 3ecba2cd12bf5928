using MapsCompat.Model;

namespace MapsExtended;

/// <summary>
/// Hooks into the renderer. A hook that returns false leaves the default handling to the renderer.
/// </summary>
public interface IClusterRendererDelegate
{
    bool ShouldRenderAsCluster(IClusterRenderer renderer, ICluster cluster);
    bool OnBeforeClusterItemRendered(IClusterRenderer renderer, ClusterItem clusterItem, MarkerOptions markerOptions);
    bool OnClusterItemRendered(IClusterRenderer renderer, ClusterItem clusterItem, IMarker marker);
    bool OnClusterItemUpdated(IClusterRenderer renderer, ClusterItem clusterItem, IMarker marker);
    bool OnBeforeClusterRendered(IClusterRenderer renderer, ICluster cluster, MarkerOptions markerOptions);
    bool OnClusterUpdated(IClusterRenderer renderer, ICluster cluster, IMarker marker);
}
