/*
 * Holds a native bitmap descriptor behind the shared IBitmapDescriptor interface so map code can
 * unwrap it; Dispose releases the native Java peer it holds.
 */
namespace GoogleMaps
{
    using Android.Gms.Maps.Model;
    using Java.Lang;
    using MapsCompat.Model;

    internal class BitmapDescriptorWrapper : IBitmapDescriptor, System.IDisposable
    {
        public BitmapDescriptorWrapper(BitmapDescriptor bitmapDescriptor)
        {
            BitmapDescriptor = bitmapDescriptor;
        }

        public BitmapDescriptor BitmapDescriptor { get; }

        public void Dispose()
        {
            BitmapDescriptor.Dispose();
        }
    }
}
