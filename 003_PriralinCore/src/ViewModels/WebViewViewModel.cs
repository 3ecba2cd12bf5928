/*
 * Holds the URL and CSS-injection flag for a web view page, built from a raw URL or from an
 * InfoUrl resolved with the current language.
 */
using Tormelia.Core.Extended.Extensions;
using Priralin.Core.Utils;

namespace Priralin.Core.ViewModels;

public class WebViewViewModel : BaseViewModel
{
    private const string CssStyle = @"javascript:(function(){
    var parent = document.getElementsByTagName('head').item(0);
    var style = document.createElement('style');
    style.type = 'text/css';
    style.innerHTML = window.atob(""_REPLACE_STYLE_"");
    parent.appendChild(style);
}());";

    public WebViewViewModel(InfoUrl infoUrl, bool injectCss) : this(
        UrlUtil.GetUrl(infoUrl, LocaleUtil.GetLanguage()), injectCss)
    {
    }

    public WebViewViewModel(string url, bool injectCss)
    {
        Url = url;
        InjectCss = injectCss;
    }

    public string Url { get; }

    public bool InjectCss { get; }

    /// <summary>
    /// Puts the ToBase64 output of the style in place of the script's placeholder; window.atob
    /// decodes it before it is appended as a style element in the page head.
    /// </summary>
    public static string CreateCssScriptStyle(string style)
    {
        return CssStyle.Replace("_REPLACE_STYLE_", style.ToBase64());
    }
}
