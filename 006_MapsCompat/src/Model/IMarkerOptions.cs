/*
 * Fluent marker-options contract. Getters read current values, and every setter returns
 * IMarkerOptions so calls can chain. MarkerOptions wraps a backend instance of it for
 * ICompatMap.AddMarker.
 */
namespace MapsCompat.Model
{
    public interface IMarkerOptions
    {
        float Alpha { get; }

        IBitmapDescriptor Icon { get; }
        bool IsDraggable { get; }
        bool IsFlat { get; }
        bool IsVisible { get; }
        LatLng Position { get; }
        float Rotation { get; }
        string Snippet { get; }
        string Title { get; }
        float ZIndex { get; }

        /// <summary>
        /// Keep chaining on the returned object, because MarkerOptions returns itself rather than
        /// the inner backend options.
        /// </summary>
        IMarkerOptions SetAlpha(float alpha);
        IMarkerOptions SetIcon(IBitmapDescriptor bitmapDescriptor);

        /// <summary>Sets the visibility for the marker.</summary>
        IMarkerOptions Visible(bool visible);

        /// <summary>Sets the draggability for the marker.</summary>
        IMarkerOptions Draggable(bool draggable);

        IMarkerOptions Flat(bool flat);
        IMarkerOptions SetPosition(LatLng position);
        IMarkerOptions SetRotation(float rotation);
        IMarkerOptions SetSnippet(string snippet);
        IMarkerOptions SetTitle(string title);
        IMarkerOptions SetZIndex(float zIndex);
    }
}
