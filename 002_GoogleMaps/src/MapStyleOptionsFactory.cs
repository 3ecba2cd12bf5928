/*
 * Loads map styles from raw Android resources and wraps them for the shared map interface; the
 * dark style is looked up by resource name at run time.
 */
namespace GoogleMaps
{
    using Android.Content;
    using Android.Gms.Maps.Model;
    using MapsCompat.Maps;

    internal class MapStyleOptionsFactory : IMapStyleOptionsFactory
    {
        public IMapStyleOptions GetMapStyleDark(Context context)
        {
            // GetIdentifier returns 0 when the app package has no raw resource with this name.
            var style = context.Resources.GetIdentifier("google_map_dark_style", "raw", context.PackageName);
            return LoadRawResourceStyle(context, style);
        }

        public IMapStyleOptions LoadRawResourceStyle(Context context, int resId)
        {
            return new MapStyleOptionsWrapper(MapStyleOptions.LoadRawResourceStyle(context, resId));
        }
    }
}
