using MapsCompat.Maps;
using MapsCompat.Model;

namespace MapsExtended;

/// <summary>
/// A group of markers with its own info-window adapter.
/// </summary>
public interface IMarkerCollection
{
    void SetInfoWindowAdapter(ICompatMap.IInfoWindowAdapter? infoWindowAdapter);
    IMarker AddMarker(MarkerOptions markerOptions);
}
