using Android.Graphics;
using MapsCompat.Model;

namespace MapsCompat.Maps
{
    /// <summary>
    /// Forwards to the provider factory, which must be assigned before any call.
    /// </summary>
    public static class CameraUpdateFactory
    {
        internal static ICameraUpdateFactory Factory { get; set; }

        public static ICameraUpdate ZoomIn()
        {
            return Factory.ZoomIn();
        }

        public static ICameraUpdate ZoomOut()
        {
            return Factory.ZoomOut();
        }

        /// <summary>
        /// Pixel distances on the x and y axes.
        /// </summary>
        public static ICameraUpdate ScrollBy(float v, float v1)
        {
            return Factory.ScrollBy(v, v1);
        }

        public static ICameraUpdate ZoomTo(float v)
        {
            return Factory.ZoomTo(v);
        }

        public static ICameraUpdate ZoomBy(float v)
        {
            return Factory.ZoomBy(v);
        }

        public static ICameraUpdate ZoomBy(float v, Point point)
        {
            return Factory.ZoomBy(v, point);
        }

        public static ICameraUpdate NewCameraPosition(CameraPosition cameraPosition)
        {
            return Factory.NewCameraPosition(cameraPosition);
        }

        public static ICameraUpdate NewLatLng(LatLng latLng)
        {
            return Factory.NewLatLng(latLng);
        }

        public static ICameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
        {
            return Factory.NewLatLngZoom(latLng, zoom);
        }

        /// <summary>
        /// Padding is in pixels around the bounds.
        /// </summary>
        public static ICameraUpdate NewLatLngBounds(LatLngBounds latLngBounds, int padding)
        {
            return Factory.NewLatLngBounds(latLngBounds, padding);
        }

        /// <summary>
        /// Use when the map view has not been laid out yet, since explicit width and height do not
        /// depend on view size.
        /// </summary>
        public static ICameraUpdate NewLatLngBounds(LatLngBounds latLngBounds, int width, int height, int padding)
        {
            return Factory.NewLatLngBounds(latLngBounds, width, height, padding);
        }
    }
}
