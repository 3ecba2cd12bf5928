/*
 * Runs a greedy screen-space clustering over one map. The constructor makes a MarkerManager with
 * one collection for item markers and one for cluster markers, routes both collections' clicks
 * back here, and hands both to a ClusterRenderer. Item changes take a lock on the item set.
 * Cluster copies that set under the lock, projects each item to screen pixels, groups the items,
 * and lets the renderer add, update or remove markers. Click callbacks ask the renderer which
 * cluster or item owns a marker, checking clusters first.
 */
using Android.Content;
using MapsCompat.Maps;
using MapsCompat.Model;

namespace MapsExtended.Google;

/// <summary>
/// Keeps the items (they may be added from any thread) and, on Cluster or camera idle, groups them at the current
/// zoom and renders the groups. Clicks on its markers go to the cluster or item listeners.
/// </summary>
internal sealed class ClusterManager : IClusterManager, ICompatMap.IOnMarkerClickListener,
    ICompatMap.IOnInfoWindowClickListener, ICompatMap.IOnInfoWindowLongClickListener
{
    /// <summary>
    /// Items closer than this (on both screen axes) to the item that starts a cluster join it.
    /// </summary>
    private const float ClusterDistanceDp = 100;

    private readonly ICompatMap _map;
    private readonly float _clusterDistance;
    /// <summary>
    /// Every read or change goes through lock(_items). Adding an equal item twice keeps one copy.
    /// </summary>
    private readonly HashSet<ClusterItem> _items = [];
    private readonly ClusterRenderer _renderer;
    private IClusterManager.IOnClusterClickListener? _clusterClickListener;
    private IClusterManager.IOnClusterInfoWindowClickListener? _clusterInfoWindowClickListener;
    private IClusterManager.IOnClusterInfoWindowLongClickListener? _clusterInfoWindowLongClickListener;
    private IClusterManager.IOnClusterItemClickListener? _itemClickListener;
    private IClusterManager.IOnClusterItemInfoWindowClickListener? _itemInfoWindowClickListener;
    private IClusterManager.IOnClusterItemInfoWindowLongClickListener? _itemInfoWindowLongClickListener;

    public ClusterManager(Context context, ICompatMap map)
    {
        _map = map;
        // Converts dp to pixels, because grouping compares screen-projected points. At density
        // 2.625 this is 262.5 px.
        _clusterDistance = ClusterDistanceDp * context.Resources.DisplayMetrics.Density;
        // Creating it replaces the map's info-window adapter and native click listeners.
        var markerManager = new MarkerManager(map);
        var itemMarkers = markerManager.NewCollection();
        var clusterMarkers = markerManager.NewCollection();
        // Both collections report to this manager, and the On* handlers tell clusters from items
        // by asking the renderer.
        foreach (var collection in new[] { itemMarkers, clusterMarkers })
        {
            collection.MarkerClickListener = this;
            collection.InfoWindowClickListener = this;
            collection.InfoWindowLongClickListener = this;
        }

        MarkerManager = markerManager;
        MarkerCollection = itemMarkers;
        ClusterMarkerCollection = clusterMarkers;
        _renderer = new ClusterRenderer(itemMarkers, clusterMarkers);
    }

    public IClusterRenderer Renderer => _renderer;
    public IMarkerManager MarkerManager { get; }
    public IMarkerCollection MarkerCollection { get; }
    public IMarkerCollection ClusterMarkerCollection { get; }

    /// <summary>
    /// Each of these returns true only when the set size changed, so adding an item already present
    /// returns false. None of them re-clusters; Cluster must be called afterwards.
    /// </summary>
    public bool AddItems(IEnumerable<ClusterItem> items) => Change(() => _items.UnionWith(items));

    public bool AddItem(ClusterItem item) => Change(() => _items.Add(item));

    public bool RemoveItems(IEnumerable<ClusterItem> items) => Change(() => _items.ExceptWith(items));

    public bool RemoveItem(ClusterItem item) => Change(() => _items.Remove(item));

    /// <summary>
    /// Positions are read on every Cluster, so a known item needs nothing more.
    /// </summary>
    public bool UpdateItem(ClusterItem item)
    {
        lock (_items)
        {
            return _items.Contains(item);
        }
    }

    public void ClearItems() => Change(_items.Clear);

    public void Cluster()
    {
        ClusterItem[] items;
        lock (_items)
        {
            // Snapshots the set under the lock, so grouping and rendering run without holding it
            // and see a stable set.
            items = [.. _items];
        }

        // An empty set yields no clusters, so the renderer removes all of its markers.
        _renderer.Render(Group(items));
    }

    public void OnCameraIdle() => Cluster();

    public void SetOnClusterClickListener(IClusterManager.IOnClusterClickListener? listener) => _clusterClickListener = listener;
    public void SetOnClusterInfoWindowClickListener(IClusterManager.IOnClusterInfoWindowClickListener? listener) => _clusterInfoWindowClickListener = listener;
    public void SetOnClusterInfoWindowLongClickListener(IClusterManager.IOnClusterInfoWindowLongClickListener? listener) => _clusterInfoWindowLongClickListener = listener;
    public void SetOnClusterItemClickListener(IClusterManager.IOnClusterItemClickListener? listener) => _itemClickListener = listener;
    public void SetOnClusterItemInfoWindowClickListener(IClusterManager.IOnClusterItemInfoWindowClickListener? listener) => _itemInfoWindowClickListener = listener;
    public void SetOnClusterItemInfoWindowLongClickListener(IClusterManager.IOnClusterItemInfoWindowLongClickListener? listener) => _itemInfoWindowLongClickListener = listener;

    /// <summary>
    /// A marker found in neither list returns false, as does a missing listener, which leaves the
    /// click to the map's default handling.
    /// </summary>
    public bool OnMarkerClick(IMarker marker) => _renderer.ClusterOf(marker) is { } cluster
        ? _clusterClickListener?.OnClusterClick(cluster) ?? false
        : _renderer.ItemOf(marker) is { } item && (_itemClickListener?.OnClusterItemClick(item) ?? false);

    public void OnInfoWindowClick(IMarker marker)
    {
        if (_renderer.ClusterOf(marker) is { } cluster)
        {
            _clusterInfoWindowClickListener?.OnClusterInfoWindowClick(cluster);
        }
        else if (_renderer.ItemOf(marker) is { } item)
        {
            _itemInfoWindowClickListener?.OnClusterItemInfoWindowClick(item);
        }
    }

    public void OnInfoWindowLongClick(IMarker marker)
    {
        if (_renderer.ClusterOf(marker) is { } cluster)
        {
            _clusterInfoWindowLongClickListener?.OnClusterInfoWindowLongClick(cluster);
        }
        else if (_renderer.ItemOf(marker) is { } item)
        {
            _itemInfoWindowLongClickListener?.OnClusterItemInfoWindowLongClick(item);
        }
    }

    private bool Change(Action change)
    {
        lock (_items)
        {
            // Comparing counts before and after the change is how the add and remove methods
            // report whether anything changed.
            var count = _items.Count;
            change();
            return count != _items.Count;
        }
    }

    /// <summary>
    /// Each item not yet taken, in turn, starts a cluster of the untaken items near it on screen.
    /// </summary>
    private List<Cluster> Group(ClusterItem[] items)
    {
        // The projection is read once, so every item is measured against the same camera.
        var projection = _map.Projection;
        var left = items.Select(i => (Item: i, Point: projection.ToScreenLocation(i.Position))).ToList();
        var clusters = new List<Cluster>();
        // The first untaken item anchors a square of side twice _clusterDistance, and everything
        // inside it (the anchor included) joins. Each pass therefore removes at least one item and
        // the loop ends. With a 100 px threshold, an anchor at (0,0) takes (80,90), but (150,0)
        // starts its own cluster next pass. Results depend on item order.
        while (left.Count > 0)
        {
            var start = left[0].Point;
            var taken = left
                .Where(e => Math.Abs(e.Point.X - start.X) <= _clusterDistance && Math.Abs(e.Point.Y - start.Y) <= _clusterDistance)
                .Select(e => e.Item)
                .ToHashSet();
            // Removes by item rather than by index, dropping every entry for the taken items.
            left.RemoveAll(e => taken.Contains(e.Item));
            clusters.Add(new Cluster(taken));
        }

        return clusters;
    }
}
