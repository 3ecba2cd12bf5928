/*
 * Invisible activity with no history that reports a successful SMS verification to the shared
 * handler and closes at once.
 */
using Android.App;
using Android.OS;
using Priralin.Droid.Services.SmsVerification;

[Activity(Theme = "@android:style/Theme.NoDisplay", MainLauncher = false, NoHistory = true)]
public class SmsResultActivity : Activity
{
    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        DefaultSmsVerification.OnSuccessfulVerification();
        Finish();
    }
}
