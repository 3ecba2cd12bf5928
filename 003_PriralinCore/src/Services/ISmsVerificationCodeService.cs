/*
 * Contract for reading a phone number and an incoming SMS verification code, with a shared helper
 * that makes random codes.
 */
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Priralin.Core.Services;

public interface ISmsVerificationCodeService
{
  bool IsSupported { get; }
  bool RequiredSpecificToken { get; }

  string CreateAppSpecificSmsToken();
  Task<string?> GetPhoneNumberAsync();
  Task<string?> GetVerificationCodeAsync(CancellationToken cancellationToken = default);

  static string GenerateRandomCode()
  {
    // The upper bound is exclusive, so codes run from 1000 to 9999 and always have four digits.
    return RandomNumberGenerator.GetInt32(1000, 10000).ToString();
  }
}
