/*
 * Pairs the SMS verification code service with the MAUI phone dialer, set once and exposed
 * read-only. The using alias pins IPhoneDialer to the MAUI interface.
 */
using Priralin.Core.Services;
using IPhoneDialer = Microsoft.Maui.ApplicationModel.Communication.IPhoneDialer;

namespace Priralin.Core.Models;

public class PhoneConfiguration
{
    public PhoneConfiguration(ISmsVerificationCodeService smsVerificationCodeService, IPhoneDialer phoneDialer)
    {
        SmsVerificationCodeService = smsVerificationCodeService;
        PhoneDialer = phoneDialer;
    }

    public IPhoneDialer PhoneDialer { get; }

    public ISmsVerificationCodeService SmsVerificationCodeService { get; }
}
