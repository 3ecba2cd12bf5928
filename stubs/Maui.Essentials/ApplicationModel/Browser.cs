// Stand-in for MAUI Essentials Browser, IBrowser, BrowserExtensions and BrowserLaunchOptions
// (Android build): opening a page records a PhoneAction.Browser with the URL.

using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.ApplicationModel;

public interface IBrowser
{
    Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options);
}

public static class Browser
{
    public static IBrowser Default { get; } = new BrowserImplementation();
}

public static class BrowserExtensions
{
    public static Task<bool> OpenAsync(this IBrowser browser, string uri) =>
        browser.OpenAsync(new Uri(uri), new BrowserLaunchOptions());
}

public class BrowserLaunchOptions
{
}

internal sealed class BrowserImplementation : IBrowser
{
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        ArgumentNullException.ThrowIfNull(uri);
        PhoneState.Record(PhoneAction.Browser, uri.AbsoluteUri);
        return Task.FromResult(true);
    }
}
