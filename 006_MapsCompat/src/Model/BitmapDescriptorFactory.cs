/*
 * Static facade that creates bitmap descriptors through the backend IBitmapDescriptorFactory
 * assigned inside the assembly. Each method forwards its argument unchanged and returns the
 * backend's descriptor.
 */
using Android.Graphics;

namespace MapsCompat.Model
{
    public static class BitmapDescriptorFactory
    {
        /// <summary>
        /// No null check follows, so every method throws NullReferenceException until this is
        /// assigned.
        /// </summary>
        internal static IBitmapDescriptorFactory Factory { get; set; }

        public static IBitmapDescriptor DefaultMarker()
        {
            return Factory.DefaultMarker();
        }

        public static IBitmapDescriptor DefaultMarker(float hue)
        {
            return Factory.DefaultMarker(hue);
        }

        public static IBitmapDescriptor FromResource(int resId)
        {
            return Factory.FromResource(resId);
        }

        public static IBitmapDescriptor FromAsset(string asset)
        {
            return Factory.FromAsset(asset);
        }

        public static IBitmapDescriptor FromFile(string file)
        {
            return Factory.FromFile(file);
        }

        public static IBitmapDescriptor FromPath(string path)
        {
            return Factory.FromPath(path);
        }

        public static IBitmapDescriptor FromBitmap(Bitmap bitmap)
        {
            return Factory.FromBitmap(bitmap);
        }
    }
}
