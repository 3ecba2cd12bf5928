namespace Priralin.Core.Localization;

/// <summary>
/// Texts of the help-resources screens.
/// </summary>
public interface IResourcesLocalization
{
    string ResourceTitle { get; }
    string Call { get; }
    string Map { get; }
    string Phone { get; }
    string Email { get; }
    string Website { get; }
    string Address { get; }
}
