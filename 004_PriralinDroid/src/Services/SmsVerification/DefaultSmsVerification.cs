using Android.App;
using Android.Content;
using Android.OS;
using Android.Telephony;
using Priralin.Core.Services;

namespace Priralin.Droid.Services.SmsVerification;

/// <summary>
/// Verification by an app-specific SMS token (Android 8.0 and later): Android starts SmsResultActivity when an
/// SMS holding the token arrives, and that completes the pending wait with the token.
/// </summary>
public class DefaultSmsVerification : ISmsVerificationCodeService
{
    private static readonly object Gate = new();
    private static TaskCompletionSource<string?>? _pending;
    private static string? _token;

    private readonly Context _context;

    public DefaultSmsVerification(Context context)
    {
        _context = context;
    }

    public bool IsSupported => Build.VERSION.SdkInt >= BuildVersionCodes.O;

    public bool RequiredSpecificToken => IsSupported;

    public string CreateAppSpecificSmsToken()
    {
        var intent = new Intent(_context, typeof(SmsResultActivity));
        var pendingIntent = PendingIntent.GetActivity(_context, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);
        lock (Gate)
        {
            _pending?.TrySetCanceled();
            _pending = new TaskCompletionSource<string?>(TaskCreationOptions.RunContinuationsAsynchronously);
            _token = SmsManager.Default!.CreateAppSpecificSmsToken(pendingIntent);
            return _token;
        }
    }

    /// <summary>
    /// The app asks for no phone permission, so the number is not known here; the user types it.
    /// </summary>
    public Task<string?> GetPhoneNumberAsync() => Task.FromResult<string?>(null);

    public Task<string?> GetVerificationCodeAsync(CancellationToken cancellationToken = default)
    {
        lock (Gate)
        {
            return _pending?.Task.WaitAsync(cancellationToken) ?? Task.FromResult<string?>(null);
        }
    }

    public static void OnSuccessfulVerification()
    {
        lock (Gate)
        {
            _pending?.TrySetResult(_token);
        }
    }

    public static void Clear()
    {
        lock (Gate)
        {
            _pending?.TrySetCanceled();
            _pending = null;
            _token = null;
        }
    }
}
