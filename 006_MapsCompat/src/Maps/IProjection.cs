/*
 * Converts between screen pixel points and map coordinates and reports the visible region.
 */
using Android.Graphics;
using MapsCompat.Model;

namespace MapsCompat.Maps
{
    public interface IProjection
    {
        VisibleRegion VisibleRegion { get; }

        LatLng FromScreenLocation(Point point);

        Point ToScreenLocation(LatLng location);
    }
}
