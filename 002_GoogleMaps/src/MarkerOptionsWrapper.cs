/*
 * Builds native marker options through the shared fluent IMarkerOptions interface. Each setter
 * writes straight into the wrapped native options and returns this wrapper for chaining. Reads
 * come back from the native object, except position and icon, which are tracked here so they can
 * be returned in shared form.
 */
namespace GoogleMaps
{
    using Extensions;
    using MapsCompat.Model;
    using MarkerOptions = Android.Gms.Maps.Model.MarkerOptions;

    internal class MarkerOptionsWrapper : IMarkerOptions
    {
        /// <summary>
        /// Its native side starts at latitude 0, longitude 0, and it mirrors the native position so
        /// Position can return the shared type without converting on every read.
        /// </summary>
        private readonly LocationHelper _locationHelper = new LocationHelper();

        public MarkerOptionsWrapper() : this(new MarkerOptions())
        {
        }

        public MarkerOptions Native { get; }

        public MarkerOptionsWrapper(MarkerOptions markerOptions)
        {
            Native = markerOptions;

            // Seeding from existing native options keeps Position and Icon consistent with options
            // that were created elsewhere.
            if (Native.Position != null)
            {
                _locationHelper.UpdateLocation(Native.Position);
            }

            if (Native.Icon != null)
            {
                Icon = new BitmapDescriptorWrapper(Native.Icon);
            }
        }

        public float Alpha => Native.Alpha;

        public IBitmapDescriptor? Icon { get; private set; }

        public bool IsDraggable => Native.IsDraggable;

        public bool IsFlat => Native.IsFlat;

        public bool IsVisible => Native.IsVisible;

        public LatLng Position => _locationHelper.Position;

        public float Rotation => Native.Rotation;

        public string Snippet => Native.Snippet;

        public string Title => Native.Title;

        public float ZIndex => Native.ZIndex;

        public IMarkerOptions SetAlpha(float alpha)
        {
            Native.SetAlpha(alpha);
            return this;
        }

        public IMarkerOptions SetIcon(IBitmapDescriptor bitmapDescriptor)
        {
            // The shared descriptor is kept so Icon returns the same object the caller passed in.
            Icon = bitmapDescriptor;
            // Unwraps to the native descriptor; a descriptor not made by this library fails the
            // cast.
            Native.SetIcon(bitmapDescriptor.ToNative());
            return this;
        }

        public IMarkerOptions Visible(bool visible)
        {
            Native.Visible(visible);
            return this;
        }

        public IMarkerOptions Draggable(bool draggable)
        {
            Native.Draggable(draggable);
            return this;
        }

        public IMarkerOptions Flat(bool flat)
        {
            Native.Flat(flat);
            return this;
        }

        public IMarkerOptions SetPosition(LatLng position)
        {
            // The native position is written even when the helper reports no change, so the native
            // options carry the helper's current value.
            _locationHelper.UpdateLocation(position);
            Native.SetPosition(_locationHelper.NativePosition);
            return this;
        }

        public IMarkerOptions SetRotation(float rotation)
        {
            Native.SetRotation(rotation);
            return this;
        }

        public IMarkerOptions SetSnippet(string snippet)
        {
            Native.SetSnippet(snippet);
            return this;
        }

        public IMarkerOptions SetTitle(string title)
        {
            Native.SetTitle(title);
            return this;
        }

        public IMarkerOptions SetZIndex(float zIndex)
        {
            // Sets the native z-index; the binding exposes the builder method under this name.
            Native.InvokeZIndex(zIndex);
            return this;
        }
    }
}
