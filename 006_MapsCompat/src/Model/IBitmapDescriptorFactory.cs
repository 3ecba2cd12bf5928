/*
 * Backend contract creating bitmap descriptors from a default marker, optional hue, resource,
 * asset, file, path or bitmap; BitmapDescriptorFactory forwards each call here.
 */
using Android.Graphics;

namespace MapsCompat.Model
{
    public interface IBitmapDescriptorFactory
    {
        IBitmapDescriptor DefaultMarker();
        IBitmapDescriptor DefaultMarker(float hue);
        IBitmapDescriptor FromResource(int resId);
        IBitmapDescriptor FromAsset(string asset);
        IBitmapDescriptor FromFile(string file);
        IBitmapDescriptor FromPath(string path);
        IBitmapDescriptor FromBitmap(Bitmap bitmap);
    }
}
