using Priralin.Core.Api;
using Priralin.Core.ViewModels;

namespace Priralin.Core.Utils;

public static class UrlUtil
{
    // The pages are under the same server root as the API.
    private static string BaseUrl => ApiConfiguration.Root + "info";

    /// <summary>
    /// The page in Norwegian for nb, nn and no, otherwise in English, e.g.
    /// http://localhost:5113/info/no/terms.html.
    /// </summary>
    public static string GetUrl(InfoUrl infoUrl, string twoLetterLanguage)
    {
        var language = twoLetterLanguage?.ToLowerInvariant() is "nb" or "nn" or "no" ? "no" : "en";
        var page = infoUrl switch
        {
            InfoUrl.OutsideNorway => "outside-norway",
            InfoUrl.Defibrillator => "defibrillator",
            InfoUrl.Permissions => "permissions",
            InfoUrl.Phone => "phone",
            InfoUrl.Consent => "consent",
            InfoUrl.PrivacyPolicy => "privacy-policy",
            InfoUrl.Terms => "terms",
            _ => throw new ArgumentOutOfRangeException(nameof(infoUrl), infoUrl, null)
        };

        return $"{BaseUrl}/{language}/{page}.html";
    }
}
