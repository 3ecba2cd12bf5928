/*
 * Carries native map style options behind the shared interface; Map.SetMapStyle casts back to this
 * type to read them.
 */
namespace GoogleMaps
{
    using Android.Gms.Maps.Model;
    using MapsCompat.Maps;

    internal class MapStyleOptionsWrapper : IMapStyleOptions
    {
        public MapStyleOptionsWrapper(MapStyleOptions mapStyleOptions)
        {
            MapStyleOptions = mapStyleOptions;
        }

        public MapStyleOptions MapStyleOptions { get; }
    }
}
