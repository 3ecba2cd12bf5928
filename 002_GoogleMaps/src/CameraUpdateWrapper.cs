/*
 * Carries a native camera update behind the shared ICameraUpdate interface; Map casts back to this
 * type to read it.
 */
namespace GoogleMaps
{
    using Android.Gms.Maps;
    using MapsCompat.Maps;

    internal class CameraUpdateWrapper : ICameraUpdate
    {
        public CameraUpdateWrapper(CameraUpdate cameraUpdate)
        {
            CameraUpdate = cameraUpdate;
        }

        public CameraUpdate CameraUpdate { get; }
    }
}
