using Android.Graphics;
using MapsCompat.Model;

namespace MapsCompat.Maps
{
    /// <summary>
    /// Implemented once per map provider.
    /// </summary>
    public interface ICameraUpdateFactory
    {
        ICameraUpdate ZoomIn();
        ICameraUpdate ZoomOut();
        ICameraUpdate ScrollBy(float v, float v1);
        ICameraUpdate ZoomTo(float v);
        ICameraUpdate ZoomBy(float v);
        ICameraUpdate ZoomBy(float v, Point point);
        ICameraUpdate NewCameraPosition(CameraPosition cameraPosition);
        ICameraUpdate NewLatLng(LatLng latLng);
        ICameraUpdate NewLatLngZoom(LatLng latLng, float zoom);
        ICameraUpdate NewLatLngBounds(LatLngBounds latLngBounds, int padding);
        ICameraUpdate NewLatLngBounds(LatLngBounds latLngBounds, int width, int height, int padding);
    }
}
