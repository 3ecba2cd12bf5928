/*
 * Bundles the maps, copy/share and phone configurations into one object; the references are set
 * once in the constructor and exposed read-only, without null checks.
 */
namespace Priralin.Core.Models;

public class MainConfiguration
{
    public MainConfiguration(
        MapsConfiguration mapsConfiguration,
        CopyShareConfiguration copyShareConfiguration,
        PhoneConfiguration phoneConfiguration)
    {
        this.MapsConfiguration = mapsConfiguration;
        this.CopyShareConfiguration = copyShareConfiguration;
        this.PhoneConfiguration = phoneConfiguration;
    }

    public MapsConfiguration MapsConfiguration { get; }

    public CopyShareConfiguration CopyShareConfiguration { get; }

    public PhoneConfiguration PhoneConfiguration { get; }
}
