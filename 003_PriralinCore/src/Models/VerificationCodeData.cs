/*
 * Pairs a phone number with a verification code for it.
 */
namespace Priralin.Core.Models
{
    public record VerificationCodeData(
        string Phone,
        string Code
        );
}
