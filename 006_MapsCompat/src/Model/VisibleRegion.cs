/*
 * Read-only snapshot of the map area on screen: the four corner coordinates, far and near, left
 * and right, plus their bounding LatLngBounds, as reported by IProjection.VisibleRegion.
 */
namespace MapsCompat.Model
{
    public class VisibleRegion
    {
        public VisibleRegion(LatLng farLeft, LatLng farRight, LatLngBounds latLngBounds, LatLng nearLeft, LatLng nearRight)
        {
            FarLeft = farLeft;
            FarRight = farRight;
            LatLngBounds = latLngBounds;
            NearLeft = nearLeft;
            NearRight = nearRight;
        }

        public LatLng FarLeft { get; }
        public LatLng FarRight { get; }
        public LatLngBounds LatLngBounds { get; }
        public LatLng NearLeft { get; }
        public LatLng NearRight { get; }
    }
}
