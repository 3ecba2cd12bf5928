/*
 * Wraps a cluster manager built by the configured factory and forwards clustering, listener and
 * camera-idle calls to it unchanged. It also keeps its own list of added ClusterItems and hands
 * each added item the inner renderer, which lets the item's setters reach its marker. The local
 * list changes only after the inner manager reports success. MapsExtended.Init must set the
 * factory before this is constructed.
 */
using Android.Content;
using MapsCompat.Maps;
using MapsExtended.Extensions;

namespace MapsExtended;

public class ClusterManagerExtended : IClusterManager, ICompatMap.IOnCameraIdleListener
{
    private readonly IClusterManager _clusterManager;
    private readonly List<ClusterItem> _items = [];

    public ClusterManagerExtended(Context context, ICompatMap compatMap)
    {
        _clusterManager = ClusterManagerFactory.CreateClusterManager(context, compatMap);
    }

    public IClusterRenderer Renderer => _clusterManager.Renderer;
    public IMarkerManager MarkerManager => _clusterManager.MarkerManager;
    public IMarkerCollection MarkerCollection => _clusterManager.MarkerCollection;
    public IMarkerCollection ClusterMarkerCollection => _clusterManager.ClusterMarkerCollection;

    public IReadOnlyList<ClusterItem> ClusterItems => _items.AsReadOnly();

    public bool AddItems(IEnumerable<ClusterItem> items)
    {
        // Reuses the caller's array or builds one, so the sequence is enumerated only once even
        // though it is used three times below.
        var itemArray = items as ClusterItem[] ?? items.ToArray();
        var result = _clusterManager.AddItems(itemArray.ClearRef());
        // On failure no renderer is assigned and nothing is recorded locally.
        if (!result)
        {
            return result;
        }
        foreach (var item in itemArray)
        {
            item.ClusterRenderer = Renderer;
        }
        _items.AddRange(itemArray);
        return result;
    }

    public bool AddItem(ClusterItem item)
    {
        // Assigned before the inner call, so the item keeps this renderer even when the add
        // returns false.
        item.ClusterRenderer = Renderer;
        var result = _clusterManager.AddItem(item);
        if (result)
        {
            _items.Add(item);
        }
        return result;
    }

    public bool RemoveItems(IEnumerable<ClusterItem> items)
    {
        var itemArray = items as ClusterItem[] ?? items.ToArray();
        // On failure the local list is left as it was.
        if (!_clusterManager.RemoveItems(itemArray.ClearRef()))
        {
            return false;
        }
        foreach (var item in itemArray)
        {
            // List.Remove drops only the first matching entry, so an item added twice leaves one
            // copy behind.
            _items.Remove(item);
        }
        return true;
    }

    public bool RemoveItem(ClusterItem item)
    {
        // Detached before the inner call, so the item's setters stop reaching a marker whatever
        // the result is.
        item.ClusterRenderer = null;
        var result = _clusterManager.RemoveItem(item);
        if (result)
        {
            _items.Remove(item);
        }
        return result;
    }

    public bool UpdateItem(ClusterItem item)
    {
        return _clusterManager.UpdateItem(item);
    }

    public void ClearItems()
    {
        // Items keep their ClusterRenderer reference; only the list and the inner manager are
        // cleared.
        _items.Clear();
        _clusterManager.ClearItems();
    }

    public void Cluster()
    {
        _clusterManager.Cluster();
    }

    public void SetOnClusterClickListener(IClusterManager.IOnClusterClickListener? listener)
    {
        _clusterManager.SetOnClusterClickListener(listener);
    }

    public void SetOnClusterInfoWindowClickListener(IClusterManager.IOnClusterInfoWindowClickListener? listener)
    {
        _clusterManager.SetOnClusterInfoWindowClickListener(listener);
    }

    public void SetOnClusterInfoWindowLongClickListener(IClusterManager.IOnClusterInfoWindowLongClickListener? listener)
    {
        _clusterManager.SetOnClusterInfoWindowLongClickListener(listener);
    }

    public void SetOnClusterItemClickListener(IClusterManager.IOnClusterItemClickListener? listener)
    {
        _clusterManager.SetOnClusterItemClickListener(listener);
    }

    public void SetOnClusterItemInfoWindowClickListener(IClusterManager.IOnClusterItemInfoWindowClickListener? listener)
    {
        _clusterManager.SetOnClusterItemInfoWindowClickListener(listener);
    }

    public void SetOnClusterItemInfoWindowLongClickListener(IClusterManager.IOnClusterItemInfoWindowLongClickListener? listener)
    {
        _clusterManager.SetOnClusterItemInfoWindowLongClickListener(listener);
    }

    /// <summary>
    /// Implementing the listener lets this wrapper be registered with the map in place of the inner
    /// manager.
    /// </summary>
    public void OnCameraIdle()
    {
        _clusterManager.OnCameraIdle();
    }
}
