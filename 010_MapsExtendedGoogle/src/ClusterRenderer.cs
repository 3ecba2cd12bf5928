using MapsCompat.Model;

namespace MapsExtended.Google;

/// <summary>
/// Shows each cluster either as one marker or as its items' markers, as the delegate decides (by default a
/// cluster of two or more items is one marker). Markers of items and of unchanged clusters are kept between
/// passes and updated; the rest are removed.
/// </summary>
internal sealed class ClusterRenderer(MarkerCollection itemMarkers, MarkerCollection clusterMarkers) : IClusterRenderer
{
    private readonly Dictionary<ClusterItem, IMarker> _itemMarkers = [];
    private List<(Cluster Cluster, IMarker Marker)> _clusterMarkers = [];

    public IClusterRendererDelegate? RendererDelegate { get; set; }

    public IMarker? GetMarker(ClusterItem item) => _itemMarkers.GetValueOrDefault(item);

    public ClusterItem? ItemOf(IMarker marker) => _itemMarkers.FirstOrDefault(p => p.Value == marker).Key;

    public ICluster? ClusterOf(IMarker marker) => _clusterMarkers.FirstOrDefault(c => c.Marker == marker).Cluster;

    public void Render(IReadOnlyList<Cluster> clusters)
    {
        var rendererDelegate = RendererDelegate;
        var asClusters = clusters.Where(c => rendererDelegate?.ShouldRenderAsCluster(this, c) ?? c.Size > 1).ToList();
        var singles = clusters.Except(asClusters).SelectMany(c => c.Items).ToHashSet();

        foreach (var (item, marker) in _itemMarkers.Where(p => !singles.Contains(p.Key)).ToList())
        {
            _itemMarkers.Remove(item);
            itemMarkers.Remove(marker);
        }

        foreach (var item in singles)
        {
            RenderItem(item, rendererDelegate);
        }

        var previous = _clusterMarkers;
        _clusterMarkers = [];
        foreach (var cluster in asClusters)
        {
            _clusterMarkers.Add((cluster, RenderCluster(cluster, previous, rendererDelegate)));
        }

        foreach (var (_, marker) in previous)
        {
            clusterMarkers.Remove(marker);
        }
    }

    /// <summary>
    /// By default the marker takes the item's title and snippet, and its icon for the current state.
    /// </summary>
    private void RenderItem(ClusterItem item, IClusterRendererDelegate? rendererDelegate)
    {
        if (_itemMarkers.TryGetValue(item, out var marker))
        {
            marker.Position = item.Position;
            if (rendererDelegate?.OnClusterItemUpdated(this, item, marker) != true)
            {
                marker.SetIcon(item.GetMarkerIconOptions());
            }

            return;
        }

        var options = new MarkerOptions();
        options.SetPosition(item.Position);
        if (rendererDelegate?.OnBeforeClusterItemRendered(this, item, options) != true)
        {
            options.SetTitle(item.Title).SetSnippet(item.Snippet);
        }

        marker = itemMarkers.AddMarker(options);
        _itemMarkers[item] = marker;
        if (rendererDelegate?.OnClusterItemRendered(this, item, marker) != true)
        {
            marker.SetIcon(item.GetMarkerIconOptions());
        }
    }

    /// <summary>
    /// Reuses (and takes out of previous) the marker of a cluster with the same items. By default a cluster
    /// marker's title is its size.
    /// </summary>
    private IMarker RenderCluster(Cluster cluster, List<(Cluster Cluster, IMarker Marker)> previous, IClusterRendererDelegate? rendererDelegate)
    {
        var index = previous.FindIndex(p => p.Cluster.HasSameItems(cluster));
        if (index >= 0)
        {
            var marker = previous[index].Marker;
            previous.RemoveAt(index);
            marker.Position = cluster.Position;
            if (rendererDelegate?.OnClusterUpdated(this, cluster, marker) != true)
            {
                marker.Title = cluster.Size.ToString();
            }

            return marker;
        }

        var options = new MarkerOptions();
        options.SetPosition(cluster.Position);
        if (rendererDelegate?.OnBeforeClusterRendered(this, cluster, options) != true)
        {
            options.SetTitle(cluster.Size.ToString());
        }

        return clusterMarkers.AddMarker(options);
    }
}

/// <summary>
/// Sits at the mean position of its items.
/// </summary>
internal sealed class Cluster(HashSet<ClusterItem> items) : ICluster
{
    public LatLng Position { get; } = new(items.Average(i => i.Position.Latitude), items.Average(i => i.Position.Longitude));

    public IEnumerable<ClusterItem> Items => items;

    public int Size => items.Count;

    public bool HasSameItems(Cluster other) => items.SetEquals(other.Items);
}
