// Stand-in for AndroidX.Core.SplashScreen: installing it on an activity is recorded; nothing is drawn.


namespace AndroidX.Core.SplashScreen
{
    public sealed class SplashScreen : Java.Lang.Object
    {
        private SplashScreen(Android.App.Activity activity) => Activity = activity;

        /// <summary>Not Android API: the activity it was installed on.</summary>
        public Android.App.Activity Activity { get; }

        public static SplashScreen InstallSplashScreen(Android.App.Activity activity)
        {
            if (activity.State != Android.App.ActivityState.Initialized)
            {
                throw new Java.Lang.IllegalStateException("installSplashScreen must be called before the activity's super.onCreate");
            }

            return new SplashScreen(activity);
        }
    }
}
