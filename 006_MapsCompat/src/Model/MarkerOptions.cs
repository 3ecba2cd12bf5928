/*
 * Decorator over a backend IMarkerOptions. The parameterless constructor asks the internally set
 * factory for a backend instance. Every getter reads through to that instance. Every setter
 * forwards its value and then returns this wrapper, so chains stay on a MarkerOptions that
 * ICompatMap.AddMarker accepts. NativeObject exposes the wrapped instance so backend code can cast
 * it to its native type.
 */
namespace MapsCompat.Model
{
     public class MarkerOptions : IMarkerOptions
    {
        /// <summary>
        /// Must be assigned before new MarkerOptions() runs, or the constructor throws
        /// NullReferenceException.
        /// </summary>
        internal static IMarkerOptionsFactory Factory { get; set; }

        private readonly IMarkerOptions _markerOptions;

        public MarkerOptions() : this(Factory.Create())
        {
        }

        /// <summary>
        /// Wraps an existing backend options object. There is no null check, so a null argument
        /// only fails on the first member access.
        /// </summary>
        public MarkerOptions(IMarkerOptions markerOptions)
        {
            _markerOptions = markerOptions;
        }

        /// <summary>
        /// Typed as object, so backend code casts it to the concrete options type it created.
        /// </summary>
        public object NativeObject => _markerOptions;

        public float Alpha => _markerOptions.Alpha;

        public IBitmapDescriptor Icon => _markerOptions.Icon;

        public bool IsDraggable => _markerOptions.IsDraggable;

        public bool IsFlat => _markerOptions.IsFlat;

        public bool IsVisible => _markerOptions.IsVisible;

        public LatLng Position => _markerOptions.Position;

        public float Rotation => _markerOptions.Rotation;

        public string Snippet => _markerOptions.Snippet;

        public string Title => _markerOptions.Title;

        public float ZIndex => _markerOptions.ZIndex;

        public IMarkerOptions SetAlpha(float alpha)
        {
            _markerOptions.SetAlpha(alpha);
            // Returns the wrapper instead of the inner call's result, so a chain ends on this
            // MarkerOptions; a cast from IMarkerOptions is still needed before passing it to
            // AddMarker.
            return this;
        }

        public IMarkerOptions SetIcon(IBitmapDescriptor bitmapDescriptor)
        {
            _markerOptions.SetIcon(bitmapDescriptor);
            return this;
        }

        public IMarkerOptions Visible(bool visible)
        {
            _markerOptions.Visible(visible);
            return this;
        }

        public IMarkerOptions Draggable(bool draggable)
        {
            _markerOptions.Draggable(draggable);
            return this;
        }

        public IMarkerOptions Flat(bool flat)
        {
            _markerOptions.Flat(flat);
            return this;
        }

        public IMarkerOptions SetPosition(LatLng position)
        {
            _markerOptions.SetPosition(position);
            return this;
        }

        public IMarkerOptions SetRotation(float rotation)
        {
            _markerOptions.SetRotation(rotation);
            return this;
        }

        public IMarkerOptions SetSnippet(string snippet)
        {
            _markerOptions.SetSnippet(snippet);
            return this;
        }

        public IMarkerOptions SetTitle(string title)
        {
            _markerOptions.SetTitle(title);
            return this;
        }

        public IMarkerOptions SetZIndex(float zIndex)
        {
            _markerOptions.SetZIndex(zIndex);
            return this;
        }
    }
}
