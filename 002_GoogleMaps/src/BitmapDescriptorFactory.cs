/*
 * Creates marker icon descriptors through the Google Maps Android factory and wraps each result in
 * a BitmapDescriptorWrapper. Callers see only the shared IBitmapDescriptor interface, and other
 * code here can unwrap the native descriptor later. Each method passes its arguments straight
 * through and keeps no state between calls.
 */
namespace GoogleMaps
{
    using Android.Graphics;
    using Android.Gms.Maps.Model;
    using MapsCompat.Model;

    internal class BitmapDescriptorFactory : IBitmapDescriptorFactory
    {
        public IBitmapDescriptor DefaultMarker()
        {
            return new BitmapDescriptorWrapper(Android.Gms.Maps.Model.BitmapDescriptorFactory.DefaultMarker());
        }

        /// <summary>
        /// Hue tints the default pin and is given in degrees on the colour wheel, from 0 up to but
        /// not including 360.
        /// </summary>
        public IBitmapDescriptor DefaultMarker(float hue)
        {
            return new BitmapDescriptorWrapper(Android.Gms.Maps.Model.BitmapDescriptorFactory.DefaultMarker(hue));
        }

        public IBitmapDescriptor FromResource(int resId)
        {
            return new BitmapDescriptorWrapper(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromResource(resId));
        }

        public IBitmapDescriptor FromAsset(string asset)
        {
            return new BitmapDescriptorWrapper(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromAsset(asset));
        }

        /// <summary>
        /// FromFile takes a file name in the app's private storage, whereas FromPath below takes an
        /// absolute file path.
        /// </summary>
        public IBitmapDescriptor FromFile(string file)
        {
            return new BitmapDescriptorWrapper(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromFile(file));
        }

        public IBitmapDescriptor FromPath(string path)
        {
            return new BitmapDescriptorWrapper(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromPath(path));
        }

        public IBitmapDescriptor FromBitmap(Bitmap bitmap)
        {
            return new BitmapDescriptorWrapper(Android.Gms.Maps.Model.BitmapDescriptorFactory.FromBitmap(bitmap));
        }
    }
}
