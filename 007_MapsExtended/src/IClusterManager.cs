using MapsCompat.Maps;

namespace MapsExtended;

/// <summary>
/// A clustering backend: holds the items, groups them into clusters on Cluster (and on camera idle), shows them
/// through its renderer and reports clicks on their markers.
/// </summary>
public interface IClusterManager : ICompatMap.IOnCameraIdleListener
{
    IClusterRenderer Renderer { get; }
    IMarkerManager MarkerManager { get; }

    /// <summary>
    /// The markers of single items.
    /// </summary>
    IMarkerCollection MarkerCollection { get; }

    IMarkerCollection ClusterMarkerCollection { get; }

    /// <summary>
    /// The add and remove methods report whether the set of items changed.
    /// </summary>
    bool AddItems(IEnumerable<ClusterItem> items);
    bool AddItem(ClusterItem item);
    bool RemoveItems(IEnumerable<ClusterItem> items);
    bool RemoveItem(ClusterItem item);
    bool UpdateItem(ClusterItem item);
    void ClearItems();
    void Cluster();

    void SetOnClusterClickListener(IOnClusterClickListener? listener);
    void SetOnClusterInfoWindowClickListener(IOnClusterInfoWindowClickListener? listener);
    void SetOnClusterInfoWindowLongClickListener(IOnClusterInfoWindowLongClickListener? listener);
    void SetOnClusterItemClickListener(IOnClusterItemClickListener? listener);
    void SetOnClusterItemInfoWindowClickListener(IOnClusterItemInfoWindowClickListener? listener);
    void SetOnClusterItemInfoWindowLongClickListener(IOnClusterItemInfoWindowLongClickListener? listener);

    /// <summary>
    /// Returning true marks the click as handled, so the map does no default handling.
    /// </summary>
    interface IOnClusterClickListener
    {
        bool OnClusterClick(ICluster cluster);
    }

    interface IOnClusterItemClickListener
    {
        bool OnClusterItemClick(ClusterItem item);
    }

    interface IOnClusterInfoWindowClickListener
    {
        void OnClusterInfoWindowClick(ICluster cluster);
    }

    interface IOnClusterInfoWindowLongClickListener
    {
        void OnClusterInfoWindowLongClick(ICluster cluster);
    }

    interface IOnClusterItemInfoWindowClickListener
    {
        void OnClusterItemInfoWindowClick(ClusterItem item);
    }

    interface IOnClusterItemInfoWindowLongClickListener
    {
        void OnClusterItemInfoWindowLongClick(ClusterItem item);
    }
}
