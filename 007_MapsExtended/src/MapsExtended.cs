/*
 * Must run before any ClusterManagerExtended is constructed, because it installs the factory.
 */
namespace MapsExtended;

public static class MapsExtended
{
    public static void Init(MapsExtendedConfiguration configuration)
    {
        ClusterManagerFactory.Factory = configuration.ClusterManagerFactory;
    }
}
