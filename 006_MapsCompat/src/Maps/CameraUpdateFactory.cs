/*
 * Static facade that lets callers build camera updates without knowing the map backend. Every
 * method forwards unchanged to the internally assigned ICameraUpdateFactory. The resulting
 * ICameraUpdate is then applied through ICompatMap.MoveCamera or AnimateCamera.
 */
using Android.Graphics;
using MapsCompat.Model;

namespace MapsCompat.Maps
{
    public static class CameraUpdateFactory
    {
        /// <summary>
        /// Assigned from inside the assembly. The forwarding methods do no null check, so calling
        /// any of them before assignment throws NullReferenceException.
        /// </summary>
        internal static ICameraUpdateFactory Factory { get; set; }

        public static ICameraUpdate ZoomIn()
        {
            return Factory.ZoomIn();
        }

        public static ICameraUpdate ZoomOut()
        {
            return Factory.ZoomOut();
        }

        public static ICameraUpdate ScrollBy(float xPixel, float yPixel)
        {
            return Factory.ScrollBy(xPixel, yPixel);
        }

        public static ICameraUpdate ZoomTo(float zoom)
        {
            return Factory.ZoomTo(zoom);
        }

        public static ICameraUpdate ZoomBy(float amount)
        {
            return Factory.ZoomBy(amount);
        }

        /// <summary>
        /// Focus is a screen point, in pixels, that the zoom is applied around.
        /// </summary>
        public static ICameraUpdate ZoomBy(float amount, Point focus)
        {
            return Factory.ZoomBy(amount, focus);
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

        public static ICameraUpdate NewLatLngBounds(LatLngBounds latLngBounds, int padding)
        {
            return Factory.NewLatLngBounds(latLngBounds, padding);
        }

        /// <summary>
        /// Width and height give the pixel area the bounds are fitted into, instead of the map
        /// view's own size.
        /// </summary>
        public static ICameraUpdate NewLatLngBounds(LatLngBounds latLngBounds, int width, int height, int padding)
        {
            return Factory.NewLatLngBounds(latLngBounds, width, height, padding);
        }
    }
}
