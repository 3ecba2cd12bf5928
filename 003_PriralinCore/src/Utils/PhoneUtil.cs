namespace Priralin.Core.Utils;

public static class PhoneUtil
{
    private const string NorwayCountryCode = "47";

    /// <summary>
    /// Accepts a Norwegian number (8 digits, not starting with 0 or 1, with or without +47/0047)
    /// or an international number (+ or 00, then 8 to 15 digits). Spaces, dashes, dots and
    /// brackets are ignored. The result is in international form, e.g. "+4791234567".
    /// </summary>
    public static PhoneNumberNormalized ValidatePhoneNumber(string? phone)
    {
        if (string.IsNullOrWhiteSpace(phone))
        {
            return new PhoneNumberNormalized(false, "");
        }

        var compact = new string(phone.Where(c => !char.IsWhiteSpace(c) && c is not ('-' or '.' or '(' or ')')).ToArray());
        var international = false;
        if (compact.StartsWith('+'))
        {
            international = true;
            compact = compact.Substring(1);
        }
        else if (compact.StartsWith("00", StringComparison.Ordinal))
        {
            international = true;
            compact = compact.Substring(2);
        }

        if (compact.Length == 0 || !compact.All(char.IsAsciiDigit))
        {
            return new PhoneNumberNormalized(false, "");
        }

        if (!international)
        {
            return IsNorwegianNumber(compact)
                ? new PhoneNumberNormalized(true, "+" + NorwayCountryCode + compact)
                : new PhoneNumberNormalized(false, "");
        }

        if (compact.StartsWith(NorwayCountryCode, StringComparison.Ordinal))
        {
            return IsNorwegianNumber(compact.Substring(NorwayCountryCode.Length))
                ? new PhoneNumberNormalized(true, "+" + compact)
                : new PhoneNumberNormalized(false, "");
        }

        // A country code never starts with 0.
        var valid = compact[0] != '0' && compact.Length is >= 8 and <= 15;
        return new PhoneNumberNormalized(valid, valid ? "+" + compact : "");
    }

    private static bool IsNorwegianNumber(string digits)
    {
        return digits.Length == 8 && digits[0] is >= '2' and <= '9';
    }
}
