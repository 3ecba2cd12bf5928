/*
 * Creates new marker collections, each grouping markers under its own info-window adapter.
 */
namespace MapsExtended;

public interface IMarkerManager
{
    IMarkerCollection NewCollection();
}
