namespace Priralin.Core.Dto;

/// <summary>
/// The help resources for one language, in groups.
/// </summary>
public class Resources
{
    public ResourceGroup[] Groups { get; set; } = Array.Empty<ResourceGroup>();
}
