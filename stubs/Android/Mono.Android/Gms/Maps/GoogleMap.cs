// Stand-in for Google Play services maps (Android.Gms.Maps): MapView, GoogleMap with its listeners, CameraUpdate and
// CameraUpdateFactory, Projection and UiSettings. No tiles are drawn: the map keeps its markers, camera, map type,
// style, UI settings and listeners. The projection maps the visible region linearly onto the view's pixels
// (256 px per 360 degrees at zoom 0, doubling per zoom level). Camera changes apply at once; their listeners run on
// the main looper. The host reads MapView.Map and GoogleMap.Markers/InfoWindow and acts like a user with
// GoogleMap.Click, ClickMarker and MoveByGesture, which run the looper afterwards.
using System.Text.Json;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class MapView : FrameLayout
    {
        private readonly List<IOnMapReadyCallback> _waiting = new();
        private bool _created;

        public MapView(Context context) : base(context) => Map = new GoogleMap(this);

        /// <summary>Not Android API: the map this view shows.</summary>
        public GoogleMap Map { get; }

        /// <summary>The callback runs on the main looper once the view has been created (OnCreate).</summary>
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            _waiting.Add(callback);
            Deliver();
        }

        public void OnCreate(Bundle? savedInstanceState)
        {
            _created = true;
            Deliver();
        }

        public void OnDestroy() => _created = false;

        /// <summary>
        /// These lifecycle calls do nothing in this stub; on Android a MapView needs them forwarded
        /// from its activity or fragment to start, pause and stop the map it shows.
        /// </summary>
        public void OnStart()
        {
        }

        public void OnResume()
        {
        }

        public void OnPause()
        {
        }

        public void OnStop()
        {
        }

        public void OnLowMemory()
        {
        }

        public void OnSaveInstanceState(Bundle outState)
        {
        }

        private void Deliver()
        {
            if (!_created)
            {
                return;
            }

            new Handler(Looper.MainLooper).Post(() =>
            {
                var callbacks = _waiting.ToArray();
                _waiting.Clear();
                foreach (var callback in callbacks)
                {
                    callback.OnMapReady(Map);
                }
            });
        }
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNone = 0;
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeTerrain = 3;
        public const int MapTypeHybrid = 4;

        private const int ReasonGesture = 1;
        private const int ReasonApiAnimation = 2;
        private const int ReasonDeveloperAnimation = 3;

        private readonly MapView _view;
        private readonly List<Marker> _markers = new();
        private readonly Dictionary<Type, object> _listeners = new();
        private float _minZoomPreference = 2f;
        private float _maxZoomPreference = 21f;

        internal GoogleMap(MapView view) => _view = view;

        public int MapType { get; set; } = MapTypeNormal;
        public CameraPosition CameraPosition { get; private set; } = new(new LatLng(0, 0), 2f, 0f, 0f);
        /// <summary>
        /// A plain property here; Android's setMyLocationEnabled throws a SecurityException unless
        /// the app holds location permission.
        /// </summary>
        public bool MyLocationEnabled { get; set; }
        public bool IsIndoorEnabled => true;
        /// <summary>
        /// Fixed here; Android's maximum zoom depends on the map type and on the place the camera
        /// shows.
        /// </summary>
        public float MaxZoomLevel => 21f;
        public float MinZoomLevel => 2f;
        public UiSettings UiSettings { get; } = new();
        public Projection Projection => new(CameraPosition, _view.Width, _view.Height);

        /// <summary>Not Android API: the style last accepted by SetMapStyle (null: the default look).</summary>
        public MapStyleOptions? MapStyle { get; private set; }

        /// <summary>Not Android API: the markers on the map, in the order added.</summary>
        public IReadOnlyList<Marker> Markers => _markers.ToArray();

        /// <summary>Not Android API: the view of the open info window (null: none, or the default title/snippet one).</summary>
        public View? InfoWindow { get; private set; }

        internal Marker? InfoWindowMarker { get; private set; }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, options);
            _markers.Add(marker);
            return marker;
        }

        internal void RemoveMarker(Marker marker) => _markers.Remove(marker);

        /// <summary>The adapter's window, else its contents, else the default window when the marker has a title.</summary>
        internal void ShowInfoWindow(Marker? marker)
        {
            var adapter = Listener<IInfoWindowAdapter>();
            InfoWindow = marker == null ? null : adapter?.GetInfoWindow(marker) ?? adapter?.GetInfoContents(marker);
            InfoWindowMarker = marker != null && (InfoWindow != null || !string.IsNullOrEmpty(marker.Title)) ? marker : null;
        }

        public void MoveCamera(CameraUpdate update) => Move(update, ReasonDeveloperAnimation);

        /// <summary>
        /// Jumps straight to the new camera and posts a single round of move-started, move and idle
        /// callbacks; Android animates over time, calling the move listener repeatedly until the
        /// camera settles.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) => Move(update, ReasonDeveloperAnimation);

        public void SetMinZoomPreference(float minZoomPreference) => _minZoomPreference = minZoomPreference;

        public void SetMaxZoomPreference(float maxZoomPreference) => _maxZoomPreference = maxZoomPreference;

        public void ResetMinMaxZoomPreference() => (_minZoomPreference, _maxZoomPreference) = (MinZoomLevel, MaxZoomLevel);

        /// <summary>False, keeping the old style, when the JSON is not a style array.</summary>
        public bool SetMapStyle(MapStyleOptions? style)
        {
            try
            {
                using var json = style == null ? null : JsonDocument.Parse(style.Json);
                if (json != null && json.RootElement.ValueKind != JsonValueKind.Array)
                {
                    return false;
                }
            }
            catch (JsonException)
            {
                return false;
            }

            MapStyle = style;
            return true;
        }

        public void SetOnCameraIdleListener(IOnCameraIdleListener? listener) => SetListener(listener);
        public void SetOnCameraMoveListener(IOnCameraMoveListener? listener) => SetListener(listener);
        public void SetOnCameraMoveStartedListener(IOnCameraMoveStartedListener? listener) => SetListener(listener);
        public void SetOnCameraMoveCanceledListener(IOnCameraMoveCanceledListener? listener) => SetListener(listener);
        public void SetInfoWindowAdapter(IInfoWindowAdapter? adapter) => SetListener(adapter);
        public void SetOnMapClickListener(IOnMapClickListener? listener) => SetListener(listener);
        public void SetOnMapLongClickListener(IOnMapLongClickListener? listener) => SetListener(listener);
        public void SetOnMarkerClickListener(IOnMarkerClickListener? listener) => SetListener(listener);
        public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener? listener) => SetListener(listener);
        public void SetOnInfoWindowLongClickListener(IOnInfoWindowLongClickListener? listener) => SetListener(listener);
        public void SetOnInfoWindowCloseListener(IOnInfoWindowCloseListener? listener) => SetListener(listener);
        public void SetOnMapLoadedCallback(IOnMapLoadedCallback? callback) => SetListener(callback);
        public void SetOnMarkerDragListener(IOnMarkerDragListener? listener) => SetListener(listener);
        public void SetOnCircleClickListener(IOnCircleClickListener? listener) => SetListener(listener);
        public void SetOnPolylineClickListener(IOnPolylineClickListener? listener) => SetListener(listener);
        public void SetOnPolygonClickListener(IOnPolygonClickListener? listener) => SetListener(listener);
        public void SetOnGroundOverlayClickListener(IOnGroundOverlayClickListener? listener) => SetListener(listener);
        public void SetOnMyLocationButtonClickListener(IOnMyLocationButtonClickListener? listener) => SetListener(listener);
        public void SetOnPoiClickListener(IOnPoiClickListener? listener) => SetListener(listener);
        public void SetOnIndoorStateChangeListener(IOnIndoorStateChangeListener? listener) => SetListener(listener);

        /// <summary>Not Android API: the user taps the map at a point (the open info window closes).</summary>
        public void Click(LatLng point)
        {
            ShowInfoWindow(null);
            Listener<IOnMapClickListener>()?.OnMapClick(point);
            Looper.MainLooper.RunDue();
        }

        /// <summary>Not Android API: the user taps a marker; unless the listener handles it, the map opens the info
        /// window and centres on the marker.</summary>
        public void ClickMarker(Marker marker)
        {
            if (Listener<IOnMarkerClickListener>()?.OnMarkerClick(marker) != true)
            {
                ShowInfoWindow(marker);
                Move(CameraUpdateFactory.NewLatLng(marker.Position), ReasonApiAnimation);
            }

            Looper.MainLooper.RunDue();
        }

        /// <summary>Not Android API: the user pans and zooms the map to this camera.</summary>
        public void MoveByGesture(LatLng target, float zoom)
        {
            Move(CameraUpdateFactory.NewLatLngZoom(target, zoom), ReasonGesture);
            Looper.MainLooper.RunDue();
        }

        private void Move(CameraUpdate update, int reason)
        {
            var camera = update.Apply(this);
            var zoom = Math.Clamp(camera.Zoom, Math.Max(MinZoomLevel, _minZoomPreference), Math.Min(MaxZoomLevel, _maxZoomPreference));
            CameraPosition = new CameraPosition(camera.Target, zoom, camera.Tilt, camera.Bearing);
            new Handler(Looper.MainLooper).Post(() =>
            {
                Listener<IOnCameraMoveStartedListener>()?.OnCameraMoveStarted(reason);
                Listener<IOnCameraMoveListener>()?.OnCameraMove();
                Listener<IOnCameraIdleListener>()?.OnCameraIdle();
            });
        }

        private void SetListener<T>(T? listener) where T : class
        {
            if (listener == null)
            {
                _listeners.Remove(typeof(T));
            }
            else
            {
                _listeners[typeof(T)] = listener;
            }
        }

        private T? Listener<T>() where T : class => _listeners.GetValueOrDefault(typeof(T)) as T;

        public interface IOnCameraIdleListener : IJavaObject
        {
            void OnCameraIdle();
        }

        public interface IOnCameraMoveListener : IJavaObject
        {
            void OnCameraMove();
        }

        public interface IOnCameraMoveStartedListener : IJavaObject
        {
            void OnCameraMoveStarted(int reason);
        }

        public interface IInfoWindowAdapter : IJavaObject
        {
            View? GetInfoContents(Marker marker);
            View? GetInfoWindow(Marker marker);
        }

        public interface IOnMapClickListener : IJavaObject
        {
            void OnMapClick(LatLng point);
        }

        public interface IOnMarkerClickListener : IJavaObject
        {
            bool OnMarkerClick(Marker marker);
        }

        public interface IOnInfoWindowClickListener : IJavaObject
        {
            void OnInfoWindowClick(Marker marker);
        }

        public interface IOnInfoWindowLongClickListener : IJavaObject
        {
            void OnInfoWindowLongClick(Marker marker);
        }

        // Listeners the project only clears; nothing here fires them, so their callbacks are left out.
        public interface IOnCameraMoveCanceledListener : IJavaObject;
        public interface IOnMapLongClickListener : IJavaObject;
        public interface IOnInfoWindowCloseListener : IJavaObject;
        public interface IOnMapLoadedCallback : IJavaObject;
        public interface IOnMarkerDragListener : IJavaObject;
        public interface IOnCircleClickListener : IJavaObject;
        public interface IOnPolylineClickListener : IJavaObject;
        public interface IOnPolygonClickListener : IJavaObject;
        public interface IOnGroundOverlayClickListener : IJavaObject;
        public interface IOnMyLocationButtonClickListener : IJavaObject;
        public interface IOnPoiClickListener : IJavaObject;
        public interface IOnIndoorStateChangeListener : IJavaObject;
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<GoogleMap, CameraPosition> apply) => Apply = apply;

        internal Func<GoogleMap, CameraPosition> Apply { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate ZoomIn() => ZoomBy(1f);

        public static CameraUpdate ZoomOut() => ZoomBy(-1f);

        public static CameraUpdate ZoomTo(float zoom) => Update((map, c) => new(c.Target, zoom, c.Tilt, c.Bearing));

        public static CameraUpdate ZoomBy(float amount) => Update((map, c) => new(c.Target, c.Zoom + amount, c.Tilt, c.Bearing));

        /// <summary>Zooms keeping the map point under the focus pixel where it is.</summary>
        public static CameraUpdate ZoomBy(float amount, Point focus) => Update((map, c) =>
        {
            var f = map.Projection.FromScreenLocation(focus);
            var scale = Math.Pow(2, -amount);
            var target = new LatLng(f.Latitude + (c.Target.Latitude - f.Latitude) * scale, f.Longitude + (c.Target.Longitude - f.Longitude) * scale);
            return new(target, c.Zoom + amount, c.Tilt, c.Bearing);
        });

        /// <summary>Moves the camera by a distance in pixels (x right, y down).</summary>
        public static CameraUpdate ScrollBy(float xPixel, float yPixel) => Update((map, c) =>
        {
            var step = Projection.DegreesPerPixel(c.Zoom);
            return new(new LatLng(c.Target.Latitude - yPixel * step, c.Target.Longitude + xPixel * step), c.Zoom, c.Tilt, c.Bearing);
        });

        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => Update((map, c) => cameraPosition);

        public static CameraUpdate NewLatLng(LatLng latLng) => Update((map, c) => new(latLng, c.Zoom, c.Tilt, c.Bearing));

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => Update((map, c) => new(latLng, zoom, c.Tilt, c.Bearing));

        /// <summary>Needs the map view laid out, as on Android.</summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => Update((map, c) => map.Projection is { Width: > 0, Height: > 0 } p
            ? Fit(bounds, p.Width, p.Height, padding, c)
            : throw new Java.Lang.IllegalStateException("Error using newLatLngBounds(LatLngBounds, int): Map size can't be 0."));

        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int width, int height, int padding)
            => Update((map, c) => Fit(bounds, width, height, padding, c));

        /// <summary>The bounds' centre, at the largest zoom that shows them within the size less the padding.</summary>
        private static CameraPosition Fit(LatLngBounds b, int width, int height, int padding, CameraPosition c)
        {
            var step = Math.Max((b.Northeast.Longitude - b.Southwest.Longitude) / (width - 2 * padding), (b.Northeast.Latitude - b.Southwest.Latitude) / (height - 2 * padding));
            var center = new LatLng((b.Southwest.Latitude + b.Northeast.Latitude) / 2, (b.Southwest.Longitude + b.Northeast.Longitude) / 2);
            return new(center, (float)Math.Log2(360 / (256 * step)), c.Tilt, c.Bearing);
        }

        private static CameraUpdate Update(Func<GoogleMap, CameraPosition, CameraPosition> apply) => new(map => apply(map, map.CameraPosition));
    }

    /// <summary>A snapshot of the camera over a view of the given size.</summary>
    public sealed class Projection : Java.Lang.Object
    {
        private readonly CameraPosition _camera;

        internal Projection(CameraPosition camera, int width, int height) => (_camera, Width, Height) = (camera, width, height);

        internal int Width { get; }
        internal int Height { get; }

        public VisibleRegion VisibleRegion
        {
            get
            {
                LatLng At(int x, int y) => FromScreenLocation(new Point(x, y));
                return new VisibleRegion(At(0, Height), At(Width, Height), At(0, 0), At(Width, 0), new LatLngBounds(At(0, Height), At(Width, 0)));
            }
        }

        internal static double DegreesPerPixel(float zoom) => 360 / (256 * Math.Pow(2, zoom));

        /// <summary>
        /// Google Maps uses the Web Mercator projection, so away from the equator real screen
        /// positions differ from this stub's equal-degree grid, where each pixel covers the same
        /// latitude span at every latitude.
        /// </summary>
        public LatLng FromScreenLocation(Point point)
        {
            var step = DegreesPerPixel(_camera.Zoom);
            return new LatLng(_camera.Target.Latitude - (point.Y - Height / 2.0) * step, _camera.Target.Longitude + (point.X - Width / 2.0) * step);
        }

        public Point ToScreenLocation(LatLng location)
        {
            var step = DegreesPerPixel(_camera.Zoom);
            return new Point(
                (int)Math.Round(Width / 2.0 + (location.Longitude - _camera.Target.Longitude) / step),
                (int)Math.Round(Height / 2.0 - (location.Latitude - _camera.Target.Latitude) / step));
        }
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        public bool CompassEnabled { get; set; } = true;
        public bool MapToolbarEnabled { get; set; } = true;
        public bool RotateGesturesEnabled { get; set; } = true;
        public bool ScrollGesturesEnabled { get; set; } = true;
        public bool TiltGesturesEnabled { get; set; } = true;
        public bool ZoomControlsEnabled { get; set; }
        public bool ZoomGesturesEnabled { get; set; } = true;
        public bool IndoorLevelPickerEnabled { get; set; } = true;
        public bool MyLocationButtonEnabled { get; set; } = true;

        public void SetAllGesturesEnabled(bool enabled)
            => (ScrollGesturesEnabled, ZoomGesturesEnabled, TiltGesturesEnabled, RotateGesturesEnabled) = (enabled, enabled, enabled, enabled);
    }
}
