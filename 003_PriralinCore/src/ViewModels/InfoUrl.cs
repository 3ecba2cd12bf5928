namespace Priralin.Core.ViewModels;

/// <summary>
/// Information pages shown in the web view; <see cref="Utils.UrlUtil"/> gives their addresses.
/// </summary>
public enum InfoUrl
{
    OutsideNorway,
    Defibrillator,
    Permissions,
    Phone,
    Consent,
    PrivacyPolicy,
    Terms,
}
