// Stand-in for AndroidX.AppCompat.App (AppCompatActivity with its action bar, AppCompatDelegate's night mode)
// and AndroidX.Core (DrawableCompat, ContextCompat). The action bar keeps what it is told (title, home/up
// settings); the host presses its home button with AndroidHost.PressHome.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace AndroidX.AppCompat.App
{
    [Register("androidx/appcompat/app/AppCompatActivity", DoNotGenerateAcw = true)]
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        private readonly ActionBar _actionBar = new DecorActionBar();

        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Always non-null here, whatever the theme. AppCompat returns null when the activity's
        /// theme gives the window no action bar.
        /// </summary>
        public ActionBar? SupportActionBar => _actionBar;

        public void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();

        private sealed class DecorActionBar : ActionBar
        {
        }
    }

    [Register("androidx/appcompat/app/ActionBar", DoNotGenerateAcw = true)]
    public abstract class ActionBar : Java.Lang.Object
    {
        public string? Title { get; set; }
        public string? Subtitle { get; set; }
        public bool IsShowing { get; private set; } = true;
        public float Elevation { get; set; }

        /// <summary>Not Android API: the home/up state, for the host to read.</summary>
        public bool DisplayHomeAsUpEnabled { get; private set; }
        public bool DisplayShowTitleEnabled { get; private set; } = true;
        public bool HomeButtonEnabled { get; private set; }
        public Drawable? HomeAsUpIndicator { get; private set; }
        public string? HomeActionContentDescription { get; private set; }

        public void Show() => IsShowing = true;
        public void Hide() => IsShowing = false;
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;
        public void SetDisplayShowTitleEnabled(bool showTitle) => DisplayShowTitleEnabled = showTitle;
        public void SetHomeButtonEnabled(bool enabled) => HomeButtonEnabled = enabled;
        public void SetHomeAsUpIndicator(Drawable? indicator) => HomeAsUpIndicator = indicator;
        public void SetHomeAsUpIndicator(int resId) => HomeAsUpIndicator = resId == 0 ? null : Android.App.Application.Context.Resources.GetDrawable(resId);
        public void SetHomeActionContentDescription(string? description) => HomeActionContentDescription = description;
        public void SetHomeActionContentDescription(int resId) => HomeActionContentDescription = resId == 0 ? null : Android.App.Application.Context.Resources.GetString(resId);
    }

    [Register("androidx/appcompat/app/AppCompatDelegate", DoNotGenerateAcw = true)]
    public abstract class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightAuto = 0;
        public const int ModeNightAutoTime = 0;
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;
        public const int ModeNightAutoBattery = 3;
        public const int ModeNightUnspecified = -100;

        /// <summary>
        /// Setting this only stores the value. AppCompat also applies a changed mode to activities
        /// already created, which can re-create them, and it ignores values that are not one of the
        /// night-mode constants.
        /// </summary>
        public static int DefaultNightMode { get; set; } = ModeNightUnspecified;
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;

        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.SetTint(tint);

        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, Android.Content.Res.ColorStateList? tint) => drawable.SetTintList(tint);
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static int GetColor(Context context, int id) => context.Resources.GetColor(id, context.Theme).ToArgb();

        public static Drawable? GetDrawable(Context context, int id) => context.Resources.GetDrawable(id, context.Theme);

        public static Java.Util.Concurrent.IExecutor GetMainExecutor(Context context) => new Java.Util.Concurrent.MainThreadExecutor();
    }
}
