namespace MapsCompat.Model
{
    /// <summary>
    /// Marker that is already on the map. Changes apply directly.
    /// </summary>
    public interface IMarker
    {
        string Id { get; }

        string Title { get; set; }

        string Snippet { get; set; }

        LatLng Position { get; set; }

        float ZIndex { get; set; }

        /// <summary>Gets or sets whether or not the marker is draggable.</summary>
        bool IsDraggable { get; set; }

        bool IsInfoWindowShown { get; }

        bool IsVisible { get; set; }

        bool IsFlat { get; set; }

        float Rotation { get; set; }

        float Alpha { get; set; }

        /// <summary>
        /// Anchor values are fractions of the icon size.
        /// </summary>
        void SetAnchor(float anchorU, float anchorV);

        void SetInfoWindowAnchor(float anchorU, float anchorV);

        void SetMarkerAnchor(float anchorU, float anchorV);

        void ShowInfoWindow();

        void HideInfoWindow();

        /// <summary>
        /// Set marker icon bitmap (obtained from <see cref="BitmapDescriptorFactory"/>).
        /// <para>To change icon later, <see cref="IMarker"/> must exists (created with <see cref="ICompatMap.AddMarker"/>), and you need set icon again with <see cref="SetIcon(IBitmapDescriptor)"/> or <see cref="SetIcon(MarkerIconOptions)"/></para>
        /// </summary>
        void SetIcon(IBitmapDescriptor bitmapDescriptor);

        /// <summary>Set marker icon bitmap using <see cref="MarkerIconOptions"/>.
        /// <para>To change icon later, <see cref="IMarker"/> must exists (created with <see cref="ICompatMap.AddMarker"/>), and you need set icon again with <see cref="SetIcon(IBitmapDescriptor)"/> or <see cref="SetIcon(MarkerIconOptions)"/></para>
        /// </summary>
        void SetIcon(MarkerIconOptions markerIconOptions);

        /// <summary>
        /// After removal the marker should not be used again.
        /// </summary>
        void Remove();

        /// <summary>
        /// Tags are stored by key, so one marker can carry several values.
        /// </summary>
        void AddTag(string key, object tag);

        /// <summary>
        /// Returns tag value under <paramref name="key"/>, or null if <paramref name="key"/> is not <see langword="null"/> but value not exists.
        /// Null value is up to <see cref="AddTag"/>.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If <paramref name="key"/> is null.</exception>
        object GetTag(string key);

        /// <summary>
        /// Typed version of GetTag(string).
        /// </summary>
        T GetTag<T>(string key);
    }
}
