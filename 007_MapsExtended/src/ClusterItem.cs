/*
 * Holds a map item's title, snippet, position, state-dependent icons and keyed tags, and passes
 * changes to the marker its assigned renderer returns for it. Setters ignore values equal to the
 * current one, so assigning the same value does not touch the marker. Marker is looked up through
 * ClusterRenderer on every read, so before a cluster manager assigns a renderer, or while the
 * renderer returns no marker, changes are only stored.
 */
using System.Linq;
using MapsCompat.Maps;
using MapsCompat.Model;

namespace MapsExtended;

public sealed class ClusterItem
{
    /// <summary>
    /// Null until SetIcon or SetIcons runs; GetMarkerIconOptions picks an entry from it by State.
    /// </summary>
    private BitmapStateDescriptor[]? _icons;
    private int _currentState;
    private readonly Dictionary<string, object> _tags = [];
    private string _title = string.Empty;
    private string _snippet = string.Empty;
    private LatLng _latLng = LatLng.Zero;

    public ClusterItem()
    {
    }

    public string Title
    {
        get => _title;
        set
        {
            if (_title == value)
            {
                return;
            }
            _title = value;
            if (Marker is not null)
            {
                Marker.Title = value;
            }
        }
    }

    public string Snippet
    {
        get => _snippet;
        set
        {
            if (_snippet == value)
            {
                return;
            }
            _snippet = value;
            if (Marker is not null)
            {
                Marker.Snippet = value;
            }
        }
    }

    public required LatLng Position
    {
        get => _latLng;
        set
        {
            if (_latLng.Equals(value))
            {
                return;
            }
            _latLng = value;
            if (Marker is not null)
            {
                Marker.Position = value;
            }
        }
    }

    public int CurrentState
    {
        get => _currentState;
        set
        {
            if (_currentState == value)
            {
                return;
            }

            _currentState = value;
            Marker?.SetIcon(GetMarkerIconOptions());
        }
    }

    /// <summary>
    /// Not cached, so each setter asks the renderer again and gets null while no renderer is
    /// assigned.
    /// </summary>
    public IMarker? Marker => ClusterRenderer?.GetMarker(this);

    public IClusterRenderer? ClusterRenderer { get; set; }

    public MarkerIconOptions? GetMarkerIconOptions()
    {
        if (_icons is null || _icons.Length == 0)
        {
            return null;
        }

        // With icons for states 0 and 1 and CurrentState 2 nothing matches, so the first entry's
        // options are used.
        var icon = _icons.FirstOrDefault(i => i.State == CurrentState);

        return icon?.MarkerIconOptions ?? _icons.First().MarkerIconOptions;
    }

    public void SetIcon(BitmapStateDescriptor bitmapDescriptor)
    {
        _icons = [bitmapDescriptor];
        Marker?.SetIcon(GetMarkerIconOptions());
    }

    public void SetIcons(BitmapStateDescriptor[]? bitmapDescriptors)
    {
        // A null argument is stored as an empty array, so GetMarkerIconOptions then returns null.
        _icons = bitmapDescriptors ?? [];
        Marker?.SetIcon(GetMarkerIconOptions());
    }

    public object GetTag(string tagKey)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown key, so callers should
        // check ContainsTag first.
        return _tags[tagKey];
    }

    public T GetTag<T>(string tagKey)
    {
        // The cast throws InvalidCastException when the stored object is not a T.
        return (T)GetTag(tagKey);
    }

    public bool ContainsTag(string tagKey)
    {
        return _tags.ContainsKey(tagKey);
    }

    public void AddTag(string tagKey, object tag)
    {
        _tags[tagKey] = tag;
    }
}
