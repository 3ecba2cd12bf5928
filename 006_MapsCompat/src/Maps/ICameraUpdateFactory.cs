/*
 * Backend contract for building camera updates. CameraUpdateFactory forwards each of its static
 * calls here. The returned ICameraUpdate values are then applied with ICompatMap.MoveCamera or
 * AnimateCamera.
 */
using Android.Graphics;
using MapsCompat.Model;

namespace MapsCompat.Maps
{
    public interface ICameraUpdateFactory
    {
        ICameraUpdate ZoomIn();
        ICameraUpdate ZoomOut();
        ICameraUpdate ScrollBy(float xPixel, float yPixel);
        ICameraUpdate ZoomTo(float zoom);
        ICameraUpdate ZoomBy(float amount);
        ICameraUpdate ZoomBy(float amount, Point focus);
        ICameraUpdate NewCameraPosition(CameraPosition cameraPosition);
        ICameraUpdate NewLatLng(LatLng latLng);
        ICameraUpdate NewLatLngZoom(LatLng latLng, float zoom);
        ICameraUpdate NewLatLngBounds(LatLngBounds latLngBounds, int padding);
        ICameraUpdate NewLatLngBounds(LatLngBounds latLngBounds, int width, int height, int padding);
    }
}
