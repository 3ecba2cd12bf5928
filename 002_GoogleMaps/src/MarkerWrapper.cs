/*
 * Adapts a native Google Maps marker to the shared IMarker interface. Most properties pass
 * straight through to the native marker. Position is mirrored in a LocationHelper, so reads need
 * no conversion and writes reach the native marker only when the value changes. Icons built from
 * MarkerIconOptions come from an IconFactoryHelper and are skipped when the options equal the last
 * ones applied. The wrapper stores itself in the native marker's Tag and keeps its own
 * string-keyed tags, and Remove clears both.
 */
namespace GoogleMaps
{
    using System.Collections.Generic;
    using Extensions;
    using MapsCompat;
    using MapsCompat.Model;
    using Marker = Android.Gms.Maps.Model.Marker;
    using Object = Java.Lang.Object;

    internal class MarkerWrapper : Object, IMarker
    {
        private readonly IconFactoryHelper _iconFactoryHelper;
        private readonly LocationHelper _locationHelper;

        /// <summary>
        /// These are the last icon options applied through SetIcon(MarkerIconOptions); the field is
        /// null until then and is used to skip rebuilding an identical icon.
        /// </summary>
        private MarkerIconOptions? _markerIconOptions;

        private readonly Dictionary<string, object> _tags = new Dictionary<string, object>();
        
        public MarkerWrapper(Marker marker, IconFactoryHelper iconFactoryHelper)
        {
            Marker = marker;
            _locationHelper = new LocationHelper(marker.Position);
            _iconFactoryHelper = iconFactoryHelper;
            // Storing the wrapper on the native marker lets code that holds only the native marker
            // get back to this wrapper.
            Marker.Tag = this;
        }

        public Marker Marker { get; }

        public string Id => Marker.Id;

        public string Title
        {
            get => Marker.Title;
            set => Marker.Title = value;
        }

        public string Snippet
        {
            get => Marker.Snippet;
            set => Marker.Snippet = value;
        }

        public LatLng Position
        {
            get => _locationHelper.Position;
            set
            {
                // UpdateLocation returns false for identical coordinates, so setting the same
                // position leaves the native marker untouched.
                if (_locationHelper.UpdateLocation(value))
                {
                    Marker.Position = _locationHelper.NativePosition;
                }
            }
        }

        public float ZIndex
        {
            get => Marker.ZIndex;
            set => Marker.ZIndex = value;
        }

        public bool IsDraggable { get; set; }

        public bool IsInfoWindowShown => Marker.IsInfoWindowShown;

        public bool IsVisible
        {
            get => Marker.Visible;
            set => Marker.Visible = value;
        }

        public bool IsFlat
        {
            get => Marker.Flat;
            set => Marker.Flat = value;
        }

        public float Rotation
        {
            get => Marker.Rotation;
            set => Marker.Rotation = value;
        }

        public float Alpha
        {
            get => Marker.Alpha;
            set => Marker.Alpha = value;
        }

        public void SetAnchor(float anchorU, float anchorV)
        {
            Marker.SetAnchor(anchorU, anchorV);
        }

        public void SetInfoWindowAnchor(float anchorU, float anchorV)
        {
            Marker.SetInfoWindowAnchor(anchorU, anchorV);
        }

        public void SetMarkerAnchor(float anchorU, float anchorV)
        {
            
        }

        public void ShowInfoWindow()
        {
            Marker.ShowInfoWindow();
        }

        public void HideInfoWindow()
        {
            Marker.HideInfoWindow();
        }

        /// <summary>
        /// A null descriptor reaches the native marker as null, which shows the default marker
        /// icon.
        /// </summary>
        public void SetIcon(IBitmapDescriptor? bitmapDescriptor)
        {
            Marker.SetIcon(bitmapDescriptor?.ToNative());
        }

        public void SetIcon(MarkerIconOptions markerIconOptions)
        {
            // Equal options leave the icon as it is; otherwise the new options are remembered and
            // the helper's descriptor is applied through the overload above.
            if (MarkerIconOptionsEqualityComparer.Instance.Equals(_markerIconOptions, markerIconOptions))
            {
                return;
            }

            _markerIconOptions = markerIconOptions;
            SetIcon(_iconFactoryHelper.GetOrCreateBitmapDescriptor(markerIconOptions));
        }

        public void Remove()
        {
            // Clearing the tags and the native Tag on removal drops the references between the
            // wrapper, the native marker and the stored objects.
            _tags.Clear();
            Marker.Remove();
            Marker.Tag = null;
        }

        /// <summary>
        /// An existing key is overwritten.
        /// </summary>
        public void AddTag(string key, object tag)
        {
            _tags[key] = tag;
        }

        /// <summary>
        /// A missing key gives null, just like a key stored with a null value.
        /// </summary>
        public object? GetTag(string key)
        {
            if (!_tags.TryGetValue(key, out var tag))
            {
                return null;
            }

            return tag;
        }

        public T? GetTag<T>(string key)
        {
            return (T)GetTag(key);
        }
    }
}
