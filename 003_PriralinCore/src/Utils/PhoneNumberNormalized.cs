/*
 * Immutable normalization result: a success flag plus the number, with null stored as an empty
 * string.
 */
namespace Priralin.Core.Utils;

public class PhoneNumberNormalized
{
    public PhoneNumberNormalized(bool success, string resultNumber)
    {
        Success = success;
        ResultNumber = resultNumber ?? "";
    }

    public bool Success { get; }
    public string ResultNumber { get; }
}
