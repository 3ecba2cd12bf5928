/*
 * Backend contract building map styles: a dark preset or a raw resource.
 */
using Android.Content;

namespace MapsCompat.Maps
{
    public interface IMapStyleOptionsFactory
    {
        IMapStyleOptions GetMapStyleDark(Context context);
        IMapStyleOptions LoadRawResourceStyle(Context context, int resId);
    }
}
