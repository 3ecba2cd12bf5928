/*
 * Returns a bitmap descriptor for marker options by checking the icon cache first and, on a miss,
 * rendering the icon with the marker factory and storing the result. The static Instance starts
 * with the default factory and a new default cache, and either one can be swapped.
 */
using Android.App;
using MapsCompat.Model;

namespace MapsCompat;

public class IconFactoryHelper
{
    private IMarkerIconCache? _markerIconCache;
    private IMarkerFactory? _markerFactory;

    public static IconFactoryHelper Instance { get; set; } = new (new DefaultMarkerFactory(Application.Context), new DefaultMarkerIconCache());

    public IconFactoryHelper(IMarkerFactory markerFactory, IMarkerIconCache? markerIconCache)
    {
        _markerIconCache = markerIconCache;
        _markerFactory = markerFactory;
    }

    public void SetMarkerFactory(IMarkerFactory markerFactory)
    {
        _markerFactory = markerFactory;
    }

    public void SetMarkerIconCache(IMarkerIconCache? markerIconCache)
    {
        _markerIconCache = markerIconCache;
    }

    public IBitmapDescriptor GetOrCreateBitmapDescriptor(MarkerIconOptions? markerIconOptions)
    {
        // Null options fall back to the platform default marker and never reach the cache.
        if (markerIconOptions == null)
        {
            return BitmapDescriptorFactory.DefaultMarker();
        }

        // The cache is dereferenced here, so one must be set before any call that passes options.
        var bitmapDescriptor = _markerIconCache!.Get(markerIconOptions);

        if (bitmapDescriptor != null)
        {
            return bitmapDescriptor;
        }

        var icon = _markerFactory!.MakeIcon(markerIconOptions);
        return _markerIconCache.Put(markerIconOptions, icon!);
    }
}
