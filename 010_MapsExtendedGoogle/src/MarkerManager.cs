/*
 * Lets several marker collections share one map. The manager installs itself as the info-window
 * adapter and as one Java listener for marker clicks, info-window clicks and long clicks. Each
 * event is routed to the first collection whose set holds the marker. Each MarkerCollection
 * records the markers it adds and removes only markers it holds, so collections must come from
 * NewCollection for the manager to find them.
 */
using Android.Gms.Maps;
using Android.Views;
using GoogleMaps.Extensions;
using MapsCompat.Maps;
using MapsCompat.Model;
using NativeMarker = Android.Gms.Maps.Model.Marker;

namespace MapsExtended.Google;

/// <summary>
/// Takes over the map's info-window adapter and its marker and info-window click listeners, and hands each event
/// to the collection that holds the marker.
/// </summary>
internal sealed class MarkerManager : IMarkerManager, ICompatMap.IInfoWindowAdapter
{
    private readonly ICompatMap _map;
    private readonly List<MarkerCollection> _collections = [];

    public MarkerManager(ICompatMap map)
    {
        _map = map;
        map.SetInfoWindowAdapter(this);
        // Requires NativeMap to be a Google Maps GoogleMap; any other type throws
        // InvalidCastException.
        var googleMap = (GoogleMap)map.NativeMap;
        // One listener object serves all three native callbacks.
        var listener = new NativeListener(this);
        googleMap.SetOnMarkerClickListener(listener);
        googleMap.SetOnInfoWindowClickListener(listener);
        googleMap.SetOnInfoWindowLongClickListener(listener);
    }

    public MarkerCollection NewCollection()
    {
        var collection = new MarkerCollection(_map);
        _collections.Add(collection);
        return collection;
    }

    IMarkerCollection IMarkerManager.NewCollection() => NewCollection();

    /// <summary>
    /// Null comes back when no collection or adapter claims the marker, which leaves the map's
    /// default window.
    /// </summary>
    public View GetInfoContents(IMarker marker) => CollectionOf(marker)?.InfoWindowAdapter?.GetInfoContents(marker);

    public View GetInfoWindow(IMarker marker) => CollectionOf(marker)?.InfoWindowAdapter?.GetInfoWindow(marker);

    /// <summary>
    /// Matching uses HashSet membership, so a marker freshly wrapped by ToCommonMarker is found
    /// only if IMarker equality holds between the wrapper and the stored marker.
    /// </summary>
    private MarkerCollection? CollectionOf(IMarker marker) => _collections.FirstOrDefault(c => c.Contains(marker));

    private sealed class NativeListener(MarkerManager manager) : Java.Lang.Object,
        GoogleMap.IOnMarkerClickListener, GoogleMap.IOnInfoWindowClickListener, GoogleMap.IOnInfoWindowLongClickListener
    {
        public bool OnMarkerClick(NativeMarker marker)
        {
            var common = marker.ToCommonMarker();
            // An unclaimed marker or a missing listener gives false.
            return manager.CollectionOf(common)?.MarkerClickListener?.OnMarkerClick(common) ?? false;
        }

        public void OnInfoWindowClick(NativeMarker marker)
        {
            var common = marker.ToCommonMarker();
            manager.CollectionOf(common)?.InfoWindowClickListener?.OnInfoWindowClick(common);
        }

        public void OnInfoWindowLongClick(NativeMarker marker)
        {
            var common = marker.ToCommonMarker();
            manager.CollectionOf(common)?.InfoWindowLongClickListener?.OnInfoWindowLongClick(common);
        }
    }
}

internal sealed class MarkerCollection(ICompatMap map) : IMarkerCollection
{
    private readonly HashSet<IMarker> _markers = [];

    public ICompatMap.IInfoWindowAdapter? InfoWindowAdapter { get; private set; }
    public ICompatMap.IOnMarkerClickListener? MarkerClickListener { get; set; }
    public ICompatMap.IOnInfoWindowClickListener? InfoWindowClickListener { get; set; }
    public ICompatMap.IOnInfoWindowLongClickListener? InfoWindowLongClickListener { get; set; }

    public void SetInfoWindowAdapter(ICompatMap.IInfoWindowAdapter? infoWindowAdapter) => InfoWindowAdapter = infoWindowAdapter;

    public IMarker AddMarker(MarkerOptions markerOptions)
    {
        var marker = map.AddMarker(markerOptions);
        _markers.Add(marker);
        return marker;
    }

    public void Remove(IMarker marker)
    {
        // Only a marker this collection added is removed from the map, and a second call does
        // nothing because the set no longer holds it.
        if (_markers.Remove(marker))
        {
            marker.Remove();
        }
    }

    public bool Contains(IMarker marker) => _markers.Contains(marker);
}
