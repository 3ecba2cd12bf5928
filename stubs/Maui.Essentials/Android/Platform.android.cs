// Stand-in for MAUI Essentials Platform (Android build): remembers the application and follows the
// current activity through the application's activity lifecycle callbacks, as MAUI does. Compiled
// only when the csproj's AndroidStandInProject is set (it needs the Android stand-in types).
// Init(Application) also points the Android stand-in's permission checks at PhoneState, so
// ContextCompat.CheckSelfPermission and Permissions answer alike.

using Android.App;
using Android.OS;
using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.ApplicationModel;

public static class Platform
{
    public static Activity? CurrentActivity { get; private set; }

    internal static Application? Application { get; private set; }

    public static void Init(Application application)
    {
        ArgumentNullException.ThrowIfNull(application);
        Application = application;
        application.RegisterActivityLifecycleCallbacks(new ActivityTracker());
        AndroidStandIn.AndroidHost.IsPermissionGranted = PhoneState.IsPermissionGranted;
    }

    public static void Init(Activity activity, Bundle? bundle)
    {
        ArgumentNullException.ThrowIfNull(activity);
        CurrentActivity = activity;
    }

    private sealed class ActivityTracker : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        public void OnActivityCreated(Activity activity, Bundle? savedInstanceState) => CurrentActivity = activity;

        public void OnActivityResumed(Activity activity) => CurrentActivity = activity;
    }
}
