/*
 * Static facade forwarding style requests to the internally set IMapStyleOptionsFactory.
 */
using Android.Content;

namespace MapsCompat.Maps
{
    public static class MapStyleOptionsFactory
    {
        internal static IMapStyleOptionsFactory Factory { get; set; }

        public static IMapStyleOptions GetMapStyleDark(Context context)
        {
            return Factory.GetMapStyleDark(context);
        }

        public static IMapStyleOptions LoadRawResourceStyle(Context context, int resId)
        {
            // Unlike GetMapStyleDark, this returns null rather than throwing when no factory has
            // been set.
            return Factory?.LoadRawResourceStyle(context, resId);
        }
    }
}
