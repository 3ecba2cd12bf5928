// Stand-ins for Android-only third-party bindings the app uses: Xamarin.Android.Net.AndroidMessageHandler (hands
// on to .NET's HttpClientHandler), Airbnb.Lottie's LottieAnimationView (keeps which animation is set and whether
// it plays; nothing is rendered), and Bumptech.Glide (keeps what was asked to load into which view; nothing is
// fetched).
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Xamarin.Android.Net
{
    public class AndroidMessageHandler : System.Net.Http.HttpClientHandler
    {
    }
}

namespace Airbnb.Lottie
{
    [Register("com/airbnb/lottie/LottieAnimationView", DoNotGenerateAcw = true)]
    public class LottieAnimationView : ImageView
    {
        private readonly List<(Model.KeyPath KeyPath, Java.Lang.Object Property, Value.LottieValueCallback Callback)> _callbacks = new();

        public LottieAnimationView(Context context) : base(context)
        {
        }

        public LottieAnimationView(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
            var raw = (attrs as XmlAttributeSet)?.GetAttributeValue(XmlAttributeSet.AppNs, "lottie_rawRes");
            if (raw != null)
            {
                SetAnimation(AndroidStandIn.ResourceTable.ResolveReference(raw));
            }

            IsAnimating = (attrs as XmlAttributeSet)?.GetAttributeValue(XmlAttributeSet.AppNs, "lottie_autoPlay") == "true";
            Looping = (attrs as XmlAttributeSet)?.GetAttributeValue(XmlAttributeSet.AppNs, "lottie_loop") == "true";
        }

        /// <summary>Not Lottie API: the raw resource last set.</summary>
        public int AnimationResId { get; private set; }

        public bool IsAnimating { get; private set; }

        /// <summary>Not Lottie API: whether it repeats.</summary>
        public bool Looping { get; private set; }

        public void SetAnimation(int rawRes)
        {
            AndroidStandIn.ResourceTable.Get(rawRes, "raw");
            AnimationResId = rawRes;
        }

        public void Loop(bool loop) => Looping = loop;

        public void PlayAnimation() => IsAnimating = true;

        public void CancelAnimation() => IsAnimating = false;

        public void AddValueCallback(Model.KeyPath keyPath, Java.Lang.Object property, Value.LottieValueCallback callback)
            => _callbacks.Add((keyPath, property, callback));
    }

    public static class LottieProperty
    {
        public static Java.Lang.Object ColorFilter { get; } = new Java.Lang.String("COLOR_FILTER");
    }

    public class SimpleColorFilter : Android.Graphics.PorterDuffColorFilter
    {
        public SimpleColorFilter(int color) : base(color, Android.Graphics.PorterDuff.Mode.SrcAtop)
        {
        }
    }
}

namespace Airbnb.Lottie.Model
{
    public class KeyPath : Java.Lang.Object
    {
        public KeyPath(params string[] keys) => Keys = keys;

        public IReadOnlyList<string> Keys { get; }
    }
}

namespace Airbnb.Lottie.Value
{
    public class LottieValueCallback : Java.Lang.Object
    {
        public LottieValueCallback(Java.Lang.Object? staticValue) => Value = staticValue;

        public Java.Lang.Object? Value { get; }
    }
}

namespace Bumptech.Glide
{
    public sealed class Glide : Java.Lang.Object
    {
        /// <summary>
        /// Glide throws for an activity that is already destroyed; this stub accepts any activity.
        /// </summary>
        public static RequestManager With(global::Android.App.Activity activity) => new(activity);

        public static RequestManager With(Context context) => new(context);
    }

    public sealed class RequestManager : Java.Lang.Object
    {
        internal RequestManager(Context context) => Context = context;

        public Context Context { get; }

        public RequestBuilder Load(string? url) => new(url);
    }

    public sealed class RequestBuilder : Java.Lang.Object
    {
        internal RequestBuilder(string? model) => Model = model;

        /// <summary>Not Glide API: what was asked for.</summary>
        public string? Model { get; }

        /// <summary>Not Glide API: the view it went into.</summary>
        public ImageView? Target { get; private set; }

        /// <summary>
        /// Glide's into returns a ViewTarget for the view; this returns the builder itself and
        /// loads nothing.
        /// </summary>
        public RequestBuilder Into(ImageView view)
        {
            Target = view;
            return this;
        }
    }
}
