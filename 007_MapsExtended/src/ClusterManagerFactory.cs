/*
 * Creates cluster managers through the factory that MapsExtended.Init stores.
 */
using Android.Content;
using MapsCompat.Maps;

namespace MapsExtended;

internal static class ClusterManagerFactory
{
    /// <summary>
    /// Null until Init runs, so creating a manager before then throws.
    /// </summary>
    internal static IClusterManagerFactory Factory { get; set; } = null!;

    public static IClusterManager CreateClusterManager(Context context, ICompatMap map)
    {
        return Factory.CreateClusterManager(context, map);
    }
}
