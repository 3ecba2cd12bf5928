// Stand-in for Google Play services maps models (Android.Gms.Maps.Model): LatLng, LatLngBounds, CameraPosition,
// VisibleRegion, MarkerOptions, Marker, BitmapDescriptor(Factory) and MapStyleOptions. Values are kept as given;
// a marker lives on its GoogleMap (see GoogleMap.cs) until removed. Nothing is drawn.
using Android.Content;
using Android.Graphics;

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        /// <summary>Latitude is clamped to [-90, 90] and longitude wrapped into [-180, 180), as in Play services.</summary>
        public LatLng(double latitude, double longitude)
        {
            Latitude = Math.Clamp(latitude, -90, 90);
            Longitude = longitude >= -180 && longitude < 180 ? longitude : ((longitude - 180) % 360 + 360) % 360 - 180;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override bool Equals(Java.Lang.Object? obj) => obj is LatLng o && o.Latitude == Latitude && o.Longitude == Longitude;

        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);

        public override string ToString() => $"lat/lng: ({Latitude},{Longitude})";
    }

    /// <summary>
    /// Any two corners are accepted here, whereas Play services throws IllegalArgumentException
    /// when the southwest latitude is greater than the northeast latitude.
    /// </summary>
    public sealed class LatLngBounds(LatLng southwest, LatLng northeast) : Java.Lang.Object
    {
        public LatLng Southwest { get; } = southwest;
        public LatLng Northeast { get; } = northeast;
    }

    /// <summary>
    /// Values are kept as given, whereas Play services rejects a null target or a tilt outside 0 to
    /// 90 and normalizes the bearing into [0, 360).
    /// </summary>
    public sealed class CameraPosition(LatLng target, float zoom, float tilt, float bearing) : Java.Lang.Object
    {
        public LatLng Target { get; } = target;
        public float Zoom { get; } = zoom;
        public float Tilt { get; } = tilt;
        public float Bearing { get; } = bearing;
    }

    public sealed class VisibleRegion(LatLng nearLeft, LatLng nearRight, LatLng farLeft, LatLng farRight, LatLngBounds latLngBounds) : Java.Lang.Object
    {
        public LatLng NearLeft { get; } = nearLeft;
        public LatLng NearRight { get; } = nearRight;
        public LatLng FarLeft { get; } = farLeft;
        public LatLng FarRight { get; } = farRight;
        public LatLngBounds LatLngBounds { get; } = latLngBounds;
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng? Position { get; private set; }
        public BitmapDescriptor? Icon { get; private set; }
        public float Alpha { get; private set; } = 1f;
        public bool IsDraggable { get; private set; }
        public bool IsFlat { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public float Rotation { get; private set; }
        public string? Snippet { get; private set; }
        public string? Title { get; private set; }
        public float ZIndex { get; private set; }

        public MarkerOptions SetPosition(LatLng latLng) => With(() => Position = latLng);
        public MarkerOptions SetIcon(BitmapDescriptor? icon) => With(() => Icon = icon);
        public MarkerOptions SetAlpha(float alpha) => With(() => Alpha = alpha);
        public MarkerOptions Draggable(bool draggable) => With(() => IsDraggable = draggable);
        public MarkerOptions Flat(bool flat) => With(() => IsFlat = flat);
        public MarkerOptions Visible(bool visible) => With(() => IsVisible = visible);
        public MarkerOptions SetRotation(float rotation) => With(() => Rotation = rotation);
        public MarkerOptions SetSnippet(string? snippet) => With(() => Snippet = snippet);
        public MarkerOptions SetTitle(string? title) => With(() => Title = title);
        public MarkerOptions InvokeZIndex(float zIndex) => With(() => ZIndex = zIndex);

        private MarkerOptions With(Action set)
        {
            set();
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        private static int _lastId;
        private GoogleMap? _map;

        internal Marker(GoogleMap map, MarkerOptions options)
        {
            _map = map;
            Id = "m" + Interlocked.Increment(ref _lastId);
            Position = options.Position ?? throw new Java.Lang.IllegalArgumentException("latlng cannot be null - a position is required.");
            Icon = options.Icon;
            Alpha = options.Alpha;
            Flat = options.IsFlat;
            Visible = options.IsVisible;
            Rotation = options.Rotation;
            Snippet = options.Snippet;
            Title = options.Title;
            ZIndex = options.ZIndex;
        }

        public string Id { get; }
        public LatLng Position { get; set; }
        public Java.Lang.Object? Tag { get; set; }
        public string? Title { get; set; }
        public string? Snippet { get; set; }
        public float ZIndex { get; set; }
        public bool Visible { get; set; }
        public bool Flat { get; set; }
        public float Rotation { get; set; }
        public float Alpha { get; set; }

        /// <summary>Not Android API: the icon last given (null: the default pin).</summary>
        public BitmapDescriptor? Icon { get; private set; }

        public bool IsInfoWindowShown => _map != null && _map.InfoWindowMarker == this;

        public void SetIcon(BitmapDescriptor? icon) => Icon = icon;

        // Anchors only place the drawn pin; nothing is drawn here.
        public void SetAnchor(float anchorU, float anchorV)
        {
        }

        public void SetInfoWindowAnchor(float anchorU, float anchorV)
        {
        }

        public void ShowInfoWindow() => _map?.ShowInfoWindow(this);

        public void HideInfoWindow()
        {
            if (IsInfoWindowShown)
            {
                _map!.ShowInfoWindow(null);
            }
        }

        public void Remove()
        {
            HideInfoWindow();
            _map?.RemoveMarker(this);
            _map = null;
        }
    }

    /// <summary>An icon. Not Android API: Source says what it was made from, Bitmap is the FromBitmap picture.</summary>
    public sealed class BitmapDescriptor(string source, Bitmap? bitmap = null) : Java.Lang.Object
    {
        public string Source { get; } = source;
        public Bitmap? Bitmap { get; } = bitmap;
    }

    /// <summary>
    /// These work here without the maps library being initialized, whereas Play services throws
    /// until it is initialized.
    /// </summary>
    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor DefaultMarker() => new("defaultMarker");
        public static BitmapDescriptor DefaultMarker(float hue) => new($"defaultMarker:{hue}");
        public static BitmapDescriptor FromResource(int resourceId) => new($"resource:{resourceId}");
        public static BitmapDescriptor FromAsset(string assetName) => new($"asset:{assetName}");
        public static BitmapDescriptor FromFile(string fileName) => new($"file:{fileName}");
        public static BitmapDescriptor FromPath(string absolutePath) => new($"path:{absolutePath}");
        public static BitmapDescriptor FromBitmap(Bitmap image) => new("bitmap", image);
    }

    public sealed class MapStyleOptions(string json) : Java.Lang.Object
    {
        internal string Json { get; } = json;

        public static MapStyleOptions LoadRawResourceStyle(Context context, int resourceId)
        {
            using var reader = new StreamReader(context.Resources.OpenRawResource(resourceId));
            return new MapStyleOptions(reader.ReadToEnd());
        }
    }
}
