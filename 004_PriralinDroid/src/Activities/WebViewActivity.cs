using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Priralin.Core.ViewModels;

namespace Priralin.Droid.Activities;

[Activity(Label = "@string/app_name", ScreenOrientation = ScreenOrientation.Portrait)]
public class WebViewActivity : BaseActivity<WebViewViewModel>
{
    protected override int ContentViewId => Resource.Layout.activity_webview;

    protected override void SetupUserInterface(Bundle? savedInstanceState)
    {
        base.SetupUserInterface(savedInstanceState);

        var webView = FindViewById<WebView>(Resource.Id.web_view)!;
        // The CSS is injected through a javascript: URL, so scripts must be on.
        webView.Settings.JavaScriptEnabled = true;
        webView.SetWebViewClient(new CssInjectingClient(ViewModel.InjectCss ? GetString(Resource.String.webview_css) : null));
        webView.LoadUrl(ViewModel.Url);
    }

    /// <summary>
    /// Adds the app's style to every page once it has loaded; with no style it does nothing.
    /// </summary>
    private class CssInjectingClient : WebViewClient
    {
        private readonly string? _css;

        public CssInjectingClient(string? css) => _css = css;

        public override void OnPageFinished(WebView? view, string? url)
        {
            base.OnPageFinished(view, url);
            if (_css != null)
                view?.LoadUrl(WebViewViewModel.CreateCssScriptStyle(_css));
        }
    }
}
