// Stand-in for the system pieces the app reaches through its Context: ActivityManager.TaskDescription,
// PendingIntent, SmsManager's app-specific SMS tokens (an SMS the host delivers with AndroidHost.ReceiveSms that
// holds a token fires that token's PendingIntent once, as Android does), PackageManager, ApplicationInfo,
// ContentResolver with Settings.Secure, the Manifest permission names, the InputMethodManager (keeps which view the soft keyboard types into),
// AndroidX PermissionChecker, and the AndroidX.Core.App and Material BottomSheet namespaces the app imports.
using System.Security.Cryptography;
using System.Text;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidStandIn;

namespace Android.App
{
    public class ActivityManager : Java.Lang.Object
    {
        public class TaskDescription : Java.Lang.Object
        {
            public TaskDescription(string? label, int iconRes, int colorPrimary)
            {
                Label = label;
                IconResource = iconRes;
                PrimaryColor = colorPrimary;
            }

            public TaskDescription(string? label, Bitmap? icon, int colorPrimary)
            {
                Label = label;
                Icon = icon;
                PrimaryColor = colorPrimary;
            }

            public string? Label { get; private set; }
            public Bitmap? Icon { get; }
            public int IconResource { get; private set; }
            public int PrimaryColor { get; }
            public int BackgroundColor { get; private set; }

            public sealed class Builder : Java.Lang.Object
            {
                private readonly TaskDescription _description = new(null, 0, 0);

                public Builder SetLabel(string? label)
                {
                    _description.Label = label;
                    return this;
                }

                public Builder SetIcon(int iconRes)
                {
                    _description.IconResource = iconRes;
                    return this;
                }

                public Builder SetBackgroundColor(int color)
                {
                    _description.BackgroundColor = color;
                    return this;
                }

                public TaskDescription Build() => _description;
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Mutable = 0x02000000,
        Immutable = 0x04000000,
        UpdateCurrent = 0x08000000,
        CancelCurrent = 0x10000000,
        NoCreate = 0x20000000,
        OneShot = 0x40000000,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Intent _intent;

        private PendingIntent(Intent intent) => _intent = intent;

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(new Intent(intent));

        /// <summary>Starts the activity from outside any activity, so in a new task, as the system does.</summary>
        public void Send() => Application.Context.StartActivity(new Intent(_intent).AddFlags(ActivityFlags.NewTask));
    }
}

namespace Android.Telephony
{
    public sealed class SmsManager : Java.Lang.Object
    {
        private const string TokenCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
        private readonly Dictionary<string, App.PendingIntent> _tokens = new();

        public static SmsManager? Default { get; } = new();

        /// <summary>An 11-character token; the first SMS that contains it fires the intent and uses the token up.</summary>
        public string CreateAppSpecificSmsToken(App.PendingIntent intent)
        {
            var token = RandomNumberGenerator.GetString(TokenCharacters, 11);
            lock (_tokens)
            {
                _tokens[token] = intent;
            }

            return token;
        }

        internal bool Receive(string message)
        {
            List<App.PendingIntent> fired;
            lock (_tokens)
            {
                var tokens = _tokens.Keys.Where(message.Contains).ToList();
                fired = tokens.Select(t => _tokens[t]).ToList();
                tokens.ForEach(t => _tokens.Remove(t));
            }

            fired.ForEach(i => i.Send());
            return fired.Count > 0;
        }
    }
}

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static ContentResolver Instance { get; } = new();

        private ContentResolver()
        {
        }
    }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        internal static PackageManager Instance { get; } = new();

        private PackageManager()
        {
        }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        internal static ApplicationInfo Instance { get; } = new();

        public BuildVersionCodes TargetSdkVersion { get; set; } = BuildVersionCodes.UpsideDownCake;
    }
}

namespace Android
{
    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}

namespace Android.Provider
{
    public sealed class Settings
    {
        public sealed class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>android_id is 16 hex digits, fixed for this app's data folder as for an app on one device.</summary>
            public static string? GetString(ContentResolver? resolver, string? name) => name == AndroidId
                ? Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(AndroidHost.DataDirectory + AndroidHost.PackageName)))[..16]
                : null;
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal static InputMethodManager Instance { get; } = new();

        /// <summary>Not Android API: the view the soft keyboard types into, null while it is hidden.</summary>
        public View? KeyboardView { get; private set; }

        public bool ShowSoftInput(View? view, ShowFlags flags)
        {
            if (view?.WindowToken == null || !view.IsFocused)
            {
                return false;
            }

            KeyboardView = view;
            return true;
        }

        public bool HideSoftInputFromWindow(IBinder? windowToken, HideSoftInputFlags flags)
        {
            if (KeyboardView == null || windowToken == null || KeyboardView.WindowToken != windowToken)
            {
                return false;
            }

            KeyboardView = null;
            return true;
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class PermissionChecker
    {
        public const int PermissionGranted = 0;

        public static int CheckSelfPermission(Context context, string permission) => (int)context.CheckSelfPermission(permission);
    }
}

namespace AndroidX.Core.App
{
    /// <summary>Nothing of it is called; the app imports the namespace.</summary>
    public static class ActivityCompat
    {
    }
}

namespace Google.Android.Material.BottomSheet
{
    /// <summary>Nothing of it is called; the app imports the namespace.</summary>
    public class BottomSheetDialog : AndroidX.AppCompat.App.AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context)
        {
        }
    }
}
