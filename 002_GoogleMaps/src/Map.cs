/*
 * Adapts a native GoogleMap to the shared ICompatMap interface. Properties and calls go straight
 * through to the native map, and extension helpers convert model types in both directions. Camera
 * updates and style options must be the wrappers made by this library's factories, because they
 * are cast back to reach the native objects. The constructor creates a projection helper and a
 * UiSettings object once, and both read through to the same native map.
 */
namespace GoogleMaps
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Graphics;
    using Extensions;
    using Android.Gms.Maps;
    using MapsCompat.Maps;
    using MapsCompat.Model;

    internal class Map : ICompatMap, IDisposable
    {
        /// <summary>
        /// Pairs each native map type code with the shared enum value; the getter looks up by key
        /// and the setter searches by value.
        /// </summary>
        private static readonly IDictionary<int, MapType> MapTypesMap = new Dictionary<int, MapType>
        {
            { GoogleMap.MapTypeNone, MapType.MapTypeNone },
            { GoogleMap.MapTypeNormal, MapType.MapTypeNormal },
            { GoogleMap.MapTypeSatellite, MapType.MapTypeSatellite },
            { GoogleMap.MapTypeTerrain, MapType.MapTypeTerrain }
        };

        private readonly GoogleMap _map;

        public Map(GoogleMap map)
        {
            _map = map;
            Projection = new ProjectionImpl(map);
            UiSettings = new UiSettings(map);
        }

        public object NativeMap => _map;

        public IProjection Projection { get; }

        public MapType MapType
        {
            get => MapTypesMap[_map.MapType];
            set
            {
                // A value not in the table yields the default pair, whose key is 0.
                var item = MapTypesMap.FirstOrDefault(i => i.Value == value);
                _map.MapType = item.Key;
            }
        }

        public CameraPosition CameraPosition => _map.CameraPosition.ToAbstract();

        public bool MyLocationEnabled
        {
            get => _map.MyLocationEnabled;
            set => _map.MyLocationEnabled = value;
        }

        public bool IsIndoorEnabled => _map.IsIndoorEnabled;

        public float MaxZoomLevel => _map.MaxZoomLevel;

        public float MinZoomLevel => _map.MinZoomLevel;

        public IUiSettings UiSettings { get; }

        /// <summary>
        /// The options are converted to native form and added to the native map, and an extension
        /// helper turns the returned native marker into the shared IMarker.
        /// </summary>
        public IMarker AddMarker(MarkerOptions markerOptions)
        {
            return _map.AddMarker(markerOptions.ToNative()).ToCommonMarker();
        }

        public void SetMaxZoomPreference(float maxZoom)
        {
            _map.SetMaxZoomPreference(maxZoom);
        }

        public void SetMinZoomPreference(float minZoom)
        {
            _map.SetMinZoomPreference(minZoom);
        }

        public void ResetMinMaxZoomPreference()
        {
            _map.ResetMinMaxZoomPreference();
        }

        /// <summary>
        /// The update must come from this library's CameraUpdateFactory, or the cast throws
        /// InvalidCastException. AnimateCamera moves the camera smoothly, whereas MoveCamera below
        /// jumps at once.
        /// </summary>
        public void AnimateCamera(ICameraUpdate cameraUpdate)
        {
            _map.AnimateCamera(((CameraUpdateWrapper)cameraUpdate).CameraUpdate);
        }

        public void MoveCamera(ICameraUpdate cameraUpdate)
        {
            _map.MoveCamera(((CameraUpdateWrapper)cameraUpdate).CameraUpdate);
        }

        /// <summary>
        /// Returns the native result, which is false when the style could not be applied; the
        /// options must be a MapStyleOptionsWrapper or the cast throws.
        /// </summary>
        public bool SetMapStyle(IMapStyleOptions mapStyleOptions)
        {
            return _map.SetMapStyle(((MapStyleOptionsWrapper)mapStyleOptions).MapStyleOptions);
        }

        /// <summary>
        /// An extension helper adapts each listener to a native listener, and setting a new one
        /// replaces the previous one on the native map.
        /// </summary>
        public void SetOnCameraIdleListener(ICompatMap.IOnCameraIdleListener onCameraIdleListener)
        {
            _map.SetOnCameraIdleListener(onCameraIdleListener.ToNative());
        }

        public void SetOnCameraMoveListener(ICompatMap.IOnCameraMoveListener onCameraMoveListener)
        {
            _map.SetOnCameraMoveListener(onCameraMoveListener.ToNative());
        }

        public void SetOnCameraMoveStartedListener(ICompatMap.IOnCameraMoveStartedListener onCameraMoveStartedListener)
        {
            _map.SetOnCameraMoveStartedListener(onCameraMoveStartedListener.ToNative());
        }

        public void SetInfoWindowAdapter(ICompatMap.IInfoWindowAdapter infoWindowAdapter)
        {
            _map.SetInfoWindowAdapter(infoWindowAdapter.ToNative());
        }

        public void SetOnMapClickListener(ICompatMap.IOnMapClickListener mapClickListener)
        {
            _map.SetOnMapClickListener(mapClickListener.ToNative());
        }

        /// <summary>
        /// Setting every listener and callback to null detaches them on the native side before the
        /// map's Java peer is disposed, so the native map no longer reaches any managed listener.
        /// </summary>
        public void Dispose()
        {
            _map.SetOnCameraMoveStartedListener(null);
            _map.SetOnCameraIdleListener(null);
            _map.SetOnCameraMoveListener(null);
            _map.SetOnCameraMoveCanceledListener(null);
            _map.SetOnMapLoadedCallback(null);
            _map.SetOnMarkerClickListener(null);
            _map.SetOnMarkerDragListener(null);
            _map.SetOnCircleClickListener(null);
            _map.SetOnPolylineClickListener(null);
            _map.SetOnPolygonClickListener(null);
            _map.SetOnMapClickListener(null);
            _map.SetOnMapLongClickListener(null);
            _map.SetOnMyLocationButtonClickListener(null);
            _map.SetOnPoiClickListener(null);
            _map.SetOnInfoWindowClickListener(null);
            _map.SetOnGroundOverlayClickListener(null);
            _map.SetOnIndoorStateChangeListener(null);
            _map.SetOnInfoWindowCloseListener(null);
            _map.SetOnInfoWindowLongClickListener(null);

            _map.Dispose();
        }

        /// <summary>
        /// Fetches the native map's current projection on every call, so conversions follow the
        /// camera as it moves.
        /// </summary>
        private class ProjectionImpl : IProjection
        {
            private readonly GoogleMap _map;

            public ProjectionImpl(GoogleMap map)
            {
                _map = map;
            }

            public VisibleRegion VisibleRegion => GetVisibleRegion();

            public LatLng FromScreenLocation(Point point)
            {
                return _map.Projection.FromScreenLocation(point).ToAbstract();
            }

            public Point ToScreenLocation(LatLng location)
            {
                return _map.Projection.ToScreenLocation(location.ToNative());
            }

            /// <summary>
            /// Builds the shared visible region from the native one's four corner points and
            /// enclosing bounds, passed as far-left, far-right, bounds, near-left and near-right.
            /// </summary>
            private VisibleRegion GetVisibleRegion()
            {
                var visibleRegion = _map.Projection.VisibleRegion;

                return new VisibleRegion(
                    visibleRegion.FarLeft.ToAbstract(),
                    visibleRegion.FarRight.ToAbstract(),
                    visibleRegion.LatLngBounds.ToAbstract(),
                    visibleRegion.NearLeft.ToAbstract(),
                    visibleRegion.NearRight.ToAbstract());
            }
        }
    }
}
