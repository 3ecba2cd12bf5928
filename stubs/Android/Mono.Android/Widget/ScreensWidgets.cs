// Stand-in for Android.Webkit.WebView, WebSettings and WebViewClient. No page is fetched or drawn: LoadUrl
// keeps the URL and, on the main looper, reports OnPageStarted/OnPageFinished to the client as a loaded page
// would; a "javascript:" URL is kept in Scripts (run only when JavaScript is enabled, as on Android).
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    [Register("android/webkit/WebView", DoNotGenerateAcw = true)]
    public class WebView : ViewGroup
    {
        private WebViewClient _client = new();

        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new();

        public string? Url { get; private set; }

        /// <summary>Not Android API: the javascript: URLs run in this view, in order.</summary>
        public List<string> Scripts { get; } = new();

        public void SetWebViewClient(WebViewClient client) => _client = client;

        public void LoadUrl(string url)
        {
            if (url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                if (Settings.JavaScriptEnabled)
                {
                    Scripts.Add(url);
                }

                return;
            }

            Url = url;
            Post(() =>
            {
                _client.OnPageStarted(this, url, null);
                _client.OnPageFinished(this, url);
            });
        }
    }

    [Register("android/webkit/WebSettings", DoNotGenerateAcw = true)]
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        public bool DomStorageEnabled { get; set; }
    }

    [Register("android/webkit/WebViewClient", DoNotGenerateAcw = true)]
    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView? view, string? url, Bitmap? favicon)
        {
        }

        public virtual void OnPageFinished(WebView? view, string? url)
        {
        }
    }
}
