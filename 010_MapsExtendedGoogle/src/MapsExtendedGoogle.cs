using Android.Content;
using MapsCompat.Maps;

namespace MapsExtended.Google;

public static class MapsExtendedGoogle
{
    /// <summary>
    /// Makes every ClusterManagerExtended cluster over Google Maps; call after GoogleMaps.Init.
    /// </summary>
    public static void Init()
    {
        MapsExtended.Init(new MapsExtendedConfiguration(new ClusterManagerFactory()));
    }

    private sealed class ClusterManagerFactory : IClusterManagerFactory
    {
        public IClusterManager CreateClusterManager(Context context, ICompatMap map) => new ClusterManager(context, map);
    }
}
