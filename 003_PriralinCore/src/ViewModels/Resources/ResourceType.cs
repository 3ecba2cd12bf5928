namespace Priralin.Core.ViewModels.Resources;

/// <summary>
/// Kind of quick action on a help resource.
/// </summary>
public enum ResourceType
{
    Phone,
    Email,
    Web,
    Map,
}
