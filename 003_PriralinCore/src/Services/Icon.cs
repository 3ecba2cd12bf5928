namespace Priralin.Core.Services;

/// <summary>
/// Icon shown next to a dialog action.
/// </summary>
public enum Icon
{
    None,
    Call,
}
