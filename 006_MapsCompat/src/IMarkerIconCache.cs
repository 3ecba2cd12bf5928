/*
 * Cache contract mapping icon options to descriptors; Put takes a bitmap and returns a descriptor.
 */
using Android.Graphics;
using MapsCompat.Model;

namespace MapsCompat
{
    public interface IMarkerIconCache
    {
        IBitmapDescriptor Get(MarkerIconOptions options);
        IBitmapDescriptor Put(MarkerIconOptions options, Bitmap bitmap);
    }
}
