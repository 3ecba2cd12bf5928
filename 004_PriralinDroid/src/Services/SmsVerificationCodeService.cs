/*
 * Implements SMS verification for shared code by forwarding every member to a
 * DefaultSmsVerification created with the given context. Support checks, app-specific tokens,
 * phone number lookup and cancellable code retrieval all come from that implementation.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Priralin.Core.Services;
using Priralin.Droid.Services.SmsVerification;

namespace Priralin.Droid.Services;

public class SmsVerificationCodeService : ISmsVerificationCodeService
{
    /// <summary>
    /// The inner service is fixed at construction and shared by all calls.
    /// </summary>
    private readonly ISmsVerificationCodeService _impl;

    public SmsVerificationCodeService(Context context)
    {
        _impl = new DefaultSmsVerification(context);
    }

    public bool IsSupported => _impl.IsSupported;

    public bool RequiredSpecificToken => _impl.RequiredSpecificToken;

    public string? CreateAppSpecificSmsToken()
    {
        return _impl.CreateAppSpecificSmsToken();
    }

    public Task<string?> GetPhoneNumberAsync()
    {
        return _impl.GetPhoneNumberAsync();
    }

    public Task<string?> GetVerificationCodeAsync(CancellationToken cancellationToken)
    {
        return _impl.GetVerificationCodeAsync(cancellationToken);
    }
}
