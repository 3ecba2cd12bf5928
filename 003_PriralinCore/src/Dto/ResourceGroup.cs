namespace Priralin.Core.Dto;

public class ResourceGroup
{
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";

    /// <summary>
    /// Server icon id; see ToResourceIcon.
    /// </summary>
    public string Icon { get; set; } = "";

    public int Order { get; set; }
    public Resource[] Resources { get; set; } = Array.Empty<Resource>();
}
