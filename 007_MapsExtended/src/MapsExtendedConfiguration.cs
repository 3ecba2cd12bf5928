/*
 * Carries the cluster manager factory that MapsExtended.Init installs.
 */
namespace MapsExtended;

public class MapsExtendedConfiguration(IClusterManagerFactory clusterManagerFactory)
{
    public IClusterManagerFactory ClusterManagerFactory { get; } = clusterManagerFactory;
}
