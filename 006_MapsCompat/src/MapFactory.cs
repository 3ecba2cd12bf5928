/*
 * Static entry point that creates a map view and its lifecycle through the factory installed by
 * MapsCompat.Init.
 */
using Android.Content;
using Android.Views;
using MapsCompat.Maps;

namespace MapsCompat;

public static class MapFactory
{
    internal static IMapFactory Factory { get; set; }

    public static (View view, IMapLifecycle mapLifecycle) CreateMapView(Context context)
    {
        return Factory.CreateMapView(context);
    }
}
