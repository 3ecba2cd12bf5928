/*
 * Contract for creating a map view together with its lifecycle controller.
 */
using Android.Content;
using Android.Views;
using MapsCompat.Maps;

namespace MapsCompat
{
    public interface IMapFactory
    {
        (View, IMapLifecycle) CreateMapView(Context context);
    }
}
