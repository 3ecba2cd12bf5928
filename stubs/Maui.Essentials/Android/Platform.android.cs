// Stand-in for MAUI Essentials Platform (Android build): remembers the application and the
// current activity. Compiled only when the csproj's AndroidStandInProject is set (it needs the
// Android stand-in types). A host switching activities calls Init(activity, null) on resume,
// as the real lifecycle tracking would.

using Android.App;
using Android.OS;

namespace Microsoft.Maui.ApplicationModel;

public static class Platform
{
    public static Activity? CurrentActivity { get; private set; }

    internal static Application? Application { get; private set; }

    public static void Init(Application application)
    {
        ArgumentNullException.ThrowIfNull(application);
        Application = application;
    }

    public static void Init(Activity activity, Bundle? bundle)
    {
        ArgumentNullException.ThrowIfNull(activity);
        CurrentActivity = activity;
    }
}
