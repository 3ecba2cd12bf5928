namespace Priralin.Core.Dto;

/// <summary>
/// How the opening-hours text should stand out.
/// </summary>
public enum OpeningImportance
{
    Unknown,
    Open,
    Warning,
    Closed,
}
