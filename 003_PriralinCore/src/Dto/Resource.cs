namespace Priralin.Core.Dto;

/// <summary>
/// One help resource (a help line, service or organisation) and how to reach it.
/// </summary>
public class Resource
{
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";

    /// <summary>
    /// Longer text; line breaks are written as the two characters \n.
    /// </summary>
    public string Info { get; set; } = "";

    /// <summary>
    /// Server icon id; see ToResourceIcon.
    /// </summary>
    public string Icon { get; set; } = "";

    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Url { get; set; }
    public double? Lat { get; set; }
    public double? Long { get; set; }
    public string? Address1 { get; set; }
    public string? Address2 { get; set; }
    public string? Zip { get; set; }
    public string? City { get; set; }
    public string? Country { get; set; }
    public int Order { get; set; }
}
