/*
 * Registers Google Maps as the MapsCompat backend: Init hands over one configuration that holds
 * the map, camera, style, icon and marker-options factories.
 */
namespace GoogleMaps
{
    public static class GoogleMaps
    {
        public static void Init()
        {
            MapsCompat.MapsCompat.Init(Configuration);
        }

        public static MapsCompat.NativeMapsConfiguration Configuration { get; } = new MapsCompat.NativeMapsConfiguration(
            new MapsFactory(),
            new CameraUpdateFactory(),
            new MapStyleOptionsFactory(),
            new BitmapDescriptorFactory(),
            new MarkerOptionsFactory());
    }
}
