namespace GoogleMaps.Extensions
{
    using Android.Gms.Maps;
    using Android.Views;
    using MapsCompat;
    using MapsCompat.Maps;
    using MapsCompat.Model;
    using Gms = Android.Gms.Maps.Model;
    using Object = Java.Lang.Object;

    /// <summary>
    /// Conversions between the shared models and the Google Maps ones. The wrappers made by this library are
    /// unwrapped again; a listener adapter is a Java object that calls the shared listener, and null stays null.
    /// </summary>
    public static class MapsExtensions
    {
        public static Gms.LatLng ToNative(this LatLng latLng) => new Gms.LatLng(latLng.Latitude, latLng.Longitude);

        public static LatLng ToAbstract(this Gms.LatLng latLng) => new LatLng(latLng.Latitude, latLng.Longitude);

        public static Gms.CameraPosition ToNative(this CameraPosition position) =>
            new Gms.CameraPosition(position.Target.ToNative(), position.Zoom, position.Tilt, position.Bearing);

        public static CameraPosition ToAbstract(this Gms.CameraPosition position) =>
            new CameraPosition(position.Target.ToAbstract(), position.Zoom, position.Tilt, position.Bearing);

        public static Gms.LatLngBounds ToNative(this LatLngBounds bounds) =>
            new Gms.LatLngBounds(bounds.Southwest.ToNative(), bounds.Northeast.ToNative());

        public static LatLngBounds ToAbstract(this Gms.LatLngBounds bounds) =>
            new LatLngBounds(bounds.Southwest.ToAbstract(), bounds.Northeast.ToAbstract());

        /// <summary>
        /// The options must have been made while this library was the registered provider.
        /// </summary>
        public static Gms.MarkerOptions ToNative(this MarkerOptions markerOptions) =>
            ((MarkerOptionsWrapper)markerOptions.NativeObject).Native;

        public static Gms.BitmapDescriptor? ToNative(this IBitmapDescriptor? bitmapDescriptor) =>
            ((BitmapDescriptorWrapper?)bitmapDescriptor)?.BitmapDescriptor;

        /// <summary>
        /// Gives the wrapper kept in the marker's Tag, or wraps the marker (the new wrapper becomes its Tag).
        /// </summary>
        public static IMarker ToCommonMarker(this Gms.Marker marker) =>
            marker.Tag as MarkerWrapper ?? new MarkerWrapper(marker, IconFactoryHelper.Instance);

        public static GoogleMap.IOnCameraIdleListener? ToNative(this ICompatMap.IOnCameraIdleListener? listener) =>
            listener == null ? null : new CameraIdleListener(listener);

        public static GoogleMap.IOnCameraMoveListener? ToNative(this ICompatMap.IOnCameraMoveListener? listener) =>
            listener == null ? null : new CameraMoveListener(listener);

        public static GoogleMap.IOnCameraMoveStartedListener? ToNative(this ICompatMap.IOnCameraMoveStartedListener? listener) =>
            listener == null ? null : new CameraMoveStartedListener(listener);

        public static GoogleMap.IInfoWindowAdapter? ToNative(this ICompatMap.IInfoWindowAdapter? adapter) =>
            adapter == null ? null : new InfoWindowAdapter(adapter);

        public static GoogleMap.IOnMapClickListener? ToNative(this ICompatMap.IOnMapClickListener? listener) =>
            listener == null ? null : new MapClickListener(listener);

        private sealed class CameraIdleListener(ICompatMap.IOnCameraIdleListener listener) : Object, GoogleMap.IOnCameraIdleListener
        {
            public void OnCameraIdle() => listener.OnCameraIdle();
        }

        private sealed class CameraMoveListener(ICompatMap.IOnCameraMoveListener listener) : Object, GoogleMap.IOnCameraMoveListener
        {
            public void OnCameraMove() => listener.OnCameraMove();
        }

        /// <summary>
        /// The native reasons (gesture 1, API animation 2, developer animation 3) are the AnimationReason values.
        /// </summary>
        private sealed class CameraMoveStartedListener(ICompatMap.IOnCameraMoveStartedListener listener) : Object, GoogleMap.IOnCameraMoveStartedListener
        {
            public void OnCameraMoveStarted(int reason) =>
                listener.OnCameraMoveStarted((ICompatMap.IOnCameraMoveStartedListener.AnimationReason)reason);
        }

        private sealed class InfoWindowAdapter(ICompatMap.IInfoWindowAdapter adapter) : Object, GoogleMap.IInfoWindowAdapter
        {
            public View? GetInfoContents(Gms.Marker marker) => adapter.GetInfoContents(marker.ToCommonMarker());

            public View? GetInfoWindow(Gms.Marker marker) => adapter.GetInfoWindow(marker.ToCommonMarker());
        }

        private sealed class MapClickListener(ICompatMap.IOnMapClickListener listener) : Object, GoogleMap.IOnMapClickListener
        {
            public void OnMapClick(Gms.LatLng point) => listener.OnMapClick(point.ToAbstract());
        }
    }
}
