/*
 * Keeps one position in both the shared LatLng form and the native Google Maps form, so either
 * side can be read without converting each time. Both update methods convert only when the
 * incoming value differs from what is stored, and every constructor and update sets the two fields
 * together.
 */
namespace GoogleMaps
{
    using Extensions;
    using MapsCompat.Model;
    using Math = System.Math;

    public class LocationHelper
    {
        private Android.Gms.Maps.Model.LatLng _latLngNative = new Android.Gms.Maps.Model.LatLng(0, 0);
        private LatLng _latLng = LatLng.Zero;

        public LocationHelper() { }

        public LocationHelper(Android.Gms.Maps.Model.LatLng latLng)
        {
            _latLng = latLng.ToAbstract();
            _latLngNative = latLng;
        }

        public LocationHelper(LatLng latLng)
        {
            _latLng = latLng;
            _latLngNative = latLng.ToNative();
        }

        public Android.Gms.Maps.Model.LatLng NativePosition => _latLngNative;

        public LatLng Position => _latLng;

        /// <summary>
        /// Update LatLng in native
        /// </summary>
        /// <param name="latLng"></param>
        public void UpdateLocation(Android.Gms.Maps.Model.LatLng latLng)
        {
            if (AreEqual(latLng, _latLng))
            {
                return;
            }

            _latLngNative = latLng;
            _latLng = latLng.ToAbstract();
        }

        /// <summary>
        /// Update LatLng in common
        /// </summary>
        /// <param name="latLng"></param>
        /// <returns></returns>
        public bool UpdateLocation(LatLng latLng)
        {
            if (AreEqual(_latLngNative, latLng))
            {
                return false;
            }

            _latLng = latLng;
            _latLngNative = latLng.ToNative();
            return true;
        }

        /// <summary>
        /// Two nulls count as equal, and a null against a value counts as different.
        /// </summary>
        private static bool AreEqual(Android.Gms.Maps.Model.LatLng x, LatLng y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null)
            {
                return false;
            }

            if (y == null)
            {
                return false;
            }

            // double.Epsilon is the smallest positive double, so these tests pass only for
            // identical coordinates; 10.0 against 10.0000001 counts as different.
            return Math.Abs(x.Latitude - y.Latitude) < double.Epsilon &&
                   Math.Abs(x.Longitude - y.Longitude) < double.Epsilon;
        }
    }
}
