/*
 * Init copies each factory from a NativeMapsConfiguration into the static Factory property of its
 * matching entry point. This has to happen before any map, camera update, style, descriptor or
 * marker options are created.
 */
using MapsCompat.Maps;
using MapsCompat.Model;

namespace MapsCompat;

public static class MapsCompat
{
    public static void Init(NativeMapsConfiguration configuration)
    {
        CameraUpdateFactory.Factory = configuration.CameraUpdateFactory;
        MapStyleOptionsFactory.Factory = configuration.MapStyleOptionsFactory;
        MapFactory.Factory = configuration.MapFactory;
        BitmapDescriptorFactory.Factory = configuration.BitmapDescriptorFactory;
        // Calling Init again replaces all five factories.
        MarkerOptions.Factory = configuration.MarkerOptionsFactory;
    }
}

/// <summary>
/// Bundles the five platform factories; the constructor takes all of them, so each configuration
/// supplies one of each.
/// </summary>
public class NativeMapsConfiguration
{
    public NativeMapsConfiguration(IMapFactory mapFactory, ICameraUpdateFactory cameraUpdateFactory, IMapStyleOptionsFactory mapStyleOptionsFactory, IBitmapDescriptorFactory bitmapDescriptorFactory, IMarkerOptionsFactory markerOptionsFactory)
    {
        MapFactory = mapFactory;
        CameraUpdateFactory = cameraUpdateFactory;
        MapStyleOptionsFactory = mapStyleOptionsFactory;
        BitmapDescriptorFactory = bitmapDescriptorFactory;
        MarkerOptionsFactory = markerOptionsFactory;
    }

    public IMapFactory MapFactory { get; }
    public ICameraUpdateFactory CameraUpdateFactory { get; }
    public IMapStyleOptionsFactory MapStyleOptionsFactory { get; }
    public IBitmapDescriptorFactory BitmapDescriptorFactory { get; }
    public IMarkerOptionsFactory MarkerOptionsFactory { get; }
}
