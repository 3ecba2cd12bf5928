/*
 * Creates a cluster manager for a given Android context and map.
 */
using Android.Content;
using MapsCompat.Maps;

namespace MapsExtended;

public interface IClusterManagerFactory
{
    IClusterManager CreateClusterManager(Context context, ICompatMap map);
}
