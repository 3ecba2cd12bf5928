/*
 * Builds camera moves for the shared map interface by calling the Google Maps Android camera
 * factory and wrapping each native update in a CameraUpdateWrapper. Position, coordinate and
 * bounds arguments arrive as shared model types and are converted with ToNative extension helpers
 * first. Map.AnimateCamera and Map.MoveCamera later cast the wrapper back to reach the native
 * update. No state is kept between calls.
 */
namespace GoogleMaps
{
    using Android.Graphics;
    using Extensions;
    using MapsCompat.Maps;
    using MapsCompat.Model;

    internal class CameraUpdateFactory : ICameraUpdateFactory
    {
        public ICameraUpdate ZoomIn()
        {
            return new CameraUpdateWrapper(Android.Gms.Maps.CameraUpdateFactory.ZoomIn());
        }

        public ICameraUpdate ZoomOut()
        {
            return new CameraUpdateWrapper(Android.Gms.Maps.CameraUpdateFactory.ZoomOut());
        }

        /// <summary>
        /// Offsets are in screen pixels; a positive x moves the camera right and a positive y moves
        /// it down.
        /// </summary>
        public ICameraUpdate ScrollBy(float xPixel, float yPixel)
        {
            return new CameraUpdateWrapper(Android.Gms.Maps.CameraUpdateFactory.ScrollBy(xPixel, yPixel));
        }

        public ICameraUpdate ZoomTo(float zoom)
        {
            return new CameraUpdateWrapper(Android.Gms.Maps.CameraUpdateFactory.ZoomTo(zoom));
        }

        public ICameraUpdate ZoomBy(float amount)
        {
            return new CameraUpdateWrapper(Android.Gms.Maps.CameraUpdateFactory.ZoomBy(amount));
        }

        /// <summary>
        /// The zoom change keeps the given screen point fixed in place instead of the centre of the
        /// view.
        /// </summary>
        public ICameraUpdate ZoomBy(float amount, Point point)
        {
            return new CameraUpdateWrapper(Android.Gms.Maps.CameraUpdateFactory.ZoomBy(amount, point));
        }

        public ICameraUpdate NewCameraPosition(CameraPosition cameraPosition)
        {
            return new CameraUpdateWrapper(Android.Gms.Maps.CameraUpdateFactory.NewCameraPosition(cameraPosition.ToNative()));
        }

        public ICameraUpdate NewLatLng(LatLng latLng)
        {
            return new CameraUpdateWrapper(Android.Gms.Maps.CameraUpdateFactory.NewLatLng(latLng.ToNative()));
        }

        public ICameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
        {
            return new CameraUpdateWrapper(Android.Gms.Maps.CameraUpdateFactory.NewLatLngZoom(latLng.ToNative(), zoom));
        }

        /// <summary>
        /// Padding is a pixel margin kept between the bounds and the edges of the map view.
        /// </summary>
        public ICameraUpdate NewLatLngBounds(LatLngBounds latLngBounds, int padding)
        {
            return new CameraUpdateWrapper(Android.Gms.Maps.CameraUpdateFactory.NewLatLngBounds(latLngBounds.ToNative(), padding));
        }

        /// <summary>
        /// Width and height give the pixel size of the area the bounds must fit, so the update can
        /// be built before the map view has a layout size.
        /// </summary>
        public ICameraUpdate NewLatLngBounds(LatLngBounds latLngBounds, int width, int height, int padding)
        {
            return new CameraUpdateWrapper(Android.Gms.Maps.CameraUpdateFactory.NewLatLngBounds(latLngBounds.ToNative(), width, height, padding));
        }
    }
}
